/*
 * Weights a zone's colour settings for a position: 1 inside the extents box around the transform,
 * falling linearly to 0 across the blend band, and 0 beyond it. The gizmo draws both boxes.
 */
using UnityEngine;

public class TOD_Zone : MonoBehaviour {

	public TimeOfDay.TimeColorSettings colorSettings;
	public Vector2 extents;
	public Vector2 blendExtents;

	public float GetStrength(Vector2 pos) {
		float dX = Mathf.Abs(pos.x - transform.position.x);
		float dY = Mathf.Abs(pos.y - transform.position.y);

		if (dX < extents.x && dY < extents.y) return 1f;

		dX -= extents.x;
		dY -= extents.y;

		if (dX < blendExtents.x && dY < blendExtents.y) {
			// The axis farthest into the band decides the weight. Example: extents 5, blend 2, dX
			// 6 gives 1 / 2 = 0.5, and an inner dY goes negative, so the result is 0.5.
			float blendAmt = Mathf.Max(dX / blendExtents.x, dY / blendExtents.y);
			return Mathf.Lerp(1f, 0f, blendAmt);
		}

		return 0;
	}

	public bool CheckConditions() {
		// Always true.
		return true;
	}

	void OnDrawGizmosSelected () {
		Vector2 pos = transform.position;
		Vector3 bounds = new Vector3(extents.x, extents.y, 1f);
		bounds.Scale(transform.lossyScale);

		Gizmos.color = Color.white;
		Gizmos.DrawWireCube(pos, bounds * 2);

		bounds = new Vector3(extents.x + blendExtents.x, extents.y + blendExtents.y, 1f);
		bounds.Scale(transform.lossyScale);

		Gizmos.color = Color.gray;
		Gizmos.DrawWireCube(pos, bounds * 2);
	}
}
