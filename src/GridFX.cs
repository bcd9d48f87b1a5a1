/*
 * Holds a list of horizontal ranges, each with movement settings, and returns the first enabled
 * range that covers a given x. In the editor, each range is drawn as a cyan line, with one row per
 * index.
 */
using UnityEngine;
using System;

[Serializable]
public class GridMoveFX
{
	public bool		enabled = true;
	public int		startX;
	public int      endX = 2000;
    public float    cameraX = 0.75f;
	public float	accel = -25f;
	public float	endVel;

	public bool		alphaFade = false;
};

/// <summary>
/// Script added to GridPoints to trigger FX at a particular point. More generally useful than  GridPointTrigger.
/// </summary>
public class GridFX : MonoBehaviour 
{
	public GridMoveFX[] enterFX = new GridMoveFX[1];

	public GridMoveFX GetMoveFX(int x)
	{
		for (int i = 0; i < enterFX.Length; i++)
		{
			// Both ends are inclusive and the first match wins, so overlapping ranges resolve by
			// array order. The method returns null when no enabled range covers x.
			if (x >= enterFX[i].startX && x <= enterFX[i].endX && enterFX[i].enabled)
			{
				return enterFX[i];
			}
		}
		return null;
	}

	void OnDrawGizmosSelected()
	{
		for (int i = 0; i < enterFX.Length; i++)
		{
			if (enterFX[i] != null)
			{
				Gizmos.color = Color.cyan;
				
				Vector3 start = new Vector3(enterFX[i].startX, 4.5f + i, -1);
				Vector3 end = new Vector3(enterFX[i].endX, 4.5f + i, -1);
				Gizmos.DrawLine (start, end);
			}
		}
	}
}
