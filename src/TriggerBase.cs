using UnityEngine;

// A level trigger, ticked by bcGame in triggerObjs. It fires once per run, passing its message to
// every bcGameObject on its object (stars, checkpoints, movers, foliage), and rearms on level reset.
public class TriggerBase : bcGameObject
{
	protected bool fired;

	protected override void OnInit()
	{
		base.OnInit();
		game.triggerObjs.dirty = true;
	}

	public override void OnLevelReset()
	{
		fired = false;
		doUpdate = true;
	}

	protected void Fire(string msg)
	{
		if (fired)
		{
			return;
		}

		fired = true;
		doUpdate = false;

		foreach (bcGameObject obj in GetComponents<bcGameObject>())
		{
			obj.OnTriggered(msg);
		}
	}
}
