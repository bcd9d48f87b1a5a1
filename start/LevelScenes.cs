// Host program: the two level scenes, built from maps (one character a block) plus their level components.
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

static partial class Host
{
	// Jump controls: start, stars, spike, checkpoint, bounce (with its spring), trampoline, air jump, breakable wall,
	// gravity flips with a ceiling run, a block moving into a floor gap, zip line, timed block, end.
	static void Level1()
	{
		// Kill top y is 30 and the end target sits at (64.5, 1.5); in this five-row map the S row
		// is y = 1, so S at column 2 becomes a block centred at (2.5, 0.5).
		Level("Level1", Player.ControlType.TAP_JUMP, 30, new Vector2(64.5f, 1.5f),
			"                      *          #####G",
			"                     o             *       m   z",
			"                                                  *",
			"  S  *   ^  c               x                      ^    * E",
			"#f#############b###tt###########g      #### ##########T############");
		Add<CameraSettings>(Go("CameraSettings"));
	}

	// Hover controls: a spike, a gap to fly over (falling out of the level), a hanging spike; and the visuals.
	static void Level2()
	{
		// The two empty strings add no blocks but still count toward map.Length, which keeps the S
		// row at y = 1 and the floor at y = 0.
		LevelGrid grid = Level("Level2", Player.ControlType.TAP_HOVER, 9, new Vector2(46.5f, 2.5f),
			"                          v",
			"                              *",
			"",
			"",
			"  S  *    ^          c            *     E",
			"##############      #############################");
		grid.gridFX = Add<GridFX>(grid);
		Add<TimeOfDay>(Go("TimeOfDay"), t => t.settings.percent = 0.25f);
		Add<TOD_Zone>(Go("Dusk", null, 30, 3), z => { z.colorSettings.percent = 0.6f; z.extents = new Vector2(6, 10); z.blendExtents = new Vector2(4, 4); });
		GameObject sun = Go("Sun", null, 20, 6);
		Add<TOD_Rotater>(sun, r => r.sunSprite = Sr(Go("SunSprite", sun, 0, 3), "sun"));
		Add<ParallaxLayer>(Sr(Go("Hills", Go("Zone").AddComponent<LevelZone>()), "hills"), p => p.scrollScale = new Vector3(0.5f, 0.8f, 1));
		GameObject plants = Go("Plants", null, 8, 0);
		Add<FoliageBounds>(plants, f => f.extents = new Vector2(3, 3));
		Add<Foliage>(Sr(Go("Fern", plants, -1, 0), "fern"), f => { f.rotateDegs = 10; f.scale = new Vector2(0.1f, 0.1f); f.beatLine = 0; });
		GameObject bloom = Go("Bloom", plants, 1, 0);
		Add<Foliage>(Sr(bloom, "bloom"), f => { f.isActive = false; f.activateMotion.active = true; f.activateMotion.endScale = 1; f.colorPulse = true; f.colors = new[] { Color.yellow, Color.red }; });
		// The bloom is at world x 9 (Plants at 8 plus its local 1), so distance 4 fires once the
		// runner's centre x reaches 5; the trigger sits on the bloom so its message reaches the
		// bloom's own components.
		Trigger(bloom, 4);
		Add<BeatMover>(Sr(Go("Beacon", null, 24, 4), "beacon"), m => { m.beatLine = 0; m.moveVec = new Vector2(0, 0.5f); m.rotateDegs = 45; });
		GameObject lights = Go("Lights", null, 36, 3);
		lights.tag = "BeatLight";
		Sr(lights, "lights");
		Add<BeatColor>(lights, b => { b.change = BeatColor.ChangeTime.WITH_POINT_COUNT; b.colors = new[] { Color.blue, Color.green }; b.pulse.enabled = true; b.pulse.beatLine = 0; });
		Mesh(Go("Crystal", lights), "Gem", Mat("crystal")).gameObject.tag = "BeatLight";
		GameObject water = Go("Water", null, 14, -1);
		Add<LevelCurve>(water, c => { c.minPos = new Vector2(0, -2); c.maxPos = new Vector2(5, 1); c.curveMesh.showMesh = true; c.curveMesh.material = Mat("water"); });
		for (int i = 0; i < 3; i++)
		{
			Add<SplinePoint>(Go("Point", water, i * 2.5f, i == 1 ? 0.3f : 0));
		}
		Add<WaterCurve>(water, w => { w.texScroll = new Vector2(0.1f, 0); w.waves = new[] { new WaveProps { height = 0.2f } }; });
		Add<SplashCurve>(water, s => s.splashParticles = Fx("SplashFX"));
		GameObject comet = Go("Comet", null, 36, 6);
		Add<SimpleMove>(Sr(comet, "comet"), m => { m.vel = new Vector3(-2, -1); m.startActive = false; });
		// At x 36 with distance 8, the comet's trigger fires from runner x 28; its SimpleMove
		// starts inactive.
		Trigger(comet, 8);
	}

	// The game with its music, timing and screen effects, the camera, the grid (map rows from the top; the last is
	// y = 0) and the end target.
	static LevelGrid Level(string name, Player.ControlType controls, float killTopY, Vector2 end, params string[] map)
	{
		GameObject game = Go("Game");
		Add<bcGame>(game, g =>
		{
			// The lambda captures controls, so the character prefab is built with this level's
			// control type.
			g.defaultCharPrefab = EngineHost.Prefab(() => Runner(null, controls).gameObject);
			g.menuPrefab = GameMenus();
			g.sounds.clickUISnd = Clip("click");
			g.sounds.checkpointSpawnSnd = Clip("checkpoint");
		});
		Add<LevelProperties>(game, l => { l.music = Clip(name + "Music", 60); l.KillTopY = killTopY; });
		Add<TimingHelper>(game, t => { t.beatLines = Beats(); t.points = new[] { 2f, 4f, 6f }; });
		Add<ScreenShader>(game);
		GameObject cam = Go("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 2, -10);
		cam.AddComponent<Camera>().orthographic = true;
		Add<CameraFollow>(cam, f => f.cameraOffset = new Vector2(3, 1));
		Go("EventSystem").AddComponent<EventSystem>();
		// One BeatColor serves as the whole grid beat array and as the outline colour.
		BeatColor beat = Add<BeatColor>(Go("GridColors"), b => { b.beatLine = 0; b.colors = new[] { Color.white, new Color(0.8f, 0.9f, 1) }; });
		LevelGrid grid = Add<LevelGrid>(Go("LevelGrid"), l =>
		{
			l.gridBeatArray = new[] { beat };
			l.outlineBeatColor = beat;
			l.contactFX = new LevelGrid.ContactFX { airJump = Fx("AirJumpFX"), bounce = Fx("BounceFX"), trampoline = Fx("TrampolineFX"), kill = Fx("KillFX"), gravityFlip = Fx("FlipFX"), zipLine = Fx("ZipFX"), breakable = Fx("BreakFX") };
		});
		for (int r = 0; r < map.Length; r++)
		{
			for (int x = 0; x < map[r].Length; x++)
			{
				if (map[r][x] != ' ')
				{
					Block(grid, map[r][x], x, map.Length - 1 - r);
				}
			}
		}
		// Unlike the pooled Fx assets, the boost effect is built as a live child of the end
		// target.
		Add<EndTarget>(Go("EndTarget", null, end.x, end.y), e => e.boostFX = FxObj("Boost", e));
		return grid;
	}

	/// <summary>
	/// Blocks and BlockTypes are parallel, 17 entries each: a character's index in Blocks picks its
	/// type, so several characters share SOLID, KILL or GRAVITY_FLIP and differ only by what Block
	/// adds; a character missing from Blocks gives index -1 and throws.
	/// </summary>
	const string Blocks = "#^vbtogGzxmTSE*cf";

	static readonly BlockType[] BlockTypes =
	{
		BlockType.SOLID, BlockType.KILL, BlockType.KILL, BlockType.BOUNCE, BlockType.TRAMPOLINE, BlockType.AIR_JUMP, BlockType.GRAVITY_FLIP,
		BlockType.GRAVITY_FLIP, BlockType.ZIP_LINE, BlockType.BREAKABLE, BlockType.SOLID, BlockType.SOLID, BlockType.START, BlockType.END,
		BlockType.STAR, BlockType.CHECKPOINT, BlockType.SOLID,
	};

	// v and G are flipped (on the ceiling); m moves down into place when reached; T flies into place; f forces its outline.
	static void Block(LevelGrid grid, char c, int x, int y)
	{
		// A block at map cell (x, y) is centred at (x + 0.5, y - 0.5).
		GameObject b = Go("tile_" + x + "." + y, grid, x + 0.5f, y - 0.5f);
		Sr(b, "tile");
		// The offset (0, -3) is the drop in Level1 from the m cell (43.5, 2.5) to the empty floor
		// cell at column 43, (43.5, -0.5).
		GridPoint p = c == 'm' ? Add<MovingGridPoint>(b, m => { m.moveOffset = new Vector2(0, -3); m.moveTime = 0.4f; m.waitForTrigger = true; }) : Add<GridPoint>(b);
		p.type = BlockTypes[Blocks.IndexOf(c)];
		p.flipped = c == 'v' || c == 'G';
		switch (c)
		{
			case 'b':
				Add<bcContactAction>(Sr(Go("Spring", b), "spring"), a => a.contactSnd = Clip("spring"));
				break;
			case 'z':
				// In Level1 the line runs from (47.5, 2.5) to (52.5, 1.5); GetPosY at x 50 gives t
				// = 0.5 and y = 2.0.
				Add<ZipLine>(b, z => { z.endOffset = new Vector2(5, -1); z.line = Sr(Go("Line", b), "line").transform; z.zipSnd = Clip("zip"); });
				break;
			case 'T':
				Add<TimedBlock>(b, t => t.accel = new Vector2(0, 4));
				break;
			case '*':
				Add<Pickup>(b);
				// With reachDistance 1 the star fires only when the runner's centre is within 1 of
				// the block centre in both x and y; triggerDistance is then unused.
				Trigger(b, 0).reachDistance = 1;
				break;
			case 'c':
				Add<CheckPoint>(b, k => k.showSprite = Sr(Go("Flag", b), "flag"));
				// Distance 0: the checkpoint fires once the runner's centre x reaches the block's
				// x.
				Trigger(b, 0);
				break;
			case 'm':
				// For the Level1 block at x 43.5 this fires once the runner's x reaches 37.5.
				Trigger(b, 6);
				break;
			case 'f':
				Add<GridPointForceOutline>(b, f => f.outlineSprite = Spr("outline"));
				break;
		}
	}

	static TimeTrigger Trigger(Object o, float distance) { return Add<TimeTrigger>(o, t => t.triggerDistance = distance); }
}
