/*
 * Builds a flat rectangular mesh, either a single textured quad or a nine-slice frame with a
 * hollow or filled centre, and keeps it in sync with its public settings. It also runs in edit
 * mode: OnEnable builds the mesh, and Update rebuilds it whenever a setting differs from the copy
 * stored at the end of BuildMesh. For frames with non-scaling thickness, a change of local scale
 * also triggers a rebuild. The component owns one Mesh instance, reuses it via Clear, and destroys
 * it in OnDestroy.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class Garletec2dMesh : MonoBehaviour
{
	/// <summary>
	/// Outer size in local units; the mesh bounds are set from width and height directly.
	/// </summary>
	public float width = 1.0f;
	public float height = 1.0f;
	public Garletec2dMeshStyle style;
	/// <summary>
	/// Border width of the frame; with nonScalingFrameThickness it stays the same on screen when
	/// the object's local scale changes, because BuildMesh adds it before dividing out the scale.
	/// </summary>
	public Vector2 frameThickness = new Vector2(0.25f,0.25f);
	public bool nonScalingFrameThickness = true;
	/// <summary>
	/// Fraction of the texture's width and height mapped to each border, so the default 0.333 cuts
	/// the texture into thirds for nine-slicing.
	/// </summary>
	public Vector2 frameTextureBorder = new Vector2(0.333f, 0.333f);
	/// <summary>
	/// Plane style only: the border insets the UV rectangle from each edge, and the offset then
	/// shifts the whole rectangle.
	/// </summary>
	public Vector2 planeTextureBorder = new Vector2(0.0f, 0.0f);
	public Vector2 planeTextureOffset = new Vector2(0.0f, 0.0f);
	public Color color = Color.white;
    /// <summary>
    /// Created by BuildMesh and flagged DontSave, so it is not written into the scene.
    /// </summary>
    Mesh mesh = null;
    /// <summary>
    /// Settings as of the last build, compared in Update to detect edits.
    /// </summary>
    Garletec2dMeshStyle oldStyle;
    bool oldNonScalingFrameThickness;
    float oldWidth;
    float oldHeight;
    Vector2 oldFrameTextureBorder;
    Vector2 oldPlaneTextureBorder;
    Vector2 oldFrameThickness;
    Vector2 oldPlaneTextureOffset;
    Vector3 oldLocalScale;
    Color oldColor;

    void OnEnable()
    {
        BuildMesh();
    }

    void OnDestroy()
    {
        if (mesh != null)
        {
	        // Detaches the mesh before destroying it; DestroyImmediate is used outside play mode
	        // because Destroy is only allowed while playing.
	        GetComponent<MeshFilter>().mesh = null;
            if (Application.isPlaying)
                Destroy(mesh);
            else
                DestroyImmediate(mesh);
        }
    }

    public void BuildMesh()
    {
		float halfWidth = width / 2.0f;
		float halfHeight = height / 2.0f;
		
		Transform t = null;
		// Scales the half sizes up before the border is added, then divides by the same scale
		// afterwards. Example: width 2, scale x 4, thickness 0.25 gives a half width of 4 and an
		// inner edge of 3.75, which become 1 and 0.9375 locally, so the border appears 0.25 wide
		// after scaling.
		if(nonScalingFrameThickness && style != Garletec2dMeshStyle.Plane)
		{
			t = transform;
			halfWidth *= t.localScale.x;
			halfHeight *= t.localScale.y;
		}
		
		Vector3 bl = new Vector3(-halfWidth, -halfHeight);
		Vector3 tr = new Vector3(halfWidth, halfHeight);
		Vector3[] vertices = null;
		Vector2[] uv = null;
		int[] triangles = null;
		if(style == Garletec2dMeshStyle.Plane)
		{
			// Corners are bottom-left, bottom-right, top-left and top-right; the triangles 0,2,3
			// and 3,1,0 wind clockwise seen from a camera looking along +z.
			vertices = new Vector3[] {
				bl, new Vector3(tr.x, bl.y), new Vector3(bl.x, tr.y), tr
			};
			
			// With zero border and offset the quad shows the full 0..1 texture; a border of 0.1
			// maps 0.1..0.9 instead.
			uv = new Vector2[] {
				new Vector2(planeTextureBorder.x + planeTextureOffset.x, planeTextureBorder.y + planeTextureOffset.y),
				new Vector2(1.0f - planeTextureBorder.x + planeTextureOffset.x, planeTextureBorder.y + planeTextureOffset.y),
				new Vector2(planeTextureBorder.x + planeTextureOffset.x, 1.0f - planeTextureBorder.y + planeTextureOffset.y),
				new Vector2(1.0f - planeTextureBorder.x + planeTextureOffset.x, 1.0f - planeTextureBorder.y + planeTextureOffset.y)
			};
			
			triangles = new int[] {
				0, 2, 3,
				3, 1, 0
			};
		}
		if(((style == Garletec2dMeshStyle.EmptyFrame) || (style == Garletec2dMeshStyle.SolidFrame)))
		{
			// The 16 vertices form a 4x4 grid indexed row by row from the bottom. The columns are
			// outer left, inner left, inner right and outer right, and the rows run the same way
			// from bottom to top.
			vertices = new Vector3[16];
			uv = new Vector2[16];
			// Nine cells of two triangles need 54 indices; the empty frame leaves out the centre
			// cell, giving 48.
			triangles = new int[(style != Garletec2dMeshStyle.EmptyFrame) ? 54 : 48];
			Vector3 leftAndBottomLimit = new Vector3(bl.x + frameThickness.x, bl.y + frameThickness.y);
			Vector3 rightAndTopLimit = new Vector3(tr.x - frameThickness.x, tr.y - frameThickness.y);
			vertices[0] = bl;
			uv[0] = new Vector2(0.0f, 0.0f);
			vertices[1] = new Vector3(leftAndBottomLimit.x, bl.y);
			uv[1] = new Vector2(frameTextureBorder.x, 0.0f);
			vertices[2] = new Vector3(rightAndTopLimit.x, bl.y);
			uv[2] = new Vector2(1.0f - frameTextureBorder.x, 0.0f);
			vertices[3] = new Vector3(tr.x, bl.y);
			uv[3] = new Vector2(1.0f, 0.0f);
			vertices[4] = new Vector3(bl.x, leftAndBottomLimit.y);
			uv[4] = new Vector2(0.0f, frameTextureBorder.y);
			vertices[5] = new Vector3(leftAndBottomLimit.x, leftAndBottomLimit.y);
			uv[5] = new Vector2(frameTextureBorder.x, frameTextureBorder.y);
			vertices[6] = new Vector3(rightAndTopLimit.x, leftAndBottomLimit.y);
			uv[6] = new Vector2(1.0f - frameTextureBorder.x, frameTextureBorder.y);
			vertices[7] = new Vector3(tr.x, leftAndBottomLimit.y);
			uv[7] = new Vector2(1.0f, frameTextureBorder.y);
			vertices[8] = new Vector3(bl.x, rightAndTopLimit.y);
			uv[8] = new Vector2(0.0f, 1.0f - frameTextureBorder.y);
			vertices[9] = new Vector3(leftAndBottomLimit.x, rightAndTopLimit.y);
			uv[9] = new Vector2(frameTextureBorder.x, 1.0f - frameTextureBorder.y);
			vertices[10] = new Vector3(rightAndTopLimit.x, rightAndTopLimit.y);
			uv[10] = new Vector2(1.0f - frameTextureBorder.x, 1.0f - frameTextureBorder.y);
			vertices[11] = new Vector3(tr.x, rightAndTopLimit.y);
			uv[11] = new Vector2(1.0f, 1.0f - frameTextureBorder.y);
			vertices[12] = new Vector3(bl.x, tr.y);
			uv[12] = new Vector2(0.0f, 1.0f);
			vertices[13] = new Vector3(leftAndBottomLimit.x, tr.y);
			uv[13] = new Vector2(frameTextureBorder.x, 1.0f);
			vertices[14] = new Vector3(rightAndTopLimit.x, tr.y);
			uv[14] = new Vector2(1.0f - frameTextureBorder.x, 1.0f);
			vertices[15] = tr;
			uv[15] = new Vector2(1.0f, 1.0f);
			// Two triangles per grid cell, listed cell by cell from the bottom-left, across each
			// row and then upward.
			int tind = 0;
			triangles[tind++] = 0;
			triangles[tind++] = 4;
			triangles[tind++] = 1;
			triangles[tind++] = 1;
			triangles[tind++] = 4;
			triangles[tind++] = 5;
			triangles[tind++] = 1;
			triangles[tind++] = 5;
			triangles[tind++] = 6;
			triangles[tind++] = 6;
			triangles[tind++] = 2;
			triangles[tind++] = 1;
			triangles[tind++] = 2;
			triangles[tind++] = 6;
			triangles[tind++] = 7;
			triangles[tind++] = 7;
			triangles[tind++] = 3;
			triangles[tind++] = 2;
			triangles[tind++] = 4;
			triangles[tind++] = 8;
			triangles[tind++] = 5;
			triangles[tind++] = 5;
			triangles[tind++] = 8;
			triangles[tind++] = 9;
			// Centre cell between vertices 5, 6, 9 and 10, present only in the solid frame.
			if(style == Garletec2dMeshStyle.SolidFrame)
			{
				triangles[tind++] = 5;
				triangles[tind++] = 9;
				triangles[tind++] = 10;
				triangles[tind++] = 10;
				triangles[tind++] = 6;
				triangles[tind++] = 5;
			}
			triangles[tind++] = 6;
			triangles[tind++] = 10;
			triangles[tind++] = 11;
			triangles[tind++] = 11;
			triangles[tind++] = 7;
			triangles[tind++] = 6;
			triangles[tind++] = 8;
			triangles[tind++] = 12;
			triangles[tind++] = 9;
			triangles[tind++] = 9;
			triangles[tind++] = 12;
			triangles[tind++] = 13;
			triangles[tind++] = 9;
			triangles[tind++] = 13;
			triangles[tind++] = 14;
			triangles[tind++] = 14;
			triangles[tind++] = 10;
			triangles[tind++] = 9;
			triangles[tind++] = 10;
			triangles[tind++] = 14;
			triangles[tind++] = 15;
			triangles[tind++] = 15;
			triangles[tind++] = 11;
			triangles[tind++] = 10;
		}
		// t is set here because the same condition held above; dividing by the scale lets the
		// transform restore the outer size while the border keeps its unscaled width.
		if(nonScalingFrameThickness && style != Garletec2dMeshStyle.Plane)
		{
			Vector3 frameScale = new Vector3(1.0f / t.localScale.x, 1.0f / t.localScale.y, 1.0f / t.localScale.z);
			for(int i = 0; i < vertices.Length; i++)
			{
				vertices[i].Scale(frameScale);
			}
		}
		Color32[] colors = new Color32[vertices.Length];
		// Clamps before the byte cast so values outside 0..1 saturate; r 1.2 gives 306, which
		// clamps to 255, while 0.5 gives 127.5, which truncates to 127.
		Color32 col = new Color32((byte)Mathf.Clamp(color.r * 255, 0, 255), (byte)Mathf.Clamp(color.g * 255, 0, 255), (byte)Mathf.Clamp(color.b * 255, 0, 255), (byte)Mathf.Clamp(color.a * 255, 0, 255));
		for(int i2 = 0; i2 < colors.Length; i2++)
		{
			colors[i2] = col;
		}
		
		// Assign all the mesh data
		if (mesh == null) {
			// Later builds reuse this mesh through Clear, which drops the old triangles so that a
			// smaller new vertex array does not conflict with them.
			mesh = new Mesh();
			mesh.hideFlags = HideFlags.DontSave;
		}
		else
		{
			mesh.Clear();
		}
		
		GetComponent<MeshFilter>().mesh = mesh;
		// Vertices must be assigned before triangles, because Unity checks triangle indices
		// against the current vertex count.
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.colors32 = colors;
		mesh.uv = uv;
		// Uses the unscaled size, which matches the outer vertices in every style because the
		// scale round trip cancels for the outer edge.
		mesh.bounds = new Bounds(Vector3.zero, new Vector3(width, height, 0.01f));

		oldFrameThickness = frameThickness;
		oldWidth = width;
		oldHeight = height;
		oldStyle = style;
		oldFrameTextureBorder = frameTextureBorder;
		oldPlaneTextureBorder = planeTextureBorder;
		oldPlaneTextureOffset = planeTextureOffset;
		oldNonScalingFrameThickness = nonScalingFrameThickness;
		// The scale is only stored, and Update only compares it, when the frame geometry depends
		// on it.
		if(nonScalingFrameThickness && style != Garletec2dMeshStyle.Plane)
		{
			oldLocalScale = t.localScale;
		}
		oldColor = color;
	}

	/// <summary>
	/// Runs in edit mode as well, so inspector edits rebuild the mesh on the next update; each
	/// setting is compared with its stored copy every frame.
	/// </summary>
	void Update() {
		if (mesh == null || 
			frameThickness != oldFrameThickness ||
			width != oldWidth ||
			height != oldHeight ||
			style != oldStyle ||
			frameTextureBorder != oldFrameTextureBorder ||
			planeTextureBorder != oldPlaneTextureBorder ||
			planeTextureOffset != oldPlaneTextureOffset ||
			color != oldColor ||
			nonScalingFrameThickness != oldNonScalingFrameThickness ||
			(nonScalingFrameThickness && style != Garletec2dMeshStyle.Plane && transform.localScale != oldLocalScale)) {
			BuildMesh();
		}
	}
}
