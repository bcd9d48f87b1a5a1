/*
 * Skin button that applies grayScaleMat to its thumbnail while locked, toggles a new-item marker,
 * and runs the base animations each frame.
 */
using UnityEngine;

public class SkinBtn : SelectionBtnBase 
{
	public Material grayScaleMat;
	public GameObject newNotification;

	public override void SetLocked(bool locked, string reason)
	{
		base.SetLocked(locked, reason);
		thumbImg.material = locked ? grayScaleMat : null;
	}

	public void SetNew(bool isNew)
	{
		newNotification.SetActive(isNew);
	}

	void Update()
	{
		DoUpdate();
	}
}
