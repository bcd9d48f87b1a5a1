/*
 * Moves an object at constant velocity from its starting local position, timed from the game time
 * of the last reset or trigger. A trigger starts the motion when startActive is false.
 */
using UnityEngine;

public class SimpleMove : bcGameObject
{
	public Vector3 vel;
	public bool startActive = true;

	bool active;
	Vector3 initialPos;

	float startTime;

	void Awake()
	{
		initialPos = this.transform.localPosition;
		startTime = bcGame.gameTime;
	}

	void Update()
	{
		if (active)
		{
			// Position is recomputed from elapsed time rather than accumulated per frame, so it
			// cannot drift.
			this.transform.localPosition = this.initialPos + this.vel * (bcGame.gameTime - this.startTime);
		}
	}

	public override void OnLevelReset()
	{
		active = this.startActive;
		this.transform.localPosition = this.initialPos;
		this.startTime = bcGame.gameTime;
	}

	public override void OnTriggered(string triggerMsg)
	{
		active = true;
        this.startTime = bcGame.gameTime;
	}
}
