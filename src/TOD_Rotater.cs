using UnityEngine;

/// <summary>
/// Attached to the Rotater object, should not really be changed.
/// </summary>
public class TOD_Rotater : bcGameObject {

	public SpriteRenderer sunSprite;
	private TimeOfDay tod;
	public float rotOffset;

	void Start () {
		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
		if (spriteRenderer) {
			spriteRenderer.enabled = false;
		}
		tod = Object.FindObjectOfType<TimeOfDay>();
	}

	void Update () {
		// Percent 0..1 plus offset maps to one full turn, negated so it turns clockwise.
		transform.localRotation = Quaternion.Euler(0, 0, -(tod.GetPercent() + rotOffset) * 360);
	}
}
