/*
 * A collectable that hides all its child renderers when triggered and shows them again on level
 * reset. The star type also reports a star to the game at its position.
 */
using UnityEngine;

/// <summary>
/// Collectable.
/// </summary>
public class Pickup : bcGameObject
{
	public enum PickupType
	{
		STAR,

		GENERIC,
	}

	public PickupType pickupType;

	public int amount = 1;
	
	Renderer[] renderers;

	protected override void OnInit()
	{
		base.OnInit();
		
		renderers = GetComponentsInChildren<Renderer>();
	}

	public override void OnLevelReset()
	{
		// renderers is filled in OnInit, which must have run before the first reset.
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].enabled = true;
		}

		base.OnLevelReset();
	}

	public override void OnTriggered(string triggerMsg)
	{
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].enabled = false;
		}

		if (pickupType == PickupType.STAR)
		{
			game.OnGetStar(transform.position, 1);
		}
	}
}
