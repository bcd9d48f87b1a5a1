using UnityEngine;

// Fires when the runner, who always runs right, comes within triggerDistance (x) of this object,
// or when the block holding it is touched (GridPoint.OnTouch).
public class TimeTrigger : TriggerBase
{
	public float triggerDistance;

	// Above zero, the runner must come within reachDistance of it in both x and y instead (a star).
	public float reachDistance;

	bool armed;

	public override void OnLevelReset()
	{
		base.OnLevelReset();
		armed = false;
	}

	public override bool UpdateLogic(float deltaTime)
	{
		Player player = bcGame.player;
		if (player)
		{
			float x = player.GetCenterPos(false).x;
			// Objects already behind the runner when a run starts (a checkpoint restart) stay
			// quiet, so an earlier checkpoint cannot take over again.
			if (!armed && x > transform.position.x)
			{
				fired = true;
				doUpdate = false;
			}
			else if (reachDistance > 0 ? Reaches(player.GetCenterPos(true) - (Vector2)transform.position)
				: x >= transform.position.x - triggerDistance)
			{
				Fire("pass");
			}
			armed = true;
		}
		return true;
	}

	bool Reaches(Vector2 d)
	{
		return Mathf.Abs(d.x) < reachDistance && Mathf.Abs(d.y) < reachDistance;
	}

	public void OnTouch()
	{
		Fire("touch");
	}
}
