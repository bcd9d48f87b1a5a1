/*
 * Drives a PlayerState so that it reaches this block's starting position startRewind seconds after
 * the player comes within playerSpeed·startRewind of it. Reset rewinds the state along its
 * constant acceleration by startRewind seconds. UpdateGridPoint then waits for the player before
 * ticking forward.
 */
using UnityEngine;

public class TimedBlock : MonoBehaviour 
{
	public float startRewind = 2.5f;
	
	public Vector2 initialVel;
	public Vector2 accel;

	public bool moveInOnly = false;

	float playerSpeed;
	Vector2 targetPos;
	bool triggered;

	void Awake()
	{
		targetPos = this.transform.position;
	}

	public void OnLevelReset(ref PlayerState state, bcGame game)
	{
		triggered = false;
		SetInitialPos(ref state);
		playerSpeed = game.timingHelper.playerSpeed;

		UpdateGridPoint(ref state, 0);
	}

	void SetInitialPos(ref PlayerState state)
    {
        // Solves backwards so that ticking for startRewind seconds lands exactly on targetPos with
        // velocity initialVel. The zero gravity direction keeps this accel in use.
        state.vel = initialVel - startRewind * accel;
		state.pos = targetPos - startRewind * state.vel - 0.5f * accel * (startRewind * startRewind);
        state.accel = accel;
        state.SetGravityDir(Vector2.zero);
    }

    public void UpdateGridPoint(ref PlayerState state, float deltaTime)
    {
		if (!triggered)
		{
			// wait for player to get close
			if (targetPos.x - bcGame.player.GetCenterPos(false).x - 0.5f < playerSpeed * startRewind)
			{
				// add the extra time onto the first step
				triggered = true;
				// Catches up when the player is already inside the trigger distance. For example,
				// with speed 10, rewind 2.5 and a gap of 20, the first step is -2 + 2.5 = 0.5
				// seconds.
				deltaTime = -(targetPos.x - bcGame.player.GetCenterPos(false).x - 0.5f) / playerSpeed + startRewind;
			}
		}

		if (triggered)
		{
			// note: assume player direction is always right
			if (!moveInOnly || bcGame.player.GetCenterPos(false).x + 0.5f < targetPos.x)
			{
                state.Tick(deltaTime);
			}
			else
			{
				// With moveInOnly set, the state snaps to the target once the player is within 0.5
				// of it or past it.
				state.pos = targetPos;
			}
		}
    }

}
