using UnityEngine;

/// <summary>
/// Outline drawn by a Garletec2dMesh on the same object; Awake hides it until Tick is called with
/// show set.
/// </summary>
public class BoundsRenderer : MonoBehaviour {
	public MeshRenderer meshRend;

	void Awake() {
		meshRend = GetComponent<MeshRenderer>();
		meshRend.sharedMaterial = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
		meshRend.enabled = false;
	}

	/// <summary>
	/// Builds a square yellow empty frame of the given side length, with edges 0.025 units thick.
	/// </summary>
	static public BoundsRenderer CreateBoundsObject(float size) {
		GameObject boundsObj = new GameObject("bounds");
		Garletec2dMesh mesh = boundsObj.AddComponent<Garletec2dMesh>();
		mesh.width = size;
		mesh.height = size;
		mesh.style = Garletec2dMeshStyle.EmptyFrame;
		mesh.color = Color.yellow;
		mesh.frameThickness = new Vector2(0.025f, 0.025f);
		return boundsObj.AddComponent<BoundsRenderer>();
	}

	/// <summary>
	/// Position is only updated while shown, so a hidden outline keeps its last position.
	/// </summary>
	public void Tick(Vector2 pos, bool show) {
		meshRend.enabled = show;
		if (show) {
			transform.position = pos;
		}
	}
}
