/*
 * A value type holding a body's position, velocity and acceleration, advanced by Tick with
 * constant-acceleration motion. Because it is a struct, callers pass it by ref to change it.
 */
using UnityEngine;

/// <summary>
/// Player-controlled state data.
/// </summary>
public struct PlayerState
{
	public Vector2 oldPos;
	public Vector2 pos;
	public Vector2 vel;
    public Vector2 accel;

    public float gravity;
    public Vector2 gravityDir;

	public bool onGround;
	public bool onAirJump;
    public bool onZipline;
	public bool flipped;

	public void Init(Vector2 inPos, float inGravity)
	{
		vel = Vector2.zero;
        onGround = true;
        onAirJump = false;
        onZipline = false;
        gravity = inGravity;
        pos = inPos;
		flipped = false;

		SetGravityDir(Vector2.down);
	}

    public void SetGravityDir(Vector2 newGravityDir)
    {
        gravityDir = newGravityDir.normalized;
    }

	public void Tick(float deltaTime)
	{
		oldPos = pos;

        // A zero gravity direction leaves accel as set, so callers such as TimedBlock can supply
        // their own acceleration.
        if(gravityDir != Vector2.zero){
            accel = gravity * gravityDir;
        }
		pos += vel * deltaTime;
		// Position uses v·t + a·t²/2 before velocity is updated. For example, with vel 0, accel
		// -25 and dt 0.1, pos moves by -0.125.
		pos += 0.5f * accel * (deltaTime * deltaTime);
		vel += accel * deltaTime;
	}
}
