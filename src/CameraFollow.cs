using UnityEngine;
using System.Diagnostics;

public class CameraFollow : bcGameObject {

	public bool smoothX;			// set to true to smoothly follow target
	public bool smoothY;			// set to true to smoothly follow target
	public float xSmooth = 10f;		// control damping- higher values mean sharper following and less bounciness
	public float ySmooth = 10f;		// control damping- higher values mean sharper following and less bounciness
	public bool useCameraBounds = true;
	public bool useDirectMinMax;	// when true, treats minXAndY and maxXAndY as actual clamp locations to use (turing this on means some of the position & orthoSize logic is ignored)
	public Vector2 cameraOffset = new Vector2(1, 0);	// amount (in units) to offset the camera so that the player has ~1/3 screen to walk into
	public Vector2 minXAndY;		// the min X and Y bounds of the camera relative to the Y coordinate of the target.
	public Vector2 maxXAndY;		// the max X and Y bounds of the camera relative to the Y coordinate of the target.
	public float yMargin;			// the margin around the Y position at which the camera will not follow the target- this means no vertical movement
	private GameObject targetObj;	// usually the player
	private LevelCurve followCurve;	// if non-null, this is a curve that the target should move along
	private bool followingCurve;
	private Vector2 initialPos;		// position at level start
	private float initialOrthoSize;	// initial cam size

	[HideInInspector]
	public Camera cam;
	private int cameraSteps;
	private Vector2 camPos;			// cached
	private Vector2 camSize;		// cached
	private Vector3 preEffectPos;	// cached
	[HideInInspector]
	public float renderTimeMs;		// used when showing stats
	private Stopwatch renderStopwatch = new Stopwatch();

	// zoom
	private float zoomMulLevel = 1;		// this scales the initial orthosize. can be changed by curves
	private float zoomMulTrigger = 1;	// this scales the above when unit moves into some area. used when transitioning between areas
	
	// wobble fx
	private float wobbleDuration;
	private float wobbleTimeRemaining;
	private float wobbleFrequency;
	private float wobbleStrength;
	private int wobbleAxis;

	// - lerps ---------
	// - position
	private LerpData yMaxLerp;		// local max y boundary above target
	private LerpData yMinLerp;		// local min y boundary below target
	private LerpData sizeLerp;		// cam ortho size
	private LerpData yMarginLerp;	// margin around target y at which we don't move
	private LerpData offsetX;		// add to target position
	private LerpData offsetY;

	// - checkpoints ---
	private float saved_yMax;		// local max y boundary above target
	private float saved_yMin;		// local min y boundary below target
	private float saved_size;		// cam ortho size
	private float saved_yMargin;	// margin around target y at which we don't move
	private float saved_xOffset;		// add to target position
	private float saved_yOffset;		// add to target position

	void Awake() {
		OnInit();
		cam = GetComponent<Camera>();
		if (game.camSettings != null) {
			cam.orthographicSize = game.camSettings.GetOrthoSize(cam);
		}
		initialPos = transform.position;
		initialOrthoSize = cam.orthographicSize;

		cam.useOcclusionCulling = false;
	}

	public void OnCameraReset(bool useLevelSize, GameObject target, bool useCheckpoint) {
		if (game.camSettings != null) {
			initialOrthoSize = game.camSettings.GetOrthoSize(cam);
		}

		// reset zoom level
		cam.orthographicSize = initialOrthoSize * (useLevelSize ? zoomMulLevel : 1);		// if specified, keep zoomMul, otherwise, reset
		zoomMulTrigger = 1;

		// reset these like this so we don't have an auto pan to our movement off screen
		followCurve = null;

		if (useCheckpoint) {
			RestoreCheckpoint();
		}
		else {
			sizeLerp.SetValue(cam.orthographicSize);
			yMaxLerp.SetValue(maxXAndY.y);
			yMinLerp.SetValue(minXAndY.y);
			yMarginLerp.SetValue(yMargin);
			offsetX.SetValue(cameraOffset.x);
			offsetY.SetValue(cameraOffset.y);
		}


		// The target is set before positioning, so the camera snaps to it instead of lerping from
		// the old spot.
		SetFollowTarget(target);
		Vector2 pos = initialPos;		// just move to start position for now...
		if (targetObj) {
			pos = GetTargetPos();
		}
		UpdateCameraPosition(pos.x, pos.y);
		UpdateCache();
	}

	public void SetFollowTarget(GameObject target) {
		targetObj = target;
		if (targetObj != null) {
			initialPos = target.transform.position;
		}
	}

	public void SetFollowCurve(LevelCurve inCurve) {
		followCurve = inCurve;
	}

	public void ClearBounds() {
		// Large values that in practice put no limit on vertical bounds.
		yMaxLerp.SetValue(10000);
		yMinLerp.SetValue(-10000);
	}

	public void SetOffset(Vector2 offset, float blendTime, float delay = 0.0f) {
		offsetX.Start(offsetX.GetValue(), offset.x, blendTime, delay);
		offsetY.Start(offsetY.GetValue(), offset.y, blendTime, delay);
	}

	private void StartSizeLerp(float targetSize, float seconds, float delay = 0.0f) {
		sizeLerp.Start(cam.orthographicSize, targetSize, seconds, delay);
	}

	// ---------------------------
	// camera curve control

	public void SetZoomMultipleTrigger(float newZoomMul, float seconds, float delay = 0.0f) {
		zoomMulTrigger = newZoomMul;
		// Final size is base size times level zoom times area zoom, e.g. 5 × 1.2 × 0.8 = 4.8.
		float newZoom = initialOrthoSize * zoomMulLevel * zoomMulTrigger;
		StartSizeLerp(newZoom, seconds, delay);
	}

	public void SetZoomMultiplierLevel(float newZoomMul, float seconds) {
		zoomMulLevel = newZoomMul;
		float newZoom = initialOrthoSize * zoomMulLevel * zoomMulTrigger;
		StartSizeLerp(newZoom, seconds);
	}

	// sets the min max boundaries around current camera position
	public void SetBoundsY(float minY, float maxY, float seconds) {
		// if we're decreasing the boundaries, we need to make sure that the start isn't already past the target boundary otherwise we can get a case where we zoom out at edges
		float curTopY = camPos.y + camSize.y;
		float curBottomY = camPos.y - camSize.y;
		// When shrinking, the lerp starts at the current visible edge so it cannot begin beyond
		// the target and widen the view first. When growing, it starts at the wider of the current
		// bound and the visible edge.
		float maxYStart = maxY < yMaxLerp.GetValue() ? curTopY : Mathf.Max(yMaxLerp.GetValue(), curTopY);
		float minYStart = minY > yMinLerp.GetValue() ? curBottomY : Mathf.Min(yMinLerp.GetValue(), curBottomY);

		yMaxLerp.Start(maxYStart, maxY, seconds);
		yMinLerp.Start(minYStart, minY, seconds);
	}

	public void SetMarginY(float newMargin, float seconds) {
		yMarginLerp.Start(yMarginLerp.GetValue(), newMargin, seconds);
	}

	void OnDrawGizmosSelected() {
		if (useCameraBounds) {
			Vector3 center = (minXAndY + maxXAndY) / 2;
			Vector3 size = maxXAndY - minXAndY;
			Gizmos.color = Color.blue;
			Gizmos.DrawWireCube(center, size);
		}
	}

	Vector2 GetTargetPos() {
		Vector2 pos = targetObj.transform.position;
		pos.x += offsetX.GetValue();
		pos.y += offsetY.GetValue();
		return pos;
	}

	public bool IsFollowingCurve() {
		return followingCurve;
	}

	void ApplyCameraEffects(float deltaTime) {

		// A zero duration never starts a shake, since remaining time is not above zero, so the
		// division below never sees zero.
		if (wobbleTimeRemaining <= 0) {
			return;
		}
		// Built from the unshaken position each frame so offsets never accumulate into the real
		// camera position.
		Vector3 pos = preEffectPos;
		// wobble decays with its remaining time
		float progress = 1.0f - (wobbleTimeRemaining / wobbleDuration);
		float wobble = Mathf.Sin(progress * wobbleFrequency * Mathf.PI * 2.0f) * (1.0f - progress) * wobbleStrength;
		pos[wobbleAxis] += wobble;
		transform.position = pos;
		wobbleTimeRemaining -= deltaTime;
	}

	void UpdateCameraPosition(float targetX, float targetY, bool checkBounds = true) {
		// clamp to min max range
		if (useCameraBounds && checkBounds) {
			// All-zero min and max means no bounds are configured.
			if (minXAndY != Vector2.zero || maxXAndY != Vector2.zero) {

				// calculate the local position of camera and apply margin
				float orthoSize = useDirectMinMax ? 0: cam.orthographicSize;
				float camHalfWidth = orthoSize * cam.aspect;
				float minCamX = minXAndY.x + camHalfWidth;
				float maxCamX = maxXAndY.x - camHalfWidth;
				float minCamY = yMinLerp.GetValue() + orthoSize;	// the ortho size is half the field of view (camera height)
				float maxCamY = yMaxLerp.GetValue() - orthoSize;

				// When the bounds are narrower than the view, the camera centres between the
				// clamps instead of clamping to an inverted range.
				targetX = maxCamX > minCamX ?
					Mathf.Clamp(targetX, minCamX, maxCamX) :
					(maxCamX + minCamX) * 0.5f;

				targetY = maxCamY > minCamY ?
					Mathf.Clamp(targetY, minCamY, maxCamY) :
					(maxCamY + minCamY) * 0.5f;
			}
		}

		// update transform
		transform.position = preEffectPos = new Vector3(targetX, targetY, transform.position.z);
	}

	public void Wobble(int axis, float frequency, float strength, float duration) {
		wobbleAxis = axis;
		wobbleFrequency = frequency;
		wobbleStrength = strength;
		wobbleDuration = wobbleTimeRemaining = duration;
	}

	public void Tick(float deltaTime) {
		// Size is read from the lerp only while it runs, so zoom set directly elsewhere is not
		// overwritten.
		if (sizeLerp.active) {
			cam.orthographicSize = sizeLerp.GetValue();
		}
		float origPosX = preEffectPos.x;
		float origPosY = preEffectPos.y;
		float targetPosX = origPosX;
		float targetPosY = origPosY;

		// check to see if there's a target position curve active
		followingCurve = false;
		if (followCurve != null) {
			Vector2 targetPos = new Vector2(targetPosX, targetPosY);
			if (targetObj != null) {
				targetPos = GetTargetPos();
			}
			// The curve takes over only while the target point lies on it; otherwise normal
			// following below runs.
			if (followCurve.overlaps(targetPos, 1.0f, false)) {
				targetPos.y = followCurve.GetWorldPosY(targetPos.x);
				followingCurve = true;
				targetPosX = targetPos.x;
				if (smoothY) {
					// Lerp factor is ySmooth times deltaTime, so at 10 and 0.016 s the camera
					// covers about 16% of the gap per frame.
					targetPosY = Mathf.Lerp(origPosY, targetPos.y, ySmooth * deltaTime);
				}
				else {
					targetPosY = targetPos.y;
				}
			}
		}

		// otherwise, default target behaviour
		if (!followingCurve && targetObj != null) {
			// cache our target's position
			Vector2 targetPos = GetTargetPos();

			// lerp to the x position of target
			if (origPosX != targetPos.x) {
				if (smoothX) {
					targetPosX = Mathf.Lerp(origPosX, targetPos.x, xSmooth * deltaTime);
				}
				else {
					targetPosX = targetPos.x;
				}
			}

			// lerp to the y position of target 
			if (origPosY != targetPos.y) {
				// lerp to the target position +/- yMargin if we're outside the margins
				float margin = yMarginLerp.GetValue();
				if (margin > 0) {
					// Outside the dead zone, the camera aims at the edge of the margin, so the
					// target stays at the margin rather than recentring.
					if (targetPos.y < origPosY - margin) {	// below margin
						targetPos.y = targetPos.y + margin;
					}
					else if (targetPos.y > origPosY + margin) {	// above margin
						targetPos.y = targetPos.y - margin;
					}
					else {
						// Inside the dead zone the camera holds its height.
						targetPos.y = origPosY;
					}
				}

				// lerp the target position
				if (smoothY) {
					targetPosY = Mathf.Lerp(origPosY, targetPos.y, ySmooth * deltaTime);
				}
				else {
					targetPosY = targetPos.y;
				}
			}
		}

		// apply any locally handled camera pos changes
		UpdateCameraPosition(targetPosX, targetPosY, !followingCurve); // don't clamp if we're on following a curve

		ApplyCameraEffects(deltaTime);

		UpdateCache();
		cameraSteps++;
	}

	/// <summary>
	/// Caches position and half-extents: half-height is ortho size, half-width is half-height times
	/// aspect.
	/// </summary>
	private void UpdateCache() {
		camPos = transform.position;
		camSize.y = cam.orthographicSize;
		camSize.x = camSize.y * cam.aspect;
	}

	public void GetCamBoundsX(out float xMin, out float xMax) {
		xMin = camPos.x - camSize.x;
		xMax = camPos.x + camSize.x;
	}

	public float GetScreenY(float y) {
		// Returns -1 at the bottom edge, 0 at the centre and 1 at the top, as camSize holds
		// half-extents.
		return (y - camPos.y) / camSize.y;
	}

	public float GetScreenX(float x) {
		return (x - camPos.x) / camSize.x;
	}

	public Vector2 GetPos() { return camPos; }

	/// <summary>
	/// Radius widens the view on both axes, so partly visible objects count as on camera.
	/// </summary>
	public bool IsOnCamera(Vector2 pos, float radius) {
		Vector2 posDelta = pos - camPos;
		float rangeX = camSize.x + radius;
		if (posDelta.x > rangeX || posDelta.x < -rangeX) {
			return false;
		}
		float rangeY = camSize.y + radius;
		if (posDelta.y < -rangeY || posDelta.y > rangeY) {
			return false;
		}
		return true;
	}

	public bool IsOnCameraX( float x, float extentX, ref bool behindCam) {

		float dist = x - camPos.x;
		float rangeX = camSize.x + extentX;

		// behindCam is only ever set true here, never cleared, so callers must reset it.
		if (dist < -rangeX) {
			behindCam = true;
			return false;
		}
		if (dist > rangeX) {
			return false;
		}
		return true;
	}

	public bool IsOnCamera(Vector2 pos, Vector2 extent) {
		Vector2 posDelta = pos - camPos;
		float rangeX = camSize.x + extent.x;
		if (posDelta.x > rangeX || posDelta.x < -rangeX) {
			return false;
		}
		float rangeY = camSize.y + extent.y;
		if (posDelta.y < -rangeY || posDelta.y > rangeY) {
			return false;
		}
		return true;
	}

	// ---------------------------
	// checkpoint/death restoration functions

	public void SaveCheckpoint() {
		// if we're doing a checkpoint reset, we need to save all the location related lerping values
		// so we don't have any 'hitches' or lerps while we transition back
		saved_yMax = yMaxLerp.targetVal;
		saved_yMin = yMinLerp.targetVal;
		saved_size = sizeLerp.targetVal;
		saved_yMargin = yMarginLerp.targetVal;
		saved_xOffset = offsetX.targetVal;
		saved_yOffset = offsetY.targetVal;
	}

	public void RestoreCheckpoint() {
		yMaxLerp.SetValue(saved_yMax);
		yMinLerp.SetValue(saved_yMin);
		sizeLerp.SetValue(saved_size);
		yMarginLerp.SetValue(saved_yMargin);
		offsetX.SetValue(saved_xOffset);
		offsetY.SetValue(saved_yOffset);
	}

	/// <summary>
	/// Timing runs from cull start to post render, and only while stats are shown.
	/// </summary>
	void OnPreCull() {
		if (game.options.showStats) {
			renderStopwatch.Reset();
			renderStopwatch.Start();
		}
	}

	void OnPostRender() {
		if (game.options.showStats && renderStopwatch != null) {
			renderStopwatch.Stop();
			renderTimeMs = (float)(renderStopwatch.Elapsed.TotalSeconds * 1000.0);
		}		
	}
}
