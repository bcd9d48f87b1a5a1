// Host program: the resources and prefabs (persistent game, upsell, runner, in-game menus) and the options menu they share with the main menu.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

static partial class Host
{
	// Survives scene loads: options, tracks, skins, stats, achievements (with their banner), ads, config, sound.
	static Object PersistentGame()
	{
		GameObject g = Go("PersistentGame");
		Add<GameOptions>(g);
		// Only warmup has no achievement id, so only it starts unlocked.
		Add<TrackManager>(g, m => m.tracks = new[]
		{
			Track("warmup", "Warm Up", "Level1", ""),
			Track("hover", "Hover Drive", "Level2", "stars5"),
			Track("deep", "Deep Space", "Level3", "deep_space"),
		});
		Customization.SkinInfo unreleased = Skin("Prototype", "");
		// Prototype has no achievement id, so it starts unlocked while hidden.
		unreleased.hide = true;
		Add<Customization>(g, c => c.skins = new[] { Skin("Classic", ""), Skin("Shades", "firstStar", 0), Skin("Party", "anylevel", 0, 1), unreleased });
		Add<LevelStats>(g);
		Add<GameCenter>(g);
		Add<bcFaceBook>(g);
		Add<ServerConfig>(g);
		Add<Ads>(g);
		Add<SoundSys>(g);
		// The banner canvas is a child of the persistent game, so it survives scene loads along
		// with it.
		BannerPanel banner = Add<BannerPanel>(Ui("Banner", CanvasObj("Banners", g)), b =>
		{
			b.deactivateOnHide = true;
			b.nameText = Tmp(b, "AchievementName");
			b.descriptionText = Tmp(b, "AchievementText");
		});
		// Created inactive, so the banner is hidden at start.
		banner.gameObject.SetActive(false);
		Add<Achievements>(g, a => { a.bannerPanel = banner; a.achievementSnd = Clip("achievement"); });
		return g;
	}

	static TrackInfo Track(string id, string name, string level, string achievement)
	{
		// The thumb sprite is named by the track id; an empty achievement id is the only way to
		// start unlocked.
		return new TrackInfo { trackId = id, name = name, level = level, thumb = Spr(id), achievementId = achievement, startUnlocked = achievement == "" };
	}

	static Customization.SkinInfo Skin(string name, string achievement, params int[] attachments)
	{
		// Each skin gets its own 64x64 texture named after it; the thumb sprite shares that name.
		return new Customization.SkinInfo { name = name, thumb = Spr(name), texture = new Texture2D(64, 64) { name = name }, attachments = attachments, achievementId = achievement, startUnlocked = achievement == "" };
	}

	static Object UpsellCanvas()
	{
		GameObject g = CanvasObj("UpsellCanvas");
		GameObject dimmer = Img(g, "Dimmer").gameObject;
		GameObject content = Ui("Content", g);
		Upsell u = Add<Upsell>(g, x => { x.content = content; x.dimmer = dimmer.AddComponent<CanvasGroup>(); });
		Tmp(content, "Offer", "GET THE FULL VERSION: ALL WORLDS, NO ADS");
		Btn(content, "Store", u, "OpenAppStore", "BUY");
		Btn(content, "Close", u, "OnClose", "NO THANKS");
		return g;
	}

	// The runner: Player with its model (skin meshes, wheel, attachments, saxophone, effects) and the model's animator.
	static Player Runner(Object parent, Player.ControlType controls)
	{
		// parent is null for a level's runner and the character menu for its preview.
		GameObject g = Go("Player", parent);
		Player p = Add<Player>(g, x =>
		{
			x.controls = controls;
			x.holdLineAnim = "HoldLine";
			x.deathFX = Fx("DeathFX");
			x.sounds.deathSnd = Clip("death");
			x.sounds.jumpSnd = Clip("jump");
			x.sounds.airJumpSnd = Clip("airjump");
			x.sounds.landSnd = Clip("land");
			x.sounds.hoverTapSnd = Clip("blaster");
			x.ending.levelCompleteSnd = Clip("complete", 2);
		});
		GameObject model = Go("Model", g);
		Material skin = Mat("skin");
		// Body and Wheel share one Material object, which is also defaultMat.
		Mesh(model, "Body", skin);
		p.model = Add<PlayerModel>(model, m =>
		{
			m.player = p;
			m.defaultMat = skin;
			m.hoverMat = Mat("hover");
			m.swimMat = Mat("swim");
			m.wheelMeshes = new[] { Mesh(model, "Wheel", skin) };
			m.attachedObjs = new[] { Mesh(model, "Shades", Mat("shades")).gameObject, Mesh(model, "Hat", Mat("hat")).gameObject };
			m.saxophone = Mesh(model, "Saxophone", Mat("sax"));
			m.saxaphoneFx = Add<TimedParticleEmit>(Ps(model, "Notes"));
			m.groundFX = new[] { Ps(model, "Dust") };
			m.blasterFX = new[] { Ps(model, "Blaster") };
			m.hoverFX = new[] { Ps(model, "HoverGlow") };
			m.waterFX = new[] { Ps(model, "Bubbles") };
			m.waterFlapFX = new[] { Ps(model, "Splash") };
			m.hoverFlares = new[] { Sr(Go("Flare", model), "flare") };
		});
		p.anims = model.AddComponent<Animator>();
		p.anims.AddState("Run", 1, "Run");
		p.anims.AddState("FlyAway", 1);
		p.anims.AddEvent("FlyAway", 0.5f, "PlayEndBlast");
		return p;
	}

	// The in-game menus: HUD, countdown, pause, options, result screens, fade.
	static GameObject GameMenus()
	{
		return EngineHost.Prefab(() =>
		{
			GameObject root = CanvasObj("GameMenus");
			InGameMenus m = Add<InGameMenus>(root, x => x.canvas = root.GetComponent<Canvas>());
			m.gamePanelObj = Ui("GamePanel", root);
			Btn(m.gamePanelObj, "Pause", m, "OnPauseClick", "II");
			m.levelNameText = Tmp(m.gamePanelObj, "LevelName");
			m.inGamePickupObj = Img(m.gamePanelObj, "StarIcon").gameObject;
			m.inGameStarsText = Txt(m.gamePanelObj, "Stars", "0");
			m.godModeObj = Tmp(m.gamePanelObj, "GodMode", "GOD MODE").gameObject;
			// Made inactive here, as are the pause menu, result screen and loading text below.
			m.godModeObj.SetActive(false);
			m.inGamePracticeObj = Tmp(root, "Practice", "PRACTICE").gameObject;
			m.infoText = Txt(root, "Info");
			m.preRaceUI = Add<Prerace>(Ui("Prerace", root), p => { p.levelNameText = Tmp(p, "LevelName"); p.attemptText = Tmp(p, "Attempt"); });

			m.pauseMenuObj = Ui("PauseMenu", root);
			Animator anim = m.pauseMenuObj.AddComponent<Animator>();
			anim.AddState("PauseMenuShow", 0.25f);
			anim.AddState("PauseMenuHide", 0.25f);
			Tmp(m.pauseMenuObj, "Paused", "PAUSED");
			Btn(m.pauseMenuObj, "Resume", m, "OnPlayClick", "RESUME");
			Btn(m.pauseMenuObj, "Retry", m, "OnRetryTrackClick", "RETRY");
			Btn(m.pauseMenuObj, "Home", m, "OnHomeClick", "HOME");
			Btn(m.pauseMenuObj, "Options", m, "OnOptionsClick", "OPTIONS");
			Add<PlatformSpecificBtn>(Btn(m.pauseMenuObj, "FullVersion", m, "OnUpsellClick", "FULL VERSION"), b => b.freeOnly = true);
			m.pauseMenuObj.SetActive(false);

			m.raceOverMenu = Add<RaceOverMenu>(Ui("RaceOver", root), r =>
			{
				r.failPanel = Ui("FailPanel", r);
				r.percentText = Tmp(r.failPanel, "Percent");
				r.finishPanel = Ui("FinishPanel", r);
				r.finishText = Tmp(r.finishPanel, "FinishText");
				// Five "*" texts, one for each of Range(0, 5)'s indexes 0 to 4.
				r.stars = Enumerable.Range(0, 5).Select(i => Tmp(r.finishPanel, "Star", "*").gameObject).ToArray();
				r.newBest = Tmp(r, "NewBest", "NEW BEST!").gameObject;
				r.retryButton = Btn(r, "Retry", m, "OnRetryRaceOverClick", "RETRY");
				r.homeButton = Btn(r, "Home", m, "OnHomeClick", "HOME");
				r.nextButton = Btn(r, "Next", m, "OnNextTrackClick", "NEXT");
			});
			m.raceOverMenu.gameObject.SetActive(false);
			// Passing m routes this options menu's Back through OnOptionsClick.
			m.optionsMenu = Options(root, m);
			m.solidBackground = Img(root, "Fade");
			m.loadingText = Tmp(root, "Loading", "LOADING...");
			m.loadingText.gameObject.SetActive(false);
			return root;
		});
	}

	// The options menu; in a level its Back goes through the in-game menus.
	static OptionsMenu Options(Object parent, InGameMenus game = null)
	{
		OptionsMenu o = Menu<OptionsMenu>(parent, "Options");
		Tmp(o, "Title", "OPTIONS");
		Control<Slider>(o, "MusicSlider", o, "OnDragMusicVolume", "MUSIC").maxValue = o.maxSliderVal;
		Control<Slider>(o, "SoundSlider", o, "OnDragSoundVolume", "SOUND").maxValue = o.maxSliderVal;
		// Name and label pairs; the loop steps by 2 and reads toggles[i + 1], so the array must
		// keep an even length.
		string[] toggles = { "MusicBtn", "MUTE MUSIC", "SoundBtn", "MUTE SOUND", "DeveloperBtn", "DEBUG INFO", "DeveloperBtn-Stats", "STATS", "DeveloperBtn-Detailed", "DETAILED STATS" };
		for (int i = 0; i < toggles.Length; i += 2)
		{
			// Every toggle reports to the one OnUpdateOptions handler.
			Control<Toggle>(o, toggles[i], o, "OnUpdateOptions", toggles[i + 1]);
		}
		Btn(o, "Facebook", o, "FacebookConnect", "CONNECT");
		Btn(o, "Rate", o, "ViewInAppStore", "RATE");
		GameObject dev = Ui("DevOptions", o);
		Add<PlatformSpecificBtn>(dev, p => p.devOnly = true);
		Btn(dev, "UnlockWorlds", o, "UnlockWorlds", "UNLOCK WORLDS");
		Btn(dev, "UnlockSkins", o, "UnlockSkins", "UNLOCK SKINS");
		Btn(dev, "ResetGame", o, "ResetGame", "RESET GAME");
		Btn(dev, "TestAds", o, "TestAds", "TEST ADS");
		// No game means the main menu, whose Back is a plain Nav; in a level Back calls the
		// handler the pause menu's Options button uses.
		if (game == null)
		{
			Nav(o, "Back", null, "BACK");
		}
		else
		{
			Btn(o, "Back", game, "OnOptionsClick", "BACK");
		}
		return o;
	}
}
