/*
 * Keeps a flat array of grid squares, indexed by integer tile coordinates, and uses it for player
 * collision, block effects, tiling and level progress. SetFromSprites clears the array, snaps
 * every GridPoint in the scene onto the grid and stores it, then optionally builds outlines and
 * recomputes the start and end points; SetSpritesIfNeeded runs this once, lazily, from Update or
 * level reset. CheckCollision samples six squares around the player, set by gravity and travel
 * direction, resolves solid and breakable contacts and applies trampoline, bounce, gravity-flip,
 * kill, air-jump and zip-line effects. It returns true on a kill-triangle hit or a side hit on a
 * solid square. Each square also has a used flag, which level reset clears and air-jump use sets.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class LevelGrid : bcGameObject {


	/// <summary>
	/// Kill triangles are shrunk by these amounts: CheckTriangleKill gets a half-width of
	/// 0.5-0.23=0.27 and a half-height of 0.5-0.16=0.34.
	/// </summary>
	const float killFudgeY = 0.16f;
	const float killFudgeX = 0.23f;



	/// <summary>
	/// Caps the array size. GetIndex returns -1 for any index at or past this, and SetFromSprites
	/// logs an error when the bounds ask for more. The default bounds need 405*25=10125 squares.
	/// </summary>
	private const int MAX_GRID_SQUARES = 120000;

	public BlockType blockType = BlockType.SOLID;
	
	public bool solidSquares = true;

	public Color[] tileColors = new Color[] { Color.white };
	public static Color[] typeColors = new Color[]
	{
		new Color(1,1,1,0.5f),
		Color.blue,
		Color.red,
		Color.yellow,
		Color.green,
		Color.cyan,
		new Color(1,1,0,0.5f),
		new Color(1,0.5f,0),
		new Color(0.5f,1,1),
		Color.black,
		new Color(1,0,1,0.5f),
		new Color(1,0,1,0.5f),
		new Color(0,1,1),
		new Color(0.5f,0.5f,0.5f),
		new Color(1,0.25f,0.25f)
	};

	/// <summary>
	/// Index into tileColors that GetTileColor returns when it is in range; -1 or any out-of-range
	/// value means a random pick.
	/// </summary>
	public int forceColor = -1;
	public Color[] touchColors = new Color[] { Color.black };
	public bool randomColors = true;
	public Color[] touchSpecialColors = new Color[] { Color.black };
	/// <summary>
	/// Starts at -1 so that the first special GetTouchColor call wraps to element 0.
	/// </summary>
	private int touchSpecialIdx = -1;

	/// <summary>
	/// The separation distance used by ResolveBlock and the box size CheckCollision samples around
	/// the player.
	/// </summary>
	private float playerSize = 1.0f;

	public Color outlineColor = Color.white;

	[HideInInspector]
	public Vector2 gridOffset = new Vector2(0.5f, -0.5f);


	public bool flipped = false;
	/// <summary>
	/// When true, CheckSolidSquare counts a square only if its GridPoint's static flag matches the
	/// one asked for, so static and moving blocks tile and outline separately.
	/// </summary>
	public bool dynamicSeparate = true;

	[System.Serializable]
	public class PaintMode
	{
		public bool setBeatColorIdx;
		public List<Color> paintColors = new List<Color>(new Color[] { Color.white });
		public int numActivePaintColors = 1;
		public int beatColorIdx = -1;
	}
	public PaintMode paintMode;


	/// <summary>
	/// Refreshed by SetFromSprites. CheckCollision tests these for trampoline overlap, and
	/// ResetMovingSquares resets each one.
	/// </summary>
	MovingGridPoint[] movingSqs = new MovingGridPoint[0];



	/// <summary>
	/// Lets SetGridPoint skip repainting the same square until the index changes or a click
	/// arrives.
	/// </summary>
	int lastPaintIdx = -1;

	public BeatColor[] gridBeatArray; 
	public Material touchedMat;

	
	[System.Serializable]
	public class OutlineSprites
	{
		public Sprite oneLine;
		public Sprite twoCorner;
		public Sprite twoSplit;
		public Sprite three;
		public Sprite four;

		public Material mat;
	}
	public OutlineSprites outlineSprites;

	public BeatColor outlineBeatColor;
	

	/// <summary>
	/// Orders GridPoints by world x, ascending, or descending when reverse is set.
	/// </summary>
	private class PositionComparer
	{
		public bool reverse;
		public int Compare( GridPoint x, GridPoint y) 
		{
			if (reverse)
			{
				return y.transform.position.x.CompareTo(x.transform.position.x);
			}
			else
			{
				return x.transform.position.x.CompareTo(y.transform.position.x);
			}
		}
	}
	/// <summary>
	/// Searches the whole scene for GridPoints on every call, so cost grows with scene size.
	/// </summary>
	public List<GridPoint> GetOrderedGridPoints( bool reverse = false)
	{
		PositionComparer comparer = new PositionComparer();
		comparer.reverse = reverse;
		List<GridPoint> gridPoints = new List<GridPoint>( FindObjectsOfType(typeof(GridPoint)) as GridPoint[] );
		gridPoints.Sort( comparer.Compare );
		return gridPoints;
	}
	private class TypeFilter
	{
		public BlockType blockType;
		public bool reverse;
		public bool Matches( GridPoint g )
		{
			return g.type == blockType;
		}
		public int Compare( GridPoint x, GridPoint y) 
		{
			if (reverse)
			{
				return y.transform.position.x.CompareTo(x.transform.position.x);
			}
			else
			{
				return x.transform.position.x.CompareTo(y.transform.position.x);
			}
		}
	}
	/// <summary>
	/// Like the overload above, but keeps only points of the given type before sorting.
	/// </summary>
	public List<GridPoint> GetOrderedGridPoints( BlockType blockType, bool reverse = false)
	{
		TypeFilter filter = new TypeFilter();
		filter.blockType = blockType;
		filter.reverse = reverse;

		List<GridPoint> gridPoints = new List<GridPoint>( FindObjectsOfType(typeof(GridPoint)) as GridPoint[] ).FindAll( filter.Matches );
		gridPoints.Sort(filter.Compare);
		return gridPoints;
	}


	public float bouncerHeight = 2.2f;
	public float trampolineMul = 1.0f;
	public float trampolineMinJumpHeight = 1.0f;
	public float breakSpeed = 2.0f;
	public float headbuttWiggle = 0.1f;
	public float touchWiggle = 0.15f;

	public bool onTouchEnabled = true;
	public bool colorOnTouch = true;


	[System.Serializable]
	public class SquarePrefabs
	{
		public bool colorKill = false;
		public bool colorBreakable = false;
	}
	public SquarePrefabs squarePrefabs = new SquarePrefabs();


	[System.Serializable]
	public class ContactFX
	{

		public ParticleExtras airJump;
		public ParticleExtras bounce;
		public ParticleExtras trampoline;
		public ParticleExtras kill;
		public ParticleExtras gravityFlip;
		public ParticleExtras zipLine;
		public ParticleExtras breakable;
	}
	public ContactFX contactFX;

	[HideInInspector]
	public Vector2 startPos = Vector2.zero;
	[HideInInspector]
	public Vector2 endPos = new Vector2(100000f, 0);

	private bool setSprites = false;

	public bool fallAtScreenEdge = false;
	public bool infectBlocks = false;
	public GridFX gridFX;
	public bool debugLog = false;

	private static LevelGrid _instance = null;
	/// <summary>
	/// In the editor, finds and caches the object on first use. In play mode it only returns what
	/// Awake stored.
	/// </summary>
	public static LevelGrid instance
	{
		get
		{
			if (Application.isEditor)
			{
				if (_instance != null)
				{
					return _instance;
				}
				_instance = FindObjectOfType(typeof(LevelGrid)) as LevelGrid;
				return _instance;
			}
			else
			{
				return _instance;
			}
		}
	}
	
	/// <summary>
	/// Stores the instance first, so the play-mode accessor, which never searches, already returns
	/// this object during initialisation.
	/// </summary>
	void Awake () 
	{
		Debug.Log("LevelGrid.Awake");
		_instance = this;
		OnInit();
	
		SetStartPoint();
	}

	/// <summary>
	/// ExecuteInEditMode makes Start run in the editor too, so effect pre-caching is limited to
	/// play mode.
	/// </summary>
	void Start () 
	{
		if (Application.isPlaying)
		{
			game.particleMgr.CacheFX( contactFX.trampoline, 4);
			game.particleMgr.CacheFX( contactFX.airJump, 4);
			game.particleMgr.CacheFX( contactFX.bounce, 6);
			game.particleMgr.CacheFX( contactFX.kill, 2);
			game.particleMgr.CacheFX( contactFX.gravityFlip, 4);
			game.particleMgr.CacheFX( contactFX.zipLine, 4);
			game.particleMgr.CacheFX( contactFX.breakable, 6);
		}
	}	
	void OnDestroy () 
	{
	}


	/// <summary>
	/// Inclusive-exclusive tile bounds. GetIndex lays squares out column by column: index =
	/// (x-xMin)*(yMax-yMin) + (y-yMin).
	/// </summary>
	public int xMin = -5, xMax = 400;
	public int yMin = -5, yMax = 20;

	int width = 402+3;
	int height = 25;
	
	public float maxUpdateDist = 25f; 

	gridSq[] grid = new gridSq[MAX_GRID_SQUARES];

	/// <summary>
	/// Recomputes width and height from the bounds on each call, so bound changes apply at once.
	/// For example, (0,0) with the default bounds gives 5*25+5=130, and (-6,0) gives x=-1 and
	/// returns -1.
	/// </summary>
	int GetIndex(int x, int y)
	{
		x -= xMin;
		y -= yMin;
		width = (xMax - xMin);
		height = (yMax - yMin);
		if (x < 0 || y < 0 || x >= width || y >= height)
		{
			return -1;
		}
		int ret = x * height + y;
		if (ret >= MAX_GRID_SQUARES)
		{
			return -1;
		}
		return ret;
	}

	/// <summary>
	/// Works in one column: subtracts gridOffset.x and truncates, then scans upward from y=0. It
	/// waits for the first non-empty square and returns the world y of the first empty square above
	/// it. For example, _x=3.7 gives column 3; solid squares at y=0..2 and an empty one at y=3
	/// return GridWorldPos(3,3).y = 2.5. It returns 0 when the column leaves the grid or never gets
	/// a gap.
	/// </summary>
	public float FindFloor(float _x)
	{
		int sx = (int) (_x - gridOffset.x);

		int state = 0;

		for (int y=0;y<height;y++)
		{
			int idx = GetIndex(sx, y);
			if (idx == -1)
			{
				return 0f;
			}
			gridSq sq = grid[idx];

			if (sq.type != BlockType.EMPTY && state == 0)
			{
				state = 1;
			}
			if (sq.type == BlockType.EMPTY && state == 1)
			{
				return GridWorldPos(sx, y).y;
			}
		}
		return 0f;

	}

	/// <summary>
	/// Fills the grid first if it was never set. It then clears every used flag and drops squares
	/// held by non-static GridPoints, such as those added through SetTempGridSq, while static
	/// squares stay.
	/// </summary>
	public override void OnLevelReset()
	{
		SetSpritesIfNeeded();
		for (int i=0;i<grid.Length;i++)
		{
			grid[i].used = false;
			if (grid[i].gp && !grid[i].gp.IsStatic())
			{
				grid[i].type = BlockType.EMPTY;
				grid[i].gp = null;
			}
		}
	}

	public void ResetMovingSquares()
	{
		for (int i=0;i<movingSqs.Length;i++)
		{
			movingSqs[i].OnLevelReset();
		}
	}
	/// <summary>
	/// Special colors cycle in order and wrap: with three entries, calls return indices 0, 1, 2, 0.
	/// Otherwise the result is a random RGB with each channel in 0.25..1, a random touchColors
	/// entry, or black.
	/// </summary>
	public Color GetTouchColor( bool special = false)
	{
		if (special)
		{
			touchSpecialIdx = (touchSpecialIdx + 1)%touchSpecialColors.Length;
			return touchSpecialColors[touchSpecialIdx];
		}
		if (randomColors)
		{
			return new Color(
				Random.Range(0.25f,1f),
				Random.Range(0.25f,1f),
				Random.Range(0.25f,1f)
				);
		}
		if (touchColors != null && touchColors.Length > 0)
		{
			return touchColors[Random.Range(0,touchColors.Length)];
		}
		return Color.black;
	}


	void OnDrawGizmosSelected()
	{
	}

	/// <summary>
	/// Converts integer square coordinates to a world position, e.g. (3,2) becomes (3.5,1.5).
	/// </summary>
	Vector2 GridWorldPos( int x, int y )
	{
		return new Vector2( x + gridOffset.x, y + gridOffset.y);
	}
	/// <summary>
	/// Uses v = sqrt(2|g|h), so the sign of gravity doesn't matter. For example, g=-20 and h=2.2
	/// give sqrt(88), about 9.38.
	/// </summary>
	public float GetSpeedForJumpHeight(float gravity, float jumpHeight)
	{
		return Mathf.Sqrt( 2f * Mathf.Abs(gravity) * jumpHeight);
	}

	/// <summary>
	/// These names let GetGridPoint and SetGridTileSprite find objects by name; FixupNames keeps
	/// them in step with positions.
	/// </summary>
	string GetName( int x, int y)
	{
		return "tile_" + x +"."+y;
	}		

	/// <summary>
	/// In play mode, pushes the outline beat color to shaders every frame, or white when no
	/// BeatColor is set.
	/// </summary>
	void Update () 
	{
		SetSpritesIfNeeded();
		if (Application.isPlaying)
		{
			Shader.SetGlobalColor("_GridColorMul", GetGridBeatColor(outlineBeatColor));
		}
	}

	public Color GetGridBeatColor(int idx)
	{
		if (idx >= 0 && idx < gridBeatArray.Length)
		{
			return GetGridBeatColor(gridBeatArray[idx]);
		}
		return Color.white;
	}

	public Color GetGridBeatColor(BeatColor beatColor)
	{
		if (beatColor != null)
		{
			return beatColor.GetColor();
		}
		return Color.white;
	}

	/// <summary>
	/// One-shot: the first call rebuilds the grid with outlines, and later calls do nothing.
	/// UpdateGrid rebuilds without touching this flag.
	/// </summary>
	public void SetSpritesIfNeeded()
	{
		if (!setSprites)
		{
			setSprites = true;
			SetFromSprites(true);
		}
	}

	[ContextMenu("Update grid from objects")]
	public void UpdateGrid()
	{
		SetFromSprites(false);
		FixupNames();
	}

	/// <summary>
	/// Snaps each GridPoint and renames it. Floor on x and ceil on y undo gridOffset, so a point at
	/// (3.5,1.5) maps to (3,2) and stays at (3.5,1.5).
	/// </summary>
	public void FixupNames()
	{
		GridPoint[] gridPoints = FindObjectsOfType(typeof(GridPoint)) as GridPoint[];
		foreach (GridPoint gp in gridPoints)
		{
			int x, y;
			GetGridXY( gp.transform.position, out x, out y);
			
			gp.transform.position = GridWorldPos(x,y);
			gp.gameObject.name = GetName(x,y);
		}

	}


	/// <summary>
	/// Clears the whole array before refilling it. A later GridPoint on the same square overwrites
	/// an earlier one, and points whose index is -1 are skipped. Outlines are built only after
	/// filling, because CheckSolidSquare reads the grid.
	/// </summary>
	public void SetFromSprites( bool generateOutline)
	{
		int numSquares = (xMax - xMin) * (yMax - yMin);
		if (numSquares > MAX_GRID_SQUARES)
		{
			Debug.LogError("Grid too big. " + numSquares + " > " + MAX_GRID_SQUARES);
		}

		for (int i=0;i<grid.Length;i++)
		{
			grid[i].gp = null;
			grid[i].type = BlockType.EMPTY;
		}

		GridPoint[] gridPoints = FindObjectsOfType(typeof(GridPoint)) as GridPoint[];
		foreach (GridPoint gp in gridPoints)
		{
			int x, y;
			GetGridXY( gp.transform.position, out x, out y);

			gp.transform.position = GridWorldPos(x,y);

			int idx = GetIndex(x,y);
			if (idx >= 0)
			{
				grid[idx].gp = gp;
				grid[idx].type = gp.type;
			}
			if (gp.type == BlockType.ZIP_LINE)
			{
				ZipLine zl = gp.GetComponent<ZipLine>();
				if (zl)
				{
					zl.AlignVisuals();
				}
			}
		}

		if (generateOutline)
		{
			GenerateOutline( gridPoints );
		}
		SetStartPoint();
		movingSqs = FindObjectsOfType(typeof(MovingGridPoint)) as MovingGridPoint[];
		Debug.Log("Set From Sprites " + gridPoints.Length + " of " + numSquares);

	}


	/// <summary>
	/// A valid forceColor wins; otherwise the result is a random tileColors entry, or white when
	/// the array is empty.
	/// </summary>
	Color GetTileColor()
	{
		if (forceColor >= 0 && forceColor < tileColors.Length)
		{
			return tileColors[forceColor];
		}
		if (tileColors.Length == 0)
		{
			return Color.white;
		}
		return tileColors[ Random.Range(0, tileColors.Length)];
	}

	/// <summary>
	/// The rightmost START and the leftmost END win; the sentinels are reset first so that removed
	/// markers don't linger. The y values use ceil, matching GetGridXY.
	/// </summary>
	void SetStartPoint()
	{
		endPos.x = 100000f;
		startPos.x = -10000f;
		GridPoint[] gridPoints = FindObjectsOfType(typeof(GridPoint)) as GridPoint[];
		foreach (GridPoint gp in gridPoints)
		{
			if (gp.type == BlockType.START)
			{
				if ((int)gp.transform.position.x >= startPos.x)
				{
					startPos.x = Mathf.FloorToInt(gp.transform.position.x);
					startPos.y = Mathf.CeilToInt(gp.transform.position.y);
				}
			}
			if (gp.type == BlockType.END)
			{
				if ((int)gp.transform.position.x <= endPos.x)
				{
					endPos.x = Mathf.FloorToInt(gp.transform.position.x);
					endPos.y = Mathf.CeilToInt(gp.transform.position.y);
				}
			}
		}
	}

	/// <summary>
	/// Linear progress clamped to 0..100. For example, start 0, end 200 and x=50 give 25.
	/// </summary>
	public int GetCompletionPercent(float x)
	{
		float pct = 100f * (x - startPos.x)/(endPos.x-startPos.x);
		return Mathf.Clamp( Mathf.RoundToInt(pct),0,100);
	}

	/// <summary>
	/// Returns the grid-space center of the square's GridPoint, or (-1000,-1000) when there is no
	/// index or no object.
	/// </summary>
	public Vector2 GetGridPointPosition(int idx)
	{
		if (idx >= 0)
		{
			GridPoint gp = grid[idx].gp;
			if (gp)
			{
				return gp.GetPos() - gridOffset;
			}
		}		
		return new Vector2(-1000f, -1000f);
	}

	/// <summary>
	/// Treats the player and the square as unit boxes: it reports overlap when the centers are
	/// within 1-fudge on both axes, e.g. |dx|&lt;=0.9 with a fudge of 0.1.
	/// </summary>
	public bool Overlaps(Vector2 pos, int idx, float xfudge, float yfudge)
	{
		if (idx >= 0)
		{
			GridPoint gp = grid[idx].gp;
			if (gp)
			{
				Vector2 center = gp.GetPos() - gridOffset;

				Vector2 dv = pos - center;
				if (Mathf.Abs(dv.x) <= (1 - xfudge) )
				if (Mathf.Abs(dv.y) <= (1 - yfudge) )
				{
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Tests only the world x axis, whatever the gravity direction.
	/// </summary>
	public bool OverlapsHorizontal(Vector2 pos, int idx, float xfudge)
	{
		if (idx >= 0)
		{
			GridPoint gp = grid[idx].gp;
			if (gp)
			{
				Vector2 center = gp.GetPos() - gridOffset;

				Vector2 dv = pos - center;
				if (Mathf.Abs(dv.x) <= (1 - xfudge) )
				{
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Projects the offset onto upVec, so the test follows flipped gravity. The strict less-than
	/// with yFudge 0 is used on oldPos to ask whether the player was already level with the square
	/// on the previous step.
	/// </summary>
	public bool OverlapsVertical(Vector2 pos, Vector2 upVec, int idx, float yFudge)
	{
		if (idx >= 0)
		{
			
			GridPoint gp = grid[idx].gp;
			if (gp)
			{
				Vector2 center = gp.GetPos() - gridOffset;
				
				Vector2 dv = pos - center;
				float dot = Mathf.Abs(Vector2.Dot( dv, upVec));
				if (dot < (1 - yFudge) )
				{
					return true;
				}
			}
		}
		return false;
	}


	/// <summary>
	/// The touch is sent only when the square matches. Some callers use this side effect and ignore
	/// the result.
	/// </summary>
	public bool CheckBlock( int idx, BlockType type, bool sendOnTouch = false, float verticalSpeed = 0f, bool skipUsed = false)
	{
		bool ret = ( idx >= 0 && grid[idx].type == type && (!skipUsed || !grid[idx].used));
		if (ret)
		{
			if (sendOnTouch)
			{
				SendOnTouch( idx, verticalSpeed, false);
			}
		}
		return ret;
	}

	/// <summary>
	/// True when any of the three edges crosses the player's unit box.
	/// </summary>
	public bool TriangleOverlapsPlayer( ref PlayerState p, Vector2 t0, Vector2 t1, Vector2 t2)
	{
		return LineRectangleIntersect(ref p, t0, t1) 
			|| LineRectangleIntersect(ref p, t1, t2) 
			|| LineRectangleIntersect(ref p, t2, t0);
	}
	/// <summary>
	/// Separating-axis test of a segment against the axis-aligned unit box (half-extent 0.5)
	/// centered on the player. Lrl is the segment midpoint relative to the player, Llr its
	/// half-vector and E its extents. For example, a segment from (2,0) to (3,0) relative to the
	/// player has midpoint x 2.5 &gt; 0.5+0.5 and is rejected.
	/// </summary>
	public bool LineRectangleIntersect( ref PlayerState p, Vector2 p0, Vector2 p1)
	{
		Vector2 Ll = p0 - p.pos;
		Vector2 Lr = p1 - p.pos;
		Vector2 Lrl = (Ll + Lr) * 0.5f;
		Vector2 Llr = Ll - Lrl;
		Vector2 E = new Vector2( Mathf.Abs(Llr.x), Mathf.Abs(Llr.y) );
		if (Mathf.Abs( Lrl.x ) > 0.5f + E.x) { return false; }
		if (Mathf.Abs( Lrl.y ) > 0.5f + E.y) { return false; }
		if (Mathf.Abs( Lrl.x * Llr.y - Lrl.y * Llr.x ) > 0.5f * E.y + 0.5f * E.x) { return false; }

		return true;
	}
	/// <summary>
	/// Builds a spike with its base at the bottom and its apex at the top center; flipped negates
	/// the offsets so it points down. For example, center (4,2) gives v0=(3.73,1.66), v1=(4,2.34),
	/// v2=(4.27,1.66).
	/// </summary>
	public bool CheckTriangleKill( ref PlayerState p, int idx, float xFudge, float yFudge)
	{
		if ( idx >= 0 && grid[idx].type == BlockType.KILL)
		{
			GridPoint gp = grid[idx].gp;

			Vector2 center = gp.GetPos() - gridOffset;
			float dx = 0.5f - xFudge;
			float dy = 0.5f - yFudge;

			if (gp.flipped)
			{
				dx = -dx;
				dy = -dy;
			}
			Vector2 v0 = new Vector2( center.x - dx, center.y - dy);
			Vector2 v1 = new Vector2( center.x, center.y + dy);
			Vector2 v2 = new Vector2( center.x + dx, center.y - dy);

			if ( TriangleOverlapsPlayer( ref p,v0,v1,v2))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The || short-circuit stops at the first match, so later squares are not checked. No touch is
	/// sent.
	/// </summary>
	public bool Touching( Vector2 p, 
		int idx1, int idx2, int idx3, int idx4, 
		BlockType type, 
		float xfudge = 0f, float yfudge = 0f,
		bool skipUsed = false)
	{
		bool ret = false;
		ret = ret || ( CheckBlock(idx1, type, false, 0f, skipUsed) && Overlaps( p, idx1, xfudge, yfudge));
		ret = ret || ( CheckBlock(idx2, type, false, 0f, skipUsed) && Overlaps( p, idx2, xfudge, yfudge));
		ret = ret || ( CheckBlock(idx3, type, false, 0f, skipUsed) && Overlaps( p, idx3, xfudge, yfudge));
		ret = ret || ( CheckBlock(idx4, type, false, 0f, skipUsed) && Overlaps( p, idx4, xfudge, yfudge));
		return ret;
	}



	/// <summary>
	/// Only this overload sets onGround, and only when ground is true.
	/// </summary>
	public void ResolveBlock( ref PlayerState p, int idx, Vector2 normal, bool ground, bool setVel  = true)
	{
		if (ground)
		{
			p.onGround = true;
		}
		ResolveBlock( ref p, grid[idx].gp, normal, setVel);
	}
	/// <summary>
	/// Moves the player along the normal by |offset·normal| - playerSize and removes the velocity
	/// along the normal. For example, center (5,0), player (5,0.8) and normal (0,1) give mag=-0.2,
	/// so y becomes 1.0; velocity (3,-4) becomes (3,0).
	/// </summary>
	public void ResolveBlock( ref PlayerState p, GridPoint gp, Vector2 normal, bool setVel = true)
	{
		Vector2 center = gp.GetPos() - gridOffset;
		Vector2 diff = p.pos - center;

		float mag = Mathf.Abs( Vector2.Dot( diff, normal)) - playerSize;
		p.pos -= mag * normal;
		if (setVel)
		{
			p.vel -= Vector2.Dot( normal, p.vel) * normal;
		}
	}


	/// <summary>
	/// With normal gravity, upVec=(0,1), halfUp=(0,0.5) and forward=(0.495,0), flipped to point
	/// along velocity. L and R sample behind and ahead at the feet, M sits below the center, and
	/// the H variants sample at the head.
	/// </summary>
	public bool CheckCollision( ref PlayerState p, Player player, bool isPlayer = true)
	{
		Vector2 upVec = -p.gravityDir;
		Vector2 halfUp = upVec * (playerSize * 0.5f);
		Vector2 forward = new Vector2(halfUp.y, -halfUp.x) * 0.99f;

		if (Vector2.Dot( p.vel, forward) < 0f)
		{
			forward = -forward;
		}

		int idxL = GetGridIndex(p.pos - halfUp - forward);
		int idxR = GetGridIndex(p.pos - halfUp + forward);
		int idxM = GetGridIndex(p.pos - halfUp);

		int idxLH = GetGridIndex(p.pos + halfUp - forward);
		int idxRH = GetGridIndex(p.pos + halfUp + forward);
		int idxMH = GetGridIndex(p.pos + halfUp);

		bool oldOnGround = p.onGround;

		// Velocity projected onto halfUp. This is half the upward speed, and only its sign picks
		// the branches below.
		float yVel = Vector2.Dot( halfUp, p.vel);
		bool goingDown = (yVel < 0f);
		bool goingUp = (yVel > 0f);
		p.onGround = false;

		const float hFudge = 0.1f;
		const float vFudge = 0.3f;

		// Side hit at the leading foot: the player overlaps the square now and was level with it
		// last step. A solid square ahead with no solid square behind ends the step and sets
		// explodeX just left of that square. Otherwise a breakable square there is touched with
		// speed 10.
		if (!goingUp 
		    || !player
		    || OverlapsHorizontal(p.pos, idxR, hFudge))
		if ( OverlapsVertical( p.pos, upVec, idxR, vFudge))
		{
			if (
				OverlapsVertical( p.oldPos, upVec, idxR, 0f)

				)
			{
				if (!CheckBlock( idxL, BlockType.SOLID) && CheckBlock( idxR, BlockType.SOLID))
				{
					if (player)
					{
						player.explodeX = GetGridPointPosition(idxR).x - 1f + 0.15f;
					}
					return true;
				}
				CheckBlock(idxR, BlockType.BREAKABLE, true, 10f, true);
			}
		}
		// Same side-hit test at head height.
		if (!goingDown 
		    || !player
		    || OverlapsHorizontal(p.pos, idxRH, hFudge))
		if (OverlapsVertical( p.pos, upVec, idxRH, vFudge))
		{
			if (
				OverlapsVertical( p.oldPos, upVec, idxRH, 0f)
				)
			{
				if (!CheckBlock( idxLH, BlockType.SOLID) && CheckBlock( idxRH, BlockType.SOLID))
				{
					if (player)
					{
						player.explodeX = GetGridPointPosition(idxRH).x - 1f + 0.15f;
					}
					return true;
				}
				CheckBlock(idxRH, BlockType.BREAKABLE, true, 10f, true);
			}
		}			

		// Landing: resolves both feet against solid and unused breakable squares and sets
		// onGround.
		if (goingDown)
		{
			if (CheckBlock(idxL,BlockType.SOLID, true, yVel))
			{
				ResolveBlock(ref p, idxL, upVec, true);
			}

			if (CheckBlock(idxR,BlockType.SOLID, true, yVel))
			{
				ResolveBlock(ref p, idxR, upVec, true);
			}
			if (CheckBlock(idxL, BlockType.BREAKABLE, true, yVel, true))
			{
				// Re-reads used after the touch was sent, so if handling the touch marked the
				// square used, the player is not stood on it.
				if (!grid[idxL].used)
				{
					ResolveBlock(ref p, idxL, upVec, true);
				}
			}
			if (CheckBlock(idxR,BlockType.BREAKABLE, true, yVel, true))
			{
				if (!grid[idxR].used)
				{
					ResolveBlock(ref p, idxR, upVec, true);
				}
			}
		}

		// Head contact: solid squares need horizontal overlap too. They push the player down along
		// -upVec and remove the upward velocity without setting onGround.
		if (goingUp)
		{
			if (CheckBlock(idxLH, BlockType.SOLID, true, yVel) && OverlapsHorizontal(p.pos, idxLH, hFudge))
			{
				ResolveBlock(ref p, idxLH, -upVec, false);
			}

			if (CheckBlock(idxRH,BlockType.SOLID, true, yVel) && OverlapsHorizontal(p.pos, idxRH, hFudge))
			{
				ResolveBlock(ref p, idxRH, -upVec, false);
			}
			
			if (CheckBlock(idxLH,BlockType.BREAKABLE, true, yVel, true))
			{
				if (!grid[idxLH].used)
				{
					ResolveBlock(ref p, idxLH, -upVec, true);
				}
			}
			if (CheckBlock(idxRH,BlockType.BREAKABLE, true, yVel, true))
			{
				if (!grid[idxRH].used)
				{
					ResolveBlock(ref p, idxRH, -upVec, true);
				}
			}


		}


		// Trampolines keep velocity (setVel false) so it can be reflected below. The middle sample
		// counts only when airborne last step; the feet count only if no solid landing happened
		// this step. Moving trampolines need a real player.
		bool tramp = false;
		if (!oldOnGround && goingDown)
		if (CheckBlock(idxM, BlockType.TRAMPOLINE, true))
		{
			ResolveBlock(ref p, idxM, upVec, false, false);
			tramp = true;
		}

		if (!p.onGround && goingDown)
		{
			if (CheckBlock(idxL, BlockType.TRAMPOLINE, true))
			{
				ResolveBlock(ref p, idxL, upVec, false, false);
				tramp = true;
			}
			if (CheckBlock(idxR, BlockType.TRAMPOLINE, true))
			{
				ResolveBlock(ref p, idxR, upVec, false, false);
				tramp = true;
			}


			if (player != null)
			{
				for (int m=0;m<movingSqs.Length;m++)
				{
					if (movingSqs[m].type == BlockType.TRAMPOLINE && movingSqs[m].Overlaps(p) )
					{
						ResolveBlock(ref p, movingSqs[m], upVec, false);
						tramp = true;
						movingSqs[m].OnTouch(p.vel.y);
					}
				}
			}
		}

		// For example, g=-20 and trampolineMinJumpHeight 1 give a minimum of sqrt(40), about 6.32;
		// vy=-4 with mul 1 becomes +6.32. The sign is reversed on world y.
		if (tramp)
		{
			if (debugLog)
			{
				Debug.Log("Trampoline " + p.pos + " vel " + p.vel);
			}
			float minSpeed = GetSpeedForJumpHeight( p.gravity, trampolineMinJumpHeight);
			float speed = Mathf.Max(minSpeed, Mathf.Abs( p.vel.y * trampolineMul));
			p.vel.y = -Mathf.Sign(p.vel.y) * speed;
			
			p.onGround = false;
		}

		// The touch is sent even when player is null; the gravity flip happens only for a real
		// player.
		if (CheckBlock(idxM, BlockType.GRAVITY_FLIP, true))
		{
			if (player)
			{
				player.FlipGravity();
			}
		}

		// The middle sample always bounces; the feet count only while falling and airborne.
		// Velocity is set along upVec.y, e.g. about 9.38 for bouncerHeight 2.2 and g=-20.
		if (CheckBlock(idxM, BlockType.BOUNCE, true))
		{
			p.vel.y = GetSpeedForJumpHeight(p.gravity, bouncerHeight) * upVec.y;
		}
		else
		{
			if (!p.onGround && goingDown)
			{

				if (CheckBlock(idxR, BlockType.BOUNCE, true) || CheckBlock(idxL, BlockType.BOUNCE, true))
				{
					p.vel.y = GetSpeedForJumpHeight(p.gravity, bouncerHeight) * upVec.y;
				}
			}

		}


		// A bounce square at the head pushes the velocity away from it, against upVec.
		if (CheckBlock(idxMH, BlockType.BOUNCE, true))
		{
			p.vel.y = GetSpeedForJumpHeight(p.gravity, bouncerHeight) * -upVec.y;
		}
		
		//KILL ////////////////////////////////////////////

		if (CheckTriangleKill(ref p, idxL, killFudgeX, killFudgeY) 
		|| CheckTriangleKill(ref p, idxR, killFudgeX, killFudgeY))
		{
			// Foot spikes spawn kill FX at direction 0 and head spikes at 180, both converted back
			// to world space with gridOffset.
			game.particleMgr.SpawnFX( contactFX.kill, p.pos + gridOffset, ref lastFXTime, 1f, 0f);
			return true;
		}

		if (CheckTriangleKill(ref p, idxLH, killFudgeX, killFudgeY) 
		     || CheckTriangleKill(ref p, idxRH, killFudgeX, killFudgeY))
		{
			game.particleMgr.SpawnFX( contactFX.kill, p.pos + gridOffset, ref lastFXTime, 0f, 180f);
			return true;
		}

		//SPECIAL JUMP ////////////////////////////////////////////

		p.onAirJump = false;
		// Recomputed every step; skipUsed ignores air-jump squares already spent this run.
		if (Touching(p.pos, idxL, idxR, idxLH, idxRH, BlockType.AIR_JUMP, 0.1f, 0.1f, true))
		{
			p.onAirJump = true;
		}
		
		
		p.onZipline = false;
		if (Touching(p.pos, idxL, idxR, idxLH, idxRH, BlockType.ZIP_LINE, 0.1f, 0.1f))
		{
			p.onZipline = true;
		}

		return false;
	}

	/// <summary>
	/// Marks a square used and plays its FX at the square's world position; out-of-range
	/// coordinates do nothing.
	/// </summary>
	public void SetGridUsed(int x, int y)
	{
		int idx = GetIndex(x,y);
		if (idx >= 0)
		{
			grid[idx].used = true;
			PlayFX(GridWorldPos( x,y), grid[idx].type);
		}
	}

	public void PlayFX( Vector2 pos, BlockType type, bool flipped = false)
	{
		// The FX sits half a square above the square, or below with rotation 180 when flipped;
		// types without an entry here spawn nothing.
		float dir = flipped ? 180f : 0f;
		pos.y += flipped ? -0.5f : 0.5f;
		
		if (type == BlockType.BOUNCE)
		{
			game.particleMgr.SpawnFX( contactFX.bounce, pos, ref lastFXTime, 1f, dir);
		}
		if (type == BlockType.AIR_JUMP)
		{
			game.particleMgr.SpawnFX( contactFX.airJump, pos, ref lastFXTime, 1f, 0f);
		}
		if (type == BlockType.BREAKABLE)
		{
			game.particleMgr.SpawnFX( contactFX.breakable, pos, ref lastFXTime, 1f, 0f);
		}
		if (type == BlockType.GRAVITY_FLIP)
		{
			game.particleMgr.SpawnFX( contactFX.gravityFlip, pos, ref lastFXTime, 1f, dir);
		}
		if (type == BlockType.TRAMPOLINE)
		{
			game.particleMgr.SpawnFX( contactFX.trampoline, pos, ref lastFXTime, 1f, 0f);
		}
	}

	public void SendOnTouch( int idx, float verticalSpeed, bool infectOnly = false)
	{
		if (onTouchEnabled)
		if (idx >= 0)
		{
			GridPoint gp = grid[idx].gp;
			if (gp)
			{
				if (infectOnly)
				{
					gp.OnInfected();
				}
				else
				{
					gp.OnTouch( verticalSpeed );
				}
			}
		}
	}
	public void SendOnTouch(int x, int y, float verticalSpeed, bool infectOnly = false)
	{
		SendOnTouch( GetIndex(x,y), verticalSpeed, infectOnly);
	}

	/// <summary>
	/// Takes a grid-space position and marks the squares at its floor/ceil corners. For example,
	/// (3.4,2.0) gives y0=y1=2, so (3,2) and (4,2) are each marked twice.
	/// </summary>
	public void OnAirJumpUsed( Vector2 pos)
	{
		int x0 = Mathf.FloorToInt(pos.x);
		int y0 = Mathf.FloorToInt(pos.y);
		
		int x1 = Mathf.CeilToInt(pos.x);
		int y1 = Mathf.CeilToInt(pos.y);

		SetGridUsed( x0, y0);
		SetGridUsed( x1, y0);
		SetGridUsed( x0, y1);
		SetGridUsed( x1, y1);
	}

	/// <summary>
	/// Touches every zip-line square among the four corners; the last match in check order supplies
	/// the returned ZipLine.
	/// </summary>
	public ZipLine OnZipLineUsed( Vector2 pos)
	{
		int x0 = Mathf.FloorToInt(pos.x);
		int y0 = Mathf.FloorToInt(pos.y);
		
		int x1 = Mathf.CeilToInt(pos.x);
		int y1 = Mathf.CeilToInt(pos.y);

		GridPoint gp = null;

		int idx = GetIndex(x0,y0);
		if (CheckBlock( idx, BlockType.ZIP_LINE, true))
		{
			gp = grid[idx].gp;
		}
		idx = GetIndex(x0,y1);
		if (CheckBlock( idx, BlockType.ZIP_LINE, true))
		{
			gp = grid[idx].gp;
		}
		idx = GetIndex(x1,y0);
		if (CheckBlock( idx, BlockType.ZIP_LINE, true))
		{
			gp = grid[idx].gp;
		}
		idx = GetIndex(x1,y1);
		if (CheckBlock( idx, BlockType.ZIP_LINE, true))
		{
			gp = grid[idx].gp;
		}
		if (gp)
		{
			game.particleMgr.SpawnFX( contactFX.zipLine, gp.GetPos(), ref lastFXTime, 1f, 0f);
			return gp.GetZipLine();
		}
		return null;
	}


	/// <summary>
	/// Fills only empty squares and never overwrites. OnLevelReset removes these again when their
	/// GridPoint is not static.
	/// </summary>
	public void SetTempGridSq( int x, int y, BlockType type, GridPoint gp)
	{
		int idx = GetIndex(x,y);
		if (idx >= 0 && grid[idx].type == BlockType.EMPTY)
		{
			grid[idx].type = type;
			grid[idx].gp = gp;
		}
	}
	/// <summary>
	/// Each solid point is processed twice, once as static and once as dynamic; CheckSolidSquare
	/// decides which pass actually retiles it.
	/// </summary>
	public void UpdateTileset(TileSet ts)
	{
		UpdateGrid();
		GridPoint[] gridPoints = FindObjectsOfType(typeof(GridPoint)) as GridPoint[];
		int x,y;
		foreach (GridPoint gp in gridPoints)
		{
			if (gp.type == BlockType.SOLID)
			{
				GetGridXY(gp.transform.position, out x, out y);
				SetGridTileSprite( x,y, gp, true, ts, true);
				SetGridTileSprite( x,y, gp, true, ts, false);
			}
		}
	}
	
	void OnSelectionChanged()
	{
	}
	GameObject CreateGridSprite( int x, int y, GridPoint fromPrefab, TileSet fromTileset)
	{
		return null;
	}
	
	public void SelectGridPoint(int x, int y)
	{
	}


	public void PaintGridPoint(int x, int y)
	{
	}

	public void SetGridPoint(int x, int y, GridPoint prefab, TileSet tileset, bool fromClick)
	{
		// The lastPaintIdx check stops a held drag from repainting the same square each frame,
		// while a click always paints.
		int idx = GetIndex(x,y);
		if (idx >= 0)
		{
			if (prefab != null || tileset != null)
			{
				if (fromClick || idx != lastPaintIdx)
				{
					lastPaintIdx = idx;
					CreateGridSprite( x,y, prefab, tileset);
				}
			}
		}

	}


	/// <summary>
	/// Destroys the object at once. Erasing a START or END square recomputes the start and end
	/// points.
	/// </summary>
	public void EraseGridPoint(int x, int y)
	{
		BlockType bt = BlockType.EMPTY;
		int idx = GetIndex(x,y);
		if (idx >= 0)
		{
			bt = grid[idx].type;
			if (bt != BlockType.EMPTY)
			{
				grid[idx].type = BlockType.EMPTY;
				if (grid[idx].gp != null)
				{
					DestroyImmediate(grid[idx].gp.gameObject);
				}
				grid[idx].gp = null;
			}
		}
		if (bt == BlockType.START || bt == BlockType.END)
		{
			SetStartPoint();
		}
	}

	/// <summary>
	/// A scene-wide lookup by name, so it depends on FixupNames having named the object.
	/// </summary>
	public GridPoint GetGridPoint(int x, int y)
	{
		string gridName = GetName(x,y);
		GameObject go = GameObject.Find(gridName);
		if (go != null)
		{
			return go.GetComponent<GridPoint>();
		}
		return null;
	}


	/// <summary>
	/// Inclusive rectangle in tile coordinates, shifted to array space and clipped to the grid,
	/// using the same column-major index as GetIndex.
	/// </summary>
	public void GetGridRect( int rectMinX, int rectMinY, int rectMaxX, int rectMaxY, List<Transform> result)
	{
		int gridSizeX = xMax - xMin;
		int gridSizeY = yMax - yMin;

		rectMinX -= xMin;
		rectMinY -= yMin;
		rectMaxX -= xMin;
		rectMaxY -= yMin;

		if (rectMaxX < 0 || rectMaxY < 0
		    || (rectMinX >= gridSizeX && rectMinY >= gridSizeY))
		{
			return;
		}
		rectMinX = Mathf.Max(rectMinX, 0);
		rectMinY = Mathf.Max(rectMinY, 0);
		rectMaxX = Mathf.Min(rectMaxX, gridSizeX-1);
		rectMaxY = Mathf.Min(rectMaxY, gridSizeY-1);

		int idx;

		for (int x=rectMinX;x<=rectMaxX; x++)
		{
			for (int y=rectMinY;y<=rectMaxY; y++)
			{
				idx = x * gridSizeY + y;
				if (grid[idx].type != BlockType.EMPTY)
				{
					result.Add( grid[idx].gp.transform );
				}
			}
		}


	}


	/// <summary>
	/// Prefers the GridPoint's own type over the stored one.
	/// </summary>
	public BlockType GetBlockType(int x, int y)
	{
		int idx = GetIndex(x,y);
		if (idx >= 0)
		{
			if (grid[idx].gp != null)
			{
				return grid[idx].gp.type;
			}
			else
			{
				return grid[idx].type;
			}
		}
		return BlockType.EMPTY;
	}

	/// <summary>
	/// Solid, bounce and gravity-flip squares all count as solid for tiling and outlines. A square
	/// with no object passes the static test.
	/// </summary>
	bool CheckSolidSquare(int x, int y, bool isStatic = true)
	{
		int idx = GetIndex(x,y);
		if (idx < 0)
		{
			return false;
		}
		GridPoint gp = grid[idx].gp;
		BlockType bt = grid[idx].type;
		return ((bt == BlockType.SOLID || bt == BlockType.BOUNCE || bt == BlockType.GRAVITY_FLIP) 
		        && (!dynamicSeparate || (!gp || gp.IsStatic() == isStatic)));
	}

	private void SetGridTileSprite(int x, int y, GridPoint gp, bool setColor, TileSet tileset, bool isStatic )
	{
		string gridName = GetName(x,y);

		GameObject go;

		if (gp)
		{
			go = gp.gameObject;
		}
		else
		{
			go = GameObject.Find(gridName);
		}

		if (go != null)
		{
			if (CheckSolidSquare(x,y, isStatic))
			{
				go.transform.localScale = Vector3.one;

				// Saves each child's world position and rotation, because resetting the parent's
				// scale and rotation would move the children; they are restored below.
				List<SavedChildTransform> saveTransforms = new List<SavedChildTransform>();
				
				foreach (Transform tr in go.transform)
				{
					SavedChildTransform sctr;
					sctr.pos = tr.position;
					sctr.rot = tr.eulerAngles;
					sctr.transform = tr;
					saveTransforms.Add(sctr);
				}

				SpriteRenderer sp = go.GetComponent<SpriteRenderer>();
				if (setColor)
				{
					sp.color = GetTileColor();
				}
				if (tileset)
				{
					if (tileset.overrideMat)
					{
						sp.sharedMaterial = tileset.overrideMat;
					}
					bool above = CheckSolidSquare(x, y + 1, isStatic);
					bool left = CheckSolidSquare(x - 1, y, isStatic);
					bool right = CheckSolidSquare(x + 1, y, isStatic);
					bool below = CheckSolidSquare(x, y - 1, isStatic);

					float rot = 0f;
					// The tileset picks a sprite from the four neighbour flags and returns the
					// rotation to apply through rot.
					sp.sprite = tileset.GetSprite(above, left, right, below, ref rot);
					go.transform.eulerAngles = new Vector3(0,0,rot);
				}			

				foreach (SavedChildTransform scr in saveTransforms)
				{
					scr.transform.eulerAngles = scr.rot;
					scr.transform.position = scr.pos;
				}
			}

			BlockType bt = GetBlockType(x,y);
			// && binds tighter than ||, so each type pairs with its own flag.
			if (bt == BlockType.BREAKABLE && squarePrefabs.colorBreakable
			    || bt == BlockType.KILL && squarePrefabs.colorKill)
			{
				SpriteRenderer sp = go.GetComponent<SpriteRenderer>();
				if (sp!=null)
				{
					if (setColor)
					{
						sp.color = GetTileColor();
					}
				}
			}
		}
	}

	public struct SavedChildTransform
	{
		public Vector3 pos;
		public Vector3 rot;
		public Transform transform;
	};


	#region convenience
	/// <summary>
	/// Walks backwards because destroying a child shifts the indices of those after it.
	/// </summary>
	public void DestroyChildren (Transform root, string checkString)
	{
		for (int i=root.childCount-1;i>=0;i--)
		{
			Transform tr = root.GetChild(i);
			if (tr.gameObject.name.Contains( checkString))
			{
				DestroyImmediate(tr.gameObject);
			}
		}
	}

	/// <summary>
	/// Floor on x and ceil on y undo gridOffset (0.5,-0.5): world (3.5,1.5) maps to (3,2).
	/// </summary>
	public void GetGridXY(Vector2 pos, out int x, out int y)
	{
		x = Mathf.FloorToInt(pos.x);
		y = Mathf.CeilToInt(pos.y);
	}
	/// <summary>
	/// Rounds grid-space positions, where square centers are integers, to the nearest square.
	/// </summary>
	public int GetGridIndex(Vector2 pos)
	{
		int x =  Mathf.RoundToInt(pos.x);
		int y =  Mathf.RoundToInt(pos.y);
		return GetIndex(x,y);
	}
	#endregion


	#region outline

	[ContextMenu("Generate Outline Sprites")]
	public void GenerateOutlineSprites()
	{

	}

	/// <summary>
	/// An edge flag is true where the neighbour is not solid in the same static class. Interior
	/// squares lose their Outline children. GridPointForceOutline makes a point processed even when
	/// its own square isn't solid.
	/// </summary>
	public void GenerateOutline( GridPoint[] gps)
	{
		foreach (GridPoint gp in gps)
		{
			int x, y;
			GetGridXY( gp.transform.position, out x, out y);
			GridPointForceOutline forceOL = gp.GetComponent<GridPointForceOutline>();
			if (!forceOL && !CheckSolidSquare(x,y, gp.IsStatic()) ) continue; 
				
			bool left = !CheckSolidSquare(x-1,y, gp.IsStatic());
			bool up = !CheckSolidSquare(x,y+1, gp.IsStatic());
			bool right = !CheckSolidSquare(x+1,y, gp.IsStatic());
			bool down = !CheckSolidSquare(x,y-1, gp.IsStatic());
			if (left|| up || right || down)
			{
				gp.CreateOutlineSprite(left,up,right,down, outlineColor, outlineSprites, forceOL);
			}
			else
			{
				DestroyChildren(gp.transform, "Outline");
			}
		}
	}

	[ContextMenu("Delete outline sprites")]
	public void DeleteOutline()
	{


	}


	public void EditorGotoStartPoint(int index)
	{

		
	}

	public void EditorFindBlock(BlockType blockType, bool reverse)
	{

	}



	#endregion
}
