/*
 * Control point for a parent LevelCurve: at Start it hides its own renderer when it sits under a
 * curve, and its gizmo drawing and "Generate Mesh" command forward to that parent curve.
 */
using UnityEngine;

public class SplinePoint : MonoBehaviour {
	public float tangent;
	public bool useRightTangent;
	public float rightTangent;
	public bool allowTopMesh = true;
	public bool collision = true;

	void Start() {
		LevelCurve parent = GetComponentInParent<LevelCurve>();
		if (parent != null) {
			Renderer rend = GetComponent<Renderer>();
			if (rend) {
				rend.enabled = false;
			}
		}
	}

	void OnDrawGizmosSelected() {
		LevelCurve parent = GetComponentInParent<LevelCurve>();
		if (parent != null) {
			parent.OnDrawGizmosSelected();
		}
	}
	
	[ContextMenu("Generate Mesh")]
	public void GenerateMesh() {
		LevelCurve parent = GetComponentInParent<LevelCurve>();
		if (parent != null) {
			parent.GenerateMesh();
		}
	}
}
