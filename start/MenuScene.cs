// Host program: the MainMenu scene (menu background game, title, track select, options, stats and character menus).
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

static partial class Host
{
	static void MainMenu()
	{
		GameObject game = Go("Game");
		// Only isMenuGame and the click sound are set; unlike the level games there is no
		// character prefab, menu prefab, checkpoint sound or song points.
		Add<bcGame>(game, g => { g.isMenuGame = true; g.sounds.clickUISnd = Clip("click"); });
		Add<LevelProperties>(game, l => l.music = Clip("MenuMusic", 64));
		Add<TimingHelper>(game, t => t.beatLines = Beats());
		Add<BeatColor>(Sr(Go("Backdrop"), "backdrop"), b => { b.beatLine = 0; b.colors = new[] { Color.cyan, Color.magenta }; });
		Go("EventSystem").AddComponent<EventSystem>();
		Add<EtcUtils>(Go("EtcUtils"));
		MenuMgr mgr = Add<MenuMgr>(Go("MenuMgr"), x => { x.clickSnd = Clip("click"); x.lockedClickSnd = Clip("locked"); });
		GameObject canvas = CanvasObj("Canvas");

		TitleMenu title = Menu<TitleMenu>(canvas, "Title");
		mgr.titleMenu = title;
		Tmp(title, "Logo", "RHYTHM RUNNER");
		TrackSelectMenu tracks = mgr.trackSelectMenu = Menu<TrackSelectMenu>(canvas, "TrackSelect");
		// Continue leads from the title to track select with the animated transition.
		title.continueButton = Nav(title, "Continue", tracks, "CONTINUE");
		mgr.optionsMenu = Options(canvas);
		// Stats and Character are built inactive, while Title and TrackSelect keep Menu's default
		// and start active.
		StatsMenu stats = Menu<StatsMenu>(canvas, "Stats", false);
		CharacterMenu skins = Menu<CharacterMenu>(canvas, "Character", false);

		// The scroller's Next and Prev buttons go on the track select menu itself, outside the
		// scroll view, and are reused in refs below.
		SelectionScroller scroller = Scroller(tracks, "Tracks");
		tracks.trackBtnPrefab = EngineHost.Prefab(() => TrackButton(false));
		// Two prefabs: the full track button and the label-only Soon entry shown past the last
		// track.
		tracks.soonBtnPrefab = EngineHost.Prefab(() => TrackButton(true));
		// The same badge object is both newSkinObj and the host of the BounceNotifier.
		GameObject badge = Tmp(tracks, "NewSkin", "NEW SKIN!").gameObject;
		MenuHintPopup hint = Add<MenuHintPopup>(Ui("PracticeHint", tracks), h => { h.trackSelectMenu = tracks; h.visuals = Tmp(h, "Bubble", "TRY PRACTICE MODE!").transform; });
		tracks.refs = new TrackSelectMenu.TrackSelectBtns
		{
			trackScroller = scroller,
			nextBtn = scroller.nextBtn,
			prevBtn = scroller.prevBtn,
			trackPercent = Tmp(tracks, "Percent"),
			trackStats = Tmp(tracks, "Plays"),
			trackPercentSlider = Ui("PercentBar", tracks).AddComponent<Slider>(),
			practiceTrackPercentSlider = Ui("PracticeBar", tracks).AddComponent<Slider>(),
			practicePlanet = Img(tracks, "Planet"),
			starAmount = Tmp(tracks, "TotalStars"),
			newSkinObj = badge,
			newSkinBounce = Add<BounceNotifier>(badge),
			practiceModeHint = hint,
		};
		// Call looks up OnClickPracticeLevel by name in Awake; a method with no parameters is
		// invoked with none.
		Btn(tracks, "Practice", tracks, "OnClickPracticeLevel", "PRACTICE");
		Nav(tracks, "Options", mgr.optionsMenu, "OPTIONS");
		Nav(tracks, "Stats", stats, "STATS");
		Nav(tracks, "Character", skins, "CHARACTER");
		Add<PlatformSpecificBtn>(Btn(tracks, "FullVersion", mgr, "ShowUpsell", "FULL VERSION"), p => p.freeOnly = true);
		Add<PlatformSpecificBtn>(Btn(tracks, "Leaderboards", tracks, "OnGameCenterClick", "LEADERBOARDS"), p => p.platform = PlatformSpecificBtn.Platforms.IOS_GameCenter);
		Image card = Img(tracks, "Postcard");
		Add<PostcardRoll>(card, p => { p.image = card; p.sprites = new[] { Spr("postcard1"), Spr("postcard2"), Spr("postcard3") }; });

		Tmp(stats, "Labels", "Stars\nLevels complete\nSkins\nPlays\nTime\nDeaths\nJumps\nBlocks changed");
		stats.statsText = Tmp(stats, "Totals");
		// A null target makes Nav a back button going to the previous menu.
		Nav(stats, "Back", null, "BACK");

		skins.skinBtnPrefab = EngineHost.Prefab(() => Item<SkinBtn>("SkinBtn", "", b => { b.newNotification = Tmp(b, "New", "NEW").gameObject; b.grayScaleMat = Mat("grayscale"); }));
		skins.skinScroller = Scroller(skins, "Skins");
		skins.runner = Runner(skins, Player.ControlType.TAP_JUMP);
		// The runner sits on the 1280 by 720 canvas, so it is scaled up 100 times.
		skins.runner.transform.localScale = Vector3.one * 100;
		skins.runnerCenter = new Vector2(0, -150);
		Nav(skins, "Back", null, "BACK");

		// Fade and Loading are added last, so as the canvas's last children they draw over every
		// menu.
		mgr.fadeImage = Img(canvas, "Fade");
		mgr.loadingText = Tmp(canvas, "Loading", "LOADING");
	}

	/// <summary>
	/// One beat line at 120 bpm, offset 0: a beat every 0.5 s, so GetBeatNum(0, 1.2) gives
	/// floor(2.4) + 1 = 3.
	/// </summary>
	static TimingHelper.BeatLine[] Beats() { return new[] { new TimingHelper.BeatLine { bpm = 120 } }; }

	// A carousel with its next and previous buttons.
	static SelectionScroller Scroller(Object parent, string name)
	{
		GameObject view = Ui(name, parent, 780, 260);
		ScrollRect rect = view.AddComponent<ScrollRect>();
		// The content is the same 780 by 260 as its view; the scroller gets both the ScrollRect
		// and the content object.
		rect.content = (RectTransform)Ui(name + "Content", view, 780, 260).transform;
		SelectionScroller s = Add<SelectionScroller>(view, x => { x.scrollView = rect; x.scrollContent = rect.content.gameObject; });
		s.nextBtn = Btn(parent, "Next", s, "OnNextItemClick", ">");
		s.prevBtn = Btn(parent, "Prev", s, "OnPrevItemClick", "<");
		return s;
	}

	// A carousel entry: thumbnail, lock icon, label and lock reason.
	static T Item<T>(string name, string label, System.Action<T> set) where T : SelectionBtnBase
	{
		// Item is only called inside EngineHost.Prefab, so the object has no parent and is the
		// prefab root, with its Button added before the script.
		GameObject g = Ui(name, null);
		g.AddComponent<Button>();
		return Add<T>(g, b =>
		{
			b.thumbImg = Img(g, "Thumb");
			b.lockImg = Img(g, "Lock");
			b.labelText = Tmp(g, "Label", label);
			b.lockText = Tmp(g, "LockReason");
			b.unselectedLabelMaterial = Mat("label-dim");
			set(b);
		});
	}

	// A track button with its five stars, lock star and play icon; the "Soon" entry has only its label.
	static TrackBtn TrackButton(bool soon)
	{
		return Item<TrackBtn>(soon ? "SoonBtn" : "TrackBtn", soon ? "SOON" : "", b =>
		{
			if (soon)
			{
				// The Soon entry returns before setting its star fields, so starIcons stays the
				// empty array Fill gave it and the star, lock and play references stay null.
				return;
			}
			// Five separate Star images, one per star.
			b.starIcons = new[] { Img(b, "Star"), Img(b, "Star"), Img(b, "Star"), Img(b, "Star"), Img(b, "Star") };
			b.filledStar = Spr("star");
			b.emptyStar = Spr("star-empty");
			b.lockStar = Img(b, "LockStar");
			b.playImg = Img(b, "PlayIcon");
		});
	}
}
