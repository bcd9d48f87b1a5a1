/*
 * Base for a selectable button with a thumbnail, a label and a lock icon. SetSelected swaps the
 * label and thumbnail colours and the label material, and restarts a scale animation. WiggleLock
 * restarts a rocking animation of the lock image. DoUpdate advances both animations but is
 * protected and is not called here, so subclasses call it from their own per-frame update. Init
 * sets the content and applies the lock state.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Serialization;

public class SelectionBtnBase : MonoBehaviour 
{
	public float selectedScale = 1.1f;
	public float unselectedScale = 1.0f;

	[FormerlySerializedAs("trackThumb")]
	public Image thumbImg;
	public Color selectedThumbColor = Color.white;
	[FormerlySerializedAs("unselectedTrackColor")] public Color unselectedThumbColor = Color.white;

	public Image lockImg;

	[FormerlySerializedAs("levelNameText")]
	public TMP_Text labelText;
	[FormerlySerializedAs("selectedText")] 
	public Color selectedLabelColor = Color.white;
	[FormerlySerializedAs("unselectedTextColor"), FormerlySerializedAs("unselectedText")] 
	public Color unselectedLabelColor = Color.black;

	[FormerlySerializedAs("unselectedTextMat")]
	public Material unselectedLabelMaterial;
	/// <summary>
	/// Captured in Init and put back on the label when it is selected, because the unselected state
	/// replaces it with unselectedLabelMaterial.
	/// </summary>
	private Material textMat;
	private Color baseTextColor;

	public TMP_Text lockText;

	private bool isLocked = false;

	private Vector3 startScale;
	private Vector3 targetScale;

	private bool selected;
	/// <summary>
	/// Progress from 0 to 1 of the scale animation and the lock animation. They start at 1, so
	/// nothing moves until SetSelected or WiggleLock sets them to 0. Each advances by deltaTime, so
	/// each animation lasts about one second.
	/// </summary>
	private float t = 1;
	private float lockT = 1;

	[HideInInspector]
	public int srcPartIdx;

	/// <summary>
	/// When locked, lockedReason becomes the lock text.
	/// </summary>
	public virtual void Init(string label, Sprite thumb, bool locked = false, string lockedReason = "")
	{
		thumbImg.sprite = thumb;

		if(labelText)
		{
			labelText.text = label;
			baseTextColor = labelText.color;
			labelText.color = baseTextColor;
			textMat = labelText.fontSharedMaterial;
		}

		// Ends any scale animation in progress and leaves the current scale as it is.
		t = 1;
		SetLocked(locked, lockedReason);
	}

	public virtual void SetSelected(bool selected)
	{
		if(labelText)
		{
			labelText.color = selected ? selectedLabelColor : unselectedLabelColor;
			labelText.fontSharedMaterial = selected ? textMat : unselectedLabelMaterial;
		}

		if(thumbImg)
		{
			thumbImg.color = selected ? selectedThumbColor : unselectedThumbColor;
		}

		// Starts from the current scale, so reselecting mid-animation continues from where the
		// button is instead of jumping.
		startScale = transform.localScale;
		targetScale = selected ? 
			new Vector3(selectedScale, selectedScale, selectedScale):
			new Vector3(unselectedScale, unselectedScale, unselectedScale);
		t = 0;
	}

	public virtual void SetLocked(bool locked, string reason = null)
	{
		this.isLocked = locked;
		if(lockImg)
			lockImg.enabled = locked;
		if(lockText)
		{
			lockText.enabled = locked;
			// A null reason keeps the previous lock text; Init's default of "" clears it.
			if(locked && reason != null) lockText.text = reason;
		}
	}

	public bool IsLocked()
	{
		return this.isLocked;
	}

	protected virtual void DoUpdate()
	{
		if(t < 1)
		{
			t = Mathf.Clamp01(t + Time.deltaTime);
			float tt = bcUtil.ElasticLerp(0, 1, t, 0.30f, 0.075f);
			// LerpUnclamped lets any curve value outside 0..1 carry past targetScale instead of
			// being clipped.
			transform.localScale = Vector3.LerpUnclamped(startScale, targetScale, tt);
		}

		if(lockT < 1)
		{
			lockT = Mathf.Clamp01(lockT + Time.deltaTime);
			float tt = bcUtil.ElasticLerp(0, 1, lockT, 0.30f, 0.075f);

			float amt = 25.0f;
			// sin(tt·π) is 0 at both ends and peaks at tt = 0.5 with 25 degrees, so the lock tips
			// over and returns upright.
			lockImg.transform.localEulerAngles = new Vector3(0, 0, Mathf.Sin(tt * Mathf.PI) * amt);
		}
	}

	public void WiggleLock()
	{
		// The guard matters because DoUpdate rotates lockImg whenever lockT < 1.
		if(lockImg != null)
			lockT = 0;
	}

}
