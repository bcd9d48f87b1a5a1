using UnityEngine;

/// <summary>
/// Script used to make an object move faster or slower relative to the camera.
/// </summary>
public class ParallaxLayer : bcGameObject {

	public enum UpdateMode
	{
		EDITOR_WINDOW,
		MAIN_CAMERA,
		NO_UPDATE,
	}

    private const float defaultCameraSize = 15;

    public Vector3 scrollScale = Vector3.one;

    /// <summary>
    /// This is static, so one value is shared by all layers.
    /// </summary>
    public static UpdateMode updateMode;

    private Camera cam;
    private static ParallaxLayer dirtyObj;
    private LevelZone zone;

    public override void OnLevelReset()
    {
        UpdateTransform();
        cam = Camera.main;
        zone = GetComponentInParent<LevelZone>();
    }

    public static ParallaxLayer GetDirtyObj()
    {
        if (!dirtyObj)
        {
			dirtyObj = FindObjectOfType<ParallaxLayer>();
        }
        return dirtyObj;
    }

    void LateUpdate()
    {
        UpdateTransform();
    }

    void UpdateTransform()
    {
        Vector3 cameraPos = Vector3.zero;
        float cameraSize = 1;
        Camera cam = this.cam;
        if (null == cam)
        {
			cam = this.cam = Camera.main;
        }
        if (cam != null)
        {
            cameraPos = cam.transform.position;
            cameraSize = cam.orthographicSize;
        }

        if (cam != null)
        {
            // Move camera in z so objects can be nearer to it than the near clip plane.
            float zs = 1;
            if (scrollScale.z != 1)
            {
                // The small floor keeps the division from reaching infinity when scrollScale.z is
                // zero or negative.
                float distFromCamera = 1 / Mathf.Max(scrollScale.z, 0.001f);

                // Zoom objects so they stay the same size as the camera size changes.
                float scaleFromSizeChange = cameraSize / defaultCameraSize;

                float scaledDist = distFromCamera + (scaleFromSizeChange - 1);

                // Example: dist 2 with camera size 30 (factor 2) gives scaledDist 3 and zs 4/3, so
                // far layers grow less than the camera zoom.
                zs = distFromCamera * scaleFromSizeChange / scaledDist;

                Vector3 zscale = new Vector3(zs, zs, 1);

                if (transform.localScale != zscale)
                    transform.localScale = zscale;
            }

            // Move camera in X and Y so object stays on screen, but moves at different rates to the camera.
			if (zone)
			{
				// Works in zone-local space so that the parallax is measured from the zone origin
				// rather than the world origin.
				cameraPos -= zone.transform.position;
				
				float zoneScale = zone.transform.lossyScale.x;
				// Skips the divide when the scale is zero or negative.
				if (zoneScale > 0)
				{
                	cameraPos /= zoneScale;
				}
			}
            
            // A scroll scale of 1 (with zs 1) cancels movement, so the layer tracks the world. 0
            // makes the layer follow the camera exactly.
            float followX = 1.0f - zs * scrollScale.x;
            float followY = 1.0f - zs * scrollScale.y;
            
            float parX = (cameraPos.x * followX);
            float parY = (cameraPos.y * followY);

            Vector3 scrollPos = new Vector3(parX, parY, transform.localPosition.z);
            if (transform.localPosition != scrollPos)
                transform.localPosition = scrollPos;
        }
    }
}
