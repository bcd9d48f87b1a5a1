/*
 * Builds a 2D floor or ceiling curve from child transforms that carry SplinePoint components,
 * answers height, normal, velocity and collision queries along it, and renders it as a strip mesh.
 * Awake reads the control points into curvePoints, which is kept sorted by x, and captures the
 * transform's position and scale, which map world x to local x and back. CreateRenderPointsList
 * samples GetLocalCurveY between minPos.x and maxPos.x into pointsList, and CreateMesh turns each
 * sample into a pair of vertices. UpdateLogic runs TickCurve, which advances morph and wave time
 * and sets needsMeshUpdate, then UpdateGraphics, which resamples the points in camera range and
 * rewrites the dynamic mesh.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelCurve : bcGameObject 
{
	/// <summary>
	/// When set, OnDrawGizmos rebuilds the mesh through CreateMeshes(false) on every gizmo draw in
	/// the editor.
	/// </summary>
	public bool editorUpdate;
	public string saveAssetName;
	private string saveAssetPath = "Assets/LevelCurves/";
	public bool includeLevelName = true;

	/// <summary>
	/// Control point in local x, with y stored negated relative to the child's localPosition.y;
	/// leftVel and rightVel are slopes (dy/dx) into and out of the point.
	/// </summary>
	public class CurvePoint
	{
		public Vector2 pos;
		public float leftVel;
		public float rightVel;
		public bool allowTopMesh;
		public bool collision;
	}

	/// <summary>
	/// Sorted by ascending x because AddPoint inserts before the first larger x; GetY,
	/// HasCurveCollision and GetAllowTopMesh rely on that order in their scans.
	/// </summary>
	List<CurvePoint> curvePoints = new List<CurvePoint>();
	
	/// <summary>
	/// Snapshot of world position and lossy scale, taken in Awake and again in
	/// CreateRenderPointsList, so queries track a moved object only after a resample.
	/// </summary>
	Vector2 defaultPos = Vector2.zero;
	Vector2 defaultScale = Vector2.one;

	public float curveStep = 0.25f;
	public bool optimizeCurve = true;
	/// <summary>
	/// With optimizeCurve, a sample is dropped when the curve's y differs from the straight-line
	/// extrapolation by less than this.
	/// </summary>
	public float combineTolerance = 0.02f;
	
	Mesh mesh;
	
	/// <summary>
	/// Local bounds: x is the sampled span, y is the mesh floor or ceiling and the UV range;
	/// overlaps scales them by defaultScale and offsets them by the live world position.
	/// </summary>
	public Vector2 minPos = new Vector2(0.0f, -10.0f);
	public Vector2 maxPos = new Vector2(50.0f, 10.0f);

	public enum CurveType
	{
		FLOOR,
		CEILING,
	}

	public CurveType type;
	public string sortingLayer = "Foreground";
	public int orderInLayer = 0;

	/// <summary>
	/// Settings for one mesh section; a height of zero or less runs the strip all the way to
	/// minPos.y for a floor or maxPos.y for a ceiling.
	/// </summary>
	[System.Serializable]
	public class CurveMeshProps
	{
		public bool showMesh;
		public Material material;
		public float height;

		public bool uvByMeshHeight;
		public Vector2 uvTiling = Vector2.one;
		public Vector2 uvOffset = Vector2.zero;
		public Vector3 posOffset = Vector3.zero;

		/// <summary>
		/// MemberwiseClone copies the vectors and floats but shares the Material reference, so a
		/// pasted section points at the same Material.
		/// </summary>
		public CurveMeshProps ShallowCopy()
		{
			return (CurveMeshProps)this.MemberwiseClone();
		}
	}

	public CurveMeshProps curveMesh;
	public CurveMeshProps topMesh;

	/// <summary>
	/// Static, so a copy made on one LevelCurve can be pasted onto another.
	/// </summary>
	static CurveMeshProps clipboardCurveMesh;
	static CurveMeshProps clipboardTopMesh;

	[System.Serializable]
	public class LineProps
	{
		public bool show;
		public Material material;
		public Color color = new Color(0.1f, 0.8f, 0.2f);
		public float width = 0.1f;
	}

	public LineProps line;

	LineRenderer lineRender;
	MeshRenderer meshRender;
	/// <summary>
	/// Reused between mesh rewrites; each sample owns two consecutive slots, the curve vertex then
	/// the far-edge vertex.
	/// </summary>
	Vector3[] newVertices;
	Vector3[] newNormals;
	Vector2[] newUV;


	/// <summary>
	/// GetLocalCurveY lerps toward this curve's local y by morphAmount; lastMorphAmount keeps the
	/// previous value for GetVelocityAtPoint.
	/// </summary>
	public LevelCurve morphCurve;
	
	public float morphAmount;
	public float autoMorphRate;
	float lastMorphAmount;
	
	float curveTime;
	
	public bool isWaterTrigger = false;
	public float waterOffset = 0.0f;
	/// <summary>
	/// Blend weight between the first and second WaterCurve, clamped to 0..1 where it is used.
	/// </summary>
	public float waterCurveIndex = 0.0f;

	SplashCurve splashCurve;

	float waveTime;
	float lastWaveTime;

	WaterCurve[] waterCurves = new WaterCurve[0];
	
	/// <summary>
	/// Set by TickCurve and cleared only after UpdateGraphics has rewritten the mesh.
	/// </summary>
	bool needsMeshUpdate = false;

	public GameObject[] attached = new GameObject[0];

	List<Vector3> pointsList = new List<Vector3>();

	/// <summary>
	/// CreateMeshComponent must run here because UpdateGraphics reads meshRender;
	/// SetFromChildren(false) leaves the points untouched when there are no children.
	/// </summary>
	void Awake()
	{
		OnInit();
		game.levelCurveObj.dirty = true;
		
		defaultPos = (Vector2)this.transform.position;
		defaultScale = (Vector2)this.transform.lossyScale;
		SetFromChildren(false);
		CreateMeshComponent();

		firstFrame = true;
		
		splashCurve = GetComponent<SplashCurve>();
		if (splashCurve != null)
		{
			splashCurve.Init();
		}
		
		SetWaterRefs();
	}

	/// <summary>
	/// Re-queried from OnDrawGizmos so added or removed WaterCurve components show up in the
	/// editor; only the first two are ever read.
	/// </summary>
	public void SetWaterRefs()
	{
		waterCurves = GetComponents<WaterCurve>();
	}

	// Use this for initialization
	void Start () 
	{
		// Starting last values equal to current ones make the first velocity query return zero.
		lastMorphAmount = morphAmount;
		lastWaveTime = waveTime;
		
	}

	void CreateLineComponent()
	{
		// A line is a second renderer, so it goes on a child of its own beside the mesh renderer.
		lineRender = new GameObject("Line").AddComponent<LineRenderer>();
		lineRender.transform.SetParent(transform, false);
		lineRender.material = line.material;
		lineRender.SetVertexCount(0);
		lineRender.SetWidth(line.width, line.width);
		lineRender.SetColors(line.color, line.color);
		lineRender.useWorldSpace = false;
		lineRender.sortingLayerName = sortingLayer;
		lineRender.sortingOrder = orderInLayer;
	}

	/// <summary>
	/// Reuses an existing MeshFilter and MeshRenderer, so repeated GenerateMesh calls add no
	/// duplicates.
	/// </summary>
	void CreateMeshComponent()
	{
		if (GetComponent<MeshFilter>() == null)
		{
			gameObject.AddComponent<MeshFilter>();
		}
		
		if (GetComponent<MeshRenderer>() == null)
		{
			meshRender = gameObject.AddComponent<MeshRenderer>();
		}
		else
		{
			meshRender = GetComponent<MeshRenderer>();
		}
		
		meshRender.sortingLayerName = sortingLayer;
		meshRender.sortingOrder = orderInLayer;
	}

	/// <summary>
	/// Fills materials in the same order CreateMeshes assigns submeshes, curve mesh first and top
	/// mesh second, so material and submesh indices line up.
	/// </summary>
	void SetMeshMaterials()
	{
		int numSections = GetNumSections();
		Material[] materials = new Material[numSections];
		int s = 0;
		
		if (curveMesh.showMesh)
		{
			materials[s++] = curveMesh.material;
		}
		
		if (topMesh.showMesh)
		{
			materials[s++] = topMesh.material;
		}

		meshRender.sharedMaterials = materials;
	}

	/// <summary>
	/// Example: maxPos (50,10), scale (2,1), position (5,0) gives maxP (105,10); with checkVertical
	/// false only the x range, padded by playerRadius, is tested.
	/// </summary>
	public bool overlaps(Vector2 pos, float playerRadius, bool checkVertical = true)
	{
		Vector2 maxP = new Vector2(maxPos.x * defaultScale.x, maxPos.y * defaultScale.y) + new Vector2(transform.position.x, transform.position.y);
		Vector2 minP = new Vector2(minPos.x * defaultScale.x, minPos.y * defaultScale.y) + new Vector2(transform.position.x, transform.position.y);
		
		if (pos.x + playerRadius < minP.x || pos.x - playerRadius > maxP.x)
			return false;
		
		if (checkVertical)
		{
			if (pos.y + playerRadius < minP.y || pos.y - playerRadius > maxP.y)
				return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Beyond either end the end point's flag decides; inside a segment both endpoints need
	/// collision, so points at x 0 (true) and 4 (false) make x 2 return false. An empty curve
	/// returns true.
	/// </summary>
	public bool HasCurveCollision(float xPosWS)
	{
		float xPos = (xPosWS - defaultPos.x) / defaultScale.x;
		int n = curvePoints.Count;
		if (n == 0)
			return true;
		
		if (n == 1 || xPos < curvePoints[0].pos.x)
		{
			return curvePoints[0].collision;
		}
		else
		if (xPos >= curvePoints[n - 1].pos.x)
		{
			return curvePoints[n - 1].collision;
		}

		int p = 0;
		int p2 = 0;

		for (int i = 1; i < n; i++)
		{
			if (curvePoints[i].pos.x > xPos)
			{
				p = i - 1;
				p2 = i;
				break;
			}
		}

		return curvePoints[p].collision && curvePoints[p2].collision;
	}

	/// <summary>
	/// Takes local x as given and returns the flag of the point at or left of xPos.
	/// </summary>
	public bool GetAllowTopMesh(float xPos)
	{
		int n = curvePoints.Count;
		if (n == 0)
			return false;
		
		if (n == 1 || xPos < curvePoints[0].pos.x)
		{
			return curvePoints[0].allowTopMesh;
		}
		else
		if (xPos >= curvePoints[n - 1].pos.x)
		{
			return curvePoints[n - 1].allowTopMesh;
		}
		
		for (int i = 1; i < n; i++)
		{
			if (curvePoints[i].pos.x > xPos)
			{
				int p = i - 1;
				return curvePoints[p].allowTopMesh;
			}
		}

		return true;
	}

	/// <summary>
	/// Returns the stored, negated y. The segment starts at the last point whose x is not greater
	/// than xPos; outside the points y stays flat at the end value. Example: a at x 2, b at x 6,
	/// xPos 3 gives t 0.25, and the slopes are multiplied by the width 4 before CubicBlend.
	/// </summary>
	public float GetY(float xPos)
	{
		int p = 0;
		int p2 = 0;
		int n = curvePoints.Count;
		if (n == 0)
			return 0.0f;
		
		if (n == 1 || xPos < curvePoints[0].pos.x)
		{
			return curvePoints[0].pos.y;
		}
		else
			if (xPos >= curvePoints[n - 1].pos.x)
		{
			return curvePoints[n - 1].pos.y;
		}
		
		for (int i = 1; i < n; i++)
		{
			if (curvePoints[i].pos.x > xPos)
			{
				p = i - 1;
				p2 = i;
				break;
			}
		}

		CurvePoint a = curvePoints[p];
		CurvePoint b = curvePoints[p2];

		float t = (xPos - a.pos.x) / (b.pos.x - a.pos.x);
		
		float ca = a.rightVel * (b.pos.x - a.pos.x);
		float cb = b.leftVel * (b.pos.x - a.pos.x);

		return bcUtil.CubicBlend(a.pos.y, b.pos.y, ca, cb, t);
		
	}

	/// <summary>
	/// Negates back to transform-space y, then adds the morph blend, water height and splash
	/// height; the recursive call includes the morph curve's own water and splash.
	/// </summary>
	public float GetLocalCurveY(float xPos)
	{
		float localY = -GetY(xPos);

		if (morphAmount > 0.0f && morphCurve != null)
		{
			float morphY = morphCurve.GetLocalCurveY(xPos);
			localY = Mathf.Lerp (localY, morphY, morphAmount);
		}

		if (waterCurves.Length > 0)
		{
			float waterHeight = waterCurves[0].GetWaterHeight(xPos, waveTime);
			if (waterCurves.Length > 1 && waterCurveIndex > 0.0f)
			{
				float waterHeight2 = waterCurves[1].GetWaterHeight(xPos, waveTime);
				waterHeight = Mathf.Lerp(waterHeight, waterHeight2, Mathf.Clamp01(waterCurveIndex));
			}

			localY += waterHeight;
		}

		if (splashCurve != null)
		{
			localY += splashCurve.GetSplashHeight(xPos);
		}
		return localY;
	}

	/// <summary>
	/// Example: defaultPos (10,2), scale (2,3), xPosWS 14 gives local x 2 and world y = localY * 3
	/// + 2.
	/// </summary>
	public float GetWorldPosY(float xPosWS)
	{
		float localX = (xPosWS - defaultPos.x) / defaultScale.x;
		
		float worldPosY = GetLocalCurveY(localX) * defaultScale.y + defaultPos.y;
		return worldPosY;
	}
	
	/// <summary>
	/// Returns the x part of the normal; AddPoint uses it for autoVel.
	/// </summary>
	float GetTangentAtPoint(float xPosWS)
	{
		return GetNormalAtPoint(xPosWS).x; 
	}
	
	/// <summary>
	/// Central difference over ±0.015: (y(x-h) - y(x+h), 2h) is perpendicular to the slope. A rise
	/// of 1 per unit gives (-0.03, 0.03), which normalizes to (-0.707, 0.707); a ceiling flips it.
	/// </summary>
	public Vector2 GetNormalAtPoint(float xPosWS)
	{
		float mult = type == CurveType.FLOOR ? 1.0f : -1.0f;
		
		Vector2 normal = (new Vector2(GetWorldPosY(xPosWS - 0.015f) - GetWorldPosY(xPosWS + 0.015f), 0.03f)) * mult;
		
		normal.Normalize();
		
		return normal;
	}
	
	/// <summary>
	/// Evaluates the curve at the current and the previous morph amount or wave time and divides by
	/// one fixed step; both fields are restored because other queries read them. Only vertical
	/// motion is produced, and splash is not included.
	/// </summary>
	public Vector2 GetVelocityAtPoint(float xPosWS)
	{
		Vector2 velocity = Vector2.zero;
		if (morphCurve != null)
		{
			float savedMorphAmount = morphAmount;
			float curY = GetWorldPosY(xPosWS);
			morphAmount = lastMorphAmount;
			float prevY = GetWorldPosY(xPosWS);
			morphAmount = savedMorphAmount;
			velocity += new Vector2(0.0f, (curY - prevY) / Time.fixedDeltaTime);
		}

		if (waterCurves.Length > 0)
		{
			float savedWaveTime = waveTime;
			float curY = GetWorldPosY(xPosWS);
			waveTime = lastWaveTime;
			float prevY = GetWorldPosY(xPosWS);
			waveTime = savedWaveTime;

			velocity += new Vector2(0.0f, (curY - prevY) / Time.fixedDeltaTime);
		}

		return velocity;
	}

	/// <summary>
	/// Converts world x to local x; does nothing without a SplashCurve.
	/// </summary>
	public void StartSplash(Vector2 posWS, float scale, float length, bool reversed)
	{
		float xPos = (posWS.x - defaultPos.x) / defaultScale.x;
		if (splashCurve != null)
		{
			splashCurve.StartSplash(xPos, scale, length, reversed);
			splashCurve.PlaySplashFX(posWS.x, scale);
		}
	}
	
	/// <summary>
	/// Inserts before the first point with strictly greater x, so a point at an existing x goes
	/// after the one already there.
	/// </summary>
	public void AddPoint(float xPos, float yPos, float leftVel, float rightVel, bool allowTopMesh, bool collision, bool autoVel)
	{
		int n = curvePoints.Count;
		int insertIndex = n;
		for (int i = 0 ; i < n; i++)
		{
			Vector2 oldVal = curvePoints[i].pos;
			if (oldVal.x > xPos)
			{
				insertIndex = i;
				break;
			}
		}
		
		CurvePoint newPoint = new CurvePoint();
		newPoint.pos = new Vector2(xPos, yPos);
		newPoint.allowTopMesh = allowTopMesh;
		newPoint.collision = collision;

		if (autoVel)
		{
			newPoint.leftVel = GetTangentAtPoint(xPos);
			newPoint.rightVel = newPoint.leftVel;
		}
		else
		{
			newPoint.leftVel= leftVel;
			newPoint.rightVel = rightVel;
		}

		curvePoints.Insert(insertIndex, newPoint);
	}
	
	/// <summary>
	/// Edits in place without re-sorting; the caller must keep x in order.
	/// </summary>
	public void SetPoint(float xPos, float yPos, float leftVel, float rightVel, bool allowTopMesh, bool collision, int i)
	{
		curvePoints[i].pos.Set(xPos, yPos);
		curvePoints[i].leftVel = leftVel;
		curvePoints[i].rightVel = rightVel;
		curvePoints[i].allowTopMesh = allowTopMesh;
		curvePoints[i].collision = collision;
	}
	
	/// <summary>
	/// GetComponentsInChildren returns this transform and every descendant, so the own transform is
	/// removed first. Children are sorted by world x but read in local space, with y and tangents
	/// negated. A matching count updates points in place, while any other count rebuilds the list.
	/// </summary>
	public void SetFromChildren(bool bAllowEmpty, bool setBounds = false)
	{
		List <Transform> children = new List<Transform>(GetComponentsInChildren<Transform>());

		children.Remove(this.transform);

		children.Sort(delegate(Transform x, Transform y) {
			return x.position.x < y.position.x ? -1 : 1;
		});
		
		if (children.Count == 0 && bAllowEmpty == false)
		{
			return;
		}

		if (children.Count == curvePoints.Count)
		{
			for (int i = 0 ; i < children.Count; i++)
			{
				SplinePoint p = children[i].GetComponent<SplinePoint>();
				if (p != null)
				{
					SetPoint(children[i].localPosition.x, -children[i].localPosition.y, -p.tangent, 
				         p.useRightTangent ? -p.rightTangent : -p.tangent, p.allowTopMesh, p.collision, i);
				}
			}
		}
		else
		{
			Clear();

			for (int i = 0 ; i < children.Count; i++)
			{
				SplinePoint p = children[i].GetComponent<SplinePoint>();
				if (p != null)
				{
					AddPoint(children[i].localPosition.x, -children[i].localPosition.y, -p.tangent, 
				         p.useRightTangent ? -p.rightTangent : -p.tangent, p.allowTopMesh, p.collision, false);
				}
			}
		}

		// Only x bounds come from the children; SetTopBounds sets the y bound.
		if (setBounds)
		{
			minPos.x = 100000.0f;
			maxPos.x = -100000.0f;
			
			for (int i = 0 ; i < children.Count; i++)
			{
				if (children[i].localPosition.x < minPos.x)
				{
					minPos.x = children[i].localPosition.x;
				}
				if (children[i].localPosition.x > maxPos.x)
				{
					maxPos.x = children[i].localPosition.x;
				}
			}
		}
	}
	
	public void Clear()
	{
		curvePoints.Clear();
	}

	/// <summary>
	/// Resamples from the children on each editor draw so that SetTopBounds and the red polyline
	/// follow edits; top mesh z is forced to -0.05.
	/// </summary>
	void OnDrawGizmos()
	{
		SetFromChildren(true, false);

		SetWaterRefs();

		CreateRenderPointsList();
		SetTopBounds();

		topMesh.posOffset.z = -0.05f;

		Gizmos.matrix = this.transform.localToWorldMatrix;
		Gizmos.color = Color.red;
		
		for (int i = 0 ; i < pointsList.Count - 1; i++)
		{
			Gizmos.DrawLine(pointsList[i], pointsList[i + 1]);
		}

		if (GetComponent<MeshRenderer>() != null)
		{
			meshRender = GetComponent<MeshRenderer>();
		}

		if (meshRender != null)
		{
			meshRender.sortingLayerName = sortingLayer;
			meshRender.sortingOrder = orderInLayer;
			
			if (editorUpdate)
			{
				CreateMeshes(false);
			}
		}

		Gizmos.matrix = Matrix4x4.identity;
	}
	
	/// <summary>
	/// Cyan marks collision points and yellow non-collision points; y and slopes are negated back
	/// into transform space, and the gray rectangle shows minPos and maxPos.
	/// </summary>
	public void OnDrawGizmosSelected()
	{
		Gizmos.matrix = this.transform.localToWorldMatrix;
		
		for (int i = 0 ; i < curvePoints.Count; i++)
		{
			Gizmos.color = curvePoints[i].collision ? Color.cyan : Color.yellow;
			Vector3 pos = curvePoints[i].pos;
			pos.y = -pos.y;
			Gizmos.DrawWireCube(pos, new Vector3(0.3f, 0.3f, 0.3f));
			Vector3 dir = new Vector3(1.0f, -curvePoints[i].leftVel);
			dir.Normalize();

			Gizmos.DrawLine(pos - dir, pos);

			dir = new Vector3(1.0f, -curvePoints[i].rightVel);
			dir.Normalize();
			Gizmos.DrawLine(pos, pos + dir);
		}
		
		Gizmos.color = Color.gray;
		
		Gizmos.DrawLine(minPos, new Vector2(maxPos.x, minPos.y));
		Gizmos.DrawLine(new Vector2(maxPos.x, minPos.y), maxPos);
		Gizmos.DrawLine(maxPos, new Vector2(minPos.x, maxPos.y));
		Gizmos.DrawLine(new Vector2(minPos.x, maxPos.y), minPos);

		
		Gizmos.matrix = Matrix4x4.identity;
		
	}

	/// <summary>
	/// Converts the camera's world x range to local x and widens it by one step; without a game
	/// object the range is huge, so every point counts as visible.
	/// </summary>
	void GetLocalCameraBounds(out float camMin, out float camMax)
	{
		if (game != null)
		{
			game.gameCamera.GetCamBoundsX(out camMin, out camMax);
			camMin = (camMin - defaultPos.x) / defaultScale.x - curveStep;
			camMax = (camMax - defaultPos.x) / defaultScale.x + curveStep;
		}
		else
		{
			camMin = -1000000.0f;
			camMax = 1000000.0f;
		}
	}

	/// <summary>
	/// Only y values in camera range change, and the point count stays fixed, so the dynamic mesh
	/// buffer keeps its size.
	/// </summary>
	void UpdateRenderPointsList()
	{
		// curveStep is held at least 0.1, as in CreateRenderPointsList; the camera bounds are
		// widened by one step.
		curveStep = Mathf.Max(curveStep, 0.1f);

		float camMin, camMax;
		GetLocalCameraBounds(out camMin, out camMax);

		// Each stored point is resampled at its own x, so merged points (optimizeCurve) keep
		// their places.
		for (int p = 0; p < pointsList.Count; p++)
		{
			float x = pointsList[p].x;
			if (x >= camMin && x <= camMax)
				pointsList[p] = new Vector3(x, GetLocalCurveY(x), 0.0f);
		}
	}
	
	/// <summary>
	/// The last step is clamped to maxPos.x, and setting end to x ends the loop after it. With
	/// optimizeCurve, a sample is skipped while the next y stays within tolerance of the line
	/// extended from the last kept sample. A straight line keeps only its two ends, because each
	/// step adds the same deviation.
	/// </summary>
	void CreateRenderPointsList()
	{
		defaultPos = (Vector2)this.transform.position;
		defaultScale = (Vector2)this.transform.lossyScale;
		
		pointsList.Clear();
		curveStep = Mathf.Max(curveStep, 0.1f);
		
		float end = maxPos.x + curveStep;
		
		float deviation = -100000.0f;
		float lastOffset = 0.0f;
		float lastY = GetLocalCurveY(minPos.x);
		int i = 0;
		for (float x = minPos.x; x < end; x += curveStep)
		{
			if (x >= maxPos.x)
			{
				x = maxPos.x;
				end = x;
				lastY = GetLocalCurveY(x);
			}
			if (optimizeCurve)
			{
				float nextX = x + curveStep;
				float y = GetLocalCurveY(nextX);

				if (i > 0 && nextX <= maxPos.x)
				{
					lastOffset += deviation;

					float dist = Mathf.Abs(y - lastOffset);

					if (dist < combineTolerance)
					{
						lastY = y;
					
						continue;
					}
				}
				
				deviation = y - lastY;
				lastOffset = lastY + deviation;
				pointsList.Add(new Vector3(x, lastY, 0.0f));
				i++;
				
				lastY = y;
			}
			else
			{
				pointsList.Add(new Vector3(x, GetLocalCurveY(x), 0.0f));
			}
		}
	}

	void OnDestroy()
	{
	}

	/// <summary>
	/// CreateMeshes(true) forces a fresh mesh, and it resamples on its own.
	/// </summary>
	[ContextMenu("Generate Mesh")]
	public void GenerateMesh()
	{
		CreateRenderPointsList();
		CreateMeshComponent();
		CreateMeshes(true);
		SetMeshMaterials();
		
		if (line.show)
		{
			CreateLineComponent();
		}
	}

	public Vector2 uvTileSize = new Vector2(50.0f, 50.0f);

	/// <summary>
	/// Example: x bounds 0..50 with a tile of 50 give x tiling 1, and a height of 10 gives y tiling
	/// 0.2; the top mesh keeps its own y tiling.
	/// </summary>
	[ContextMenu("Set and Generate using uvTileSize")]
	public void SetWorldTiling()
	{
		float height = curveMesh.height;
		if (curveMesh.height <= 0.0f)
		{
			height = maxPos.y - minPos.y;
		}

		Vector2 uvTiling;
		uvTiling.x = (maxPos.x - minPos.x) / uvTileSize.x;
		uvTiling.y = (height) / uvTileSize.y;
		
		curveMesh.uvTiling = uvTiling;
		uvTiling.y = topMesh.uvTiling.y;
		topMesh.uvTiling = uvTiling;
		
		GenerateMesh();
	}

	[ContextMenu("Copy Mesh Properties")]
	public void CopyMeshProperties()
	{
		clipboardCurveMesh = curveMesh.ShallowCopy();
		clipboardTopMesh = topMesh.ShallowCopy();
	}

	[ContextMenu("Paste Mesh Properties")]
	public void PasteMeshProperties()
	{
		curveMesh = clipboardCurveMesh.ShallowCopy();
		topMesh = clipboardTopMesh.ShallowCopy();
		GenerateMesh();
	}
	
		
	[ContextMenu("Set Bounds to Points")]
	public void SetBoundsToPoints()
	{
		SetFromChildren(false, true);
		SetTopBounds();
	}

	/// <summary>
	/// Reads pointsList, so it must follow CreateRenderPointsList; the 0.1 margin keeps the highest
	/// (or lowest) sample inside the bounds.
	/// </summary>
	public void SetTopBounds()
	{
		if (type == CurveType.FLOOR)
		{
			float maxY = -100000.0f;
			for (int i = 0 ; i < pointsList.Count; i++)
			{
				if (pointsList[i].y > maxY)
					maxY = pointsList[i].y;
			}
			maxPos.y = maxY + 0.1f;
		}
		else if (type == CurveType.CEILING)
		{
			float minY = 100000.0f;
			for (int i = 0 ; i < pointsList.Count; i++)
			{
				if (pointsList[i].y < minY)
					minY = pointsList[i].y;
			}
			minPos.y = minY - 0.1f;
		}
	}

	public int GetNumSections()
	{
		int numSections = curveMesh.showMesh ? 1 : 0;
		numSections += topMesh.showMesh ? 1 : 0;
		return numSections;
	}

	/// <summary>
	/// Sections share one vertex array, with the top mesh starting at numVertices. Example: 20
	/// samples and both sections give 40 vertices each and 80 in all. The buffer and its triangles
	/// are kept when the size matches and allowSave is false.
	/// </summary>
	public void CreateMeshes(bool allowSave)
	{
		int numSections = GetNumSections();
		
		CreateRenderPointsList();
		int numVertices = pointsList.Count * 2;
		
		//choose the same vertices buffer as long as we don't update bounds -so we can move objects along the mesh
		bool newMeshCreated = newVertices == null || (numVertices * numSections) != newVertices.Length || allowSave;
		if (newMeshCreated)
		{

			newVertices = new Vector3[numVertices * numSections];
			newNormals = new Vector3[numVertices * numSections];
			newUV = new Vector2[numVertices * numSections];
			
			mesh = new Mesh();
			GetComponent<MeshFilter>().sharedMesh = mesh;
			mesh.subMeshCount = numSections;
			Debug.Log("New mesh created for " + this.name + " with " + numVertices + " verts.");
		}
		
		
		int currSection = 0;
		int vertStart = 0;

		if (curveMesh.showMesh)
		{
			CreateMesh(curveMesh, currSection, vertStart, newMeshCreated);
			vertStart += numVertices;
			currSection++;
		}

		if (topMesh.showMesh)
		{
			CreateMesh(topMesh, currSection, vertStart, newMeshCreated);
			currSection++;
		}
	}
	bool firstFrame = true;
	/// <summary>
	/// Writes only the curve section as a single submesh; a two-section buffer from CreateMeshes
	/// differs in length and forces a rebuild.
	/// </summary>
	public void UpdateDynamicMesh()
	{
		int numVertices = pointsList.Count * 2;
		bool newMeshCreated = mesh == null || newVertices == null || (numVertices != newVertices.Length);
		if (newMeshCreated)
		{
			newVertices = new Vector3[numVertices];
			newNormals = new Vector3[numVertices];
			newUV = new Vector2[numVertices];
			
			mesh = new Mesh();
			GetComponent<MeshFilter>().mesh = mesh;
			mesh.subMeshCount = 1;
			Debug.Log("New Dynamic mesh created for " + this.name + "  verts " + numVertices);
		}
		
		CreateMesh(curveMesh, 0, 0, newMeshCreated);
		meshRender.sortingLayerName = sortingLayer;
		meshRender.sortingOrder = orderInLayer;
	}

	/// <summary>
	/// The curve vertex is clamped at yMin, and the far edge lies height away from it. Example:
	/// floor y 2, height 5, yMin -1 puts the far edge at -1 and texY at 3/5 = 0.6. On an existing
	/// mesh, samples outside the camera keep their previous vertices.
	/// </summary>
	public void CreateMesh(CurveMeshProps meshProps, int sectionIdx, int vertStart, bool isNewMesh)
	{
		int numPoints = pointsList.Count;
		Vector3 normal = new Vector3(0.0f, 0.0f, -1.0f);

			Vector3 offset = meshProps.posOffset;
			float camMin, camMax;
			GetLocalCameraBounds(out camMin, out camMax);

			float yMin = minPos.y;
			float yMax = maxPos.y;

			for (int i = 0, v = vertStart; i < numPoints; v += 2, i++)
			{
				if (!isNewMesh)
				{
					if (pointsList[i].x < camMin)
						continue;
					
					if (pointsList[i].x > camMax)
						continue;
				}

				newVertices[v] = pointsList[i];
				newVertices[v + 1] = pointsList[i];
				newVertices[v].y = Mathf.Max(yMin, newVertices[v].y);

				float texY = 1.0f;
				if (meshProps.height > 0.0f)
				{
					if (type == CurveType.FLOOR)
					{
						float yTop = pointsList[i].y - meshProps.height;
						newVertices[v + 1].y = Mathf.Max(yMin, yTop);

						if (yTop < yMin)
						{
							texY = Mathf.Abs(pointsList[i].y - yMin) / meshProps.height;
						}
					}
					else
					{
						float yTop = pointsList[i].y + meshProps.height;
						newVertices[v + 1].y = Mathf.Min(yMax, yTop);

						if (yTop > yMax)
						{
							texY = Mathf.Abs(pointsList[i].y - yMax) / meshProps.height;
						}
					}
				}
				else
				{
					if (type == CurveType.FLOOR)
					{
						newVertices[v + 1].y = yMin;
						texY = Mathf.Abs(pointsList[i].y - yMin) / Mathf.Abs(yMax - yMin);
					}
					else
					{
						newVertices[v + 1].y = yMax;
						texY = Mathf.Abs(pointsList[i].y - yMax) / Mathf.Abs(yMax - yMin);
					}
				}

				newVertices[v] += offset;
				newVertices[v + 1] += offset;
				
				newNormals[v] = normal;
				newNormals[v + 1] = normal;

				if (meshProps.uvByMeshHeight)
				{

					newUV[v].x = (newVertices[v].x - minPos.x) / (maxPos.x - minPos.x) * meshProps.uvTiling.x;
					newUV[v].y = 1.0f;

					newUV[v + 1].x = newUV[v].x;
					newUV[v + 1].y = 1.0f - texY * meshProps.uvTiling.y;
				}
				else
				{
					newUV[v].x = (newVertices[v].x - minPos.x) / (maxPos.x - minPos.x) * meshProps.uvTiling.x;
					newUV[v].y = (newVertices[v].y - yMin) / (yMax - yMin) * meshProps.uvTiling.y;
				
					newUV[v + 1].x = newUV[v].x;
					newUV[v + 1].y = (newVertices[v + 1].y - yMin) / (yMax - yMin) * meshProps.uvTiling.y;
				}

				newUV[v] += meshProps.uvOffset;
				newUV[v + 1] += meshProps.uvOffset;
			}
				
			mesh.vertices = newVertices;
			mesh.uv = newUV;
			
			if (isNewMesh)
			{
				int numTriangles = (numPoints - 1) * 2;
				int[] newTriangles = new int[numTriangles * 3];

				// Each pair of samples forms the quad (v, v+2, v+3) and (v, v+3, v+1); i advances
				// by two triangles per quad.
				for (int i = 0, v = 0; i < numTriangles; v += 2, i += 2)
				{
					int t = i * 3;
					newTriangles[t++] = vertStart + v;
					newTriangles[t++] = vertStart + v + 2;
					newTriangles[t++] = vertStart + v + 3;
					newTriangles[t++] = vertStart + v;
					newTriangles[t++] = vertStart + v + 3;
					newTriangles[t++] = vertStart + v + 1;
				}
				mesh.normals = newNormals;

				mesh.SetTriangles(newTriangles, sectionIdx);
				mesh.RecalculateBounds();
			}
		
	}
	
	public override bool UpdateLogic(float deltaTime)
	{
		TickCurve(deltaTime);
		
		UpdateGraphics();
		
		return true;
	}

	/// <summary>
	/// Mesh rewrites wait while the renderer is hidden, except on the first frame; needsMeshUpdate
	/// stays set, so the update runs once it is visible.
	/// </summary>
	void UpdateGraphics()
	{
		if (pointsList.Count == 0)
		{
			CreateRenderPointsList();
		}
		
		if (needsMeshUpdate)
		{
			if (meshRender.isVisible || firstFrame)
			{
				UpdateRenderPointsList();
				UpdateDynamicMesh();
				needsMeshUpdate = false;
				firstFrame = false;
			}
		}
	}
		
	void SetMorphAmount(float newMorphAmount)
	{
		lastMorphAmount = morphAmount;
		morphAmount = newMorphAmount;
	}

	/// <summary>
	/// A zero-length tick sets morphAmount to cos(0) * 0.5 + 0.5 = 1 and sets lastWaveTime to 0.
	/// </summary>
	public override void OnLevelReset()
	{
		curveTime = 0.0f;
		waveTime = 0.0f;
		TickCurve(0.0f);
	}

	/// <summary>
	/// morphAmount swings between 0 and 1 with a period of 2π/autoMorphRate. lastWaveTime is saved
	/// before waveTime advances. The UV offset wraps into [0,1) by subtracting its floor, so -0.3
	/// becomes 0.7.
	/// </summary>
	void TickCurve(float deltaTime)
	{
		if (autoMorphRate > 0.0f && morphCurve != null)
		{
			curveTime += deltaTime * autoMorphRate;
			
			SetMorphAmount((Mathf.Cos(curveTime)) * 0.5f + 0.5f);
			needsMeshUpdate = true;
		}

		if (waterCurves.Length > 0)
		{
			lastWaveTime = waveTime;
			waveTime += deltaTime;

			curveMesh.uvOffset += deltaTime * waterCurves[0].texScroll;
			curveMesh.uvOffset.x -= Mathf.FloorToInt(curveMesh.uvOffset.x);
			curveMesh.uvOffset.y -= Mathf.FloorToInt(curveMesh.uvOffset.y);
			needsMeshUpdate = true;
		}

		if (splashCurve != null)
		{
			splashCurve.TickSplashes(deltaTime);
		}

		UpdateAttachedObjects();
	}

	void UpdateAttachedObjects() //obsolete
	{
	}
}
