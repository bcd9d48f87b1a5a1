using UnityEngine;

// Fix the orthosize based on desired target width
public class CameraSettings : bcGameObject {

	public float minCamHeight = 4.5f;
	public float maxCamHeight = 5.2f;
	public float targetCamWidth = 7.0f;

	public float GetOrthoSize(Camera cam) {
		// Height follows from the target width and aspect, then is clamped; e.g. width 7 at aspect
		// 1.6 gives 4.375, clamped up to 4.5.
		float orthoSize = targetCamWidth / cam.aspect;
		orthoSize = Mathf.Clamp(orthoSize, minCamHeight, maxCamHeight);
		return orthoSize;
	}
}
