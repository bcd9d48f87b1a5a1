using UnityEngine;

// A line from this ZIP_LINE block to endOffset past it. While the runner holds it, the runner's
// centre follows the line; the ride ends when the runner is past the far end.
public class ZipLine : MonoBehaviour
{
	public Vector2 endOffset;                   // far end, relative to this block
	public Transform line;                      // visual one unit long along x, centred on its pivot
	public AudioClip zipSnd;

	public void AlignVisuals()
	{
		if (line)
		{
			Vector2 start = transform.position;
			Vector2 mid = start + endOffset * 0.5f;
			line.position = new Vector3(mid.x, mid.y, line.position.z);
			line.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(endOffset.y, endOffset.x) * Mathf.Rad2Deg);
			line.localScale = new Vector3(endOffset.magnitude, line.localScale.y, line.localScale.z);
		}
	}

	public void ActivateZipline()
	{
		bcGame.instance.soundSys.PlaySoundAtPos(zipSnd, transform.position);
	}

	// The line's world y at pos.x, extended past its ends unless clamped.
	public float GetPosY(Vector2 pos, bool clamp = false)
	{
		float t = (pos.x - transform.position.x) / endOffset.x;
		if (clamp)
		{
			t = Mathf.Clamp01(t);
		}
		return transform.position.y + endOffset.y * t;
	}

	// pos is the runner's grid position (its unit box spans pos.x..pos.x + 1 in world x).
	public bool IsOver(Vector2 pos)
	{
		return pos.x > transform.position.x + endOffset.x;
	}
}
