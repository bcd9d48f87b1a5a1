// One test for each job of the game, driving the start's scenes as a user would; in two classes
// (menu jobs, jobs in a level) so that xunit runs them side by side.
using System.IO;
using Xunit;
using static Game;

public class MenuJobTests
{
	[Fact]
	public void Job01_Boot_TitleThenTrackSelect_LaterLoadsSkipTitle()
	{
		Game g = new Game();
		string[] s = Shows(g.Run("show", "wait 5.5", "show", PlayWarmUp, "click Pause", "click Home", "wait 2.5", "show"));
		Assert.Contains("Title/Logo: RHYTHM RUNNER", s[0]);
		Assert.DoesNotContain("T_0/Label", s[0]);
		Assert.Contains("T_0/Label: WARM UP", s[1]);
		Assert.DoesNotContain("Title/Logo", s[1]);
		Assert.StartsWith("MainMenu", s[2]);
		Assert.Contains("T_0/Label: WARM UP", s[2]);
		Assert.DoesNotContain("Title/Logo", s[2]);
		Assert.Equal("2", g.Pref("NumMenuLoads"));
	}

	[Fact]
	public void Job02_TrackSelect_SelectionShowsTrackInfo_LockedTrackDoesNotLoad()
	{
		Game g = new Game(Stats("warmup", "'completionPercent':40,'numAttempts':3,'totalTimePlayed':7,'numStars':2"));
		string o = g.Run(ToTracks, "show", "click Next", "wait 0.5", "show", "click T_1", "wait 2", "show", "click Prev", "wait 0.5", "show");
		string[] s = Shows(o);
		Assert.Contains("TrackSelect/Percent: 40<size=30> %</size>", s[0]);
		Assert.Contains("TrackSelect/Plays: 3 <size=-5>plays</size> | 7<size=-10> s</size>", s[0]);
		Assert.Contains("TrackSelect/TotalStars: 2", s[0]);
		Assert.Contains("T_1/LockReason: 2 / 5", s[0]);
		Assert.Contains("T_2/LockReason: available in full version", s[0]);
		Assert.Contains("T_3/Label: SOON", s[0]);
		Assert.DoesNotContain("TrackSelect/Percent", s[1]);
		Assert.StartsWith("MainMenu", s[2]);
		Assert.DoesNotContain("LoadLevel", o);
		Assert.Contains("TrackSelect/Percent: 40", s[3]);
	}

	[Fact]
	public void Job11_Options_SlidersAndTogglesPersist_OverlayShows()
	{
		Game g = new Game();
		string[] s = Shows(g.Run(ToTracks, "click Options", "wait 0.5", "slide MusicSlider 6", "slide SoundSlider 3", "toggle SoundBtn",
			"toggle DeveloperBtn", "toggle DeveloperBtn-Stats", "click Back", "wait 0.5", PlayWarmUp, "wait 0.3", "show"));
		Assert.Equal("0.6", g.Pref("MusicVolume"));
		Assert.Equal("0", g.Pref("SoundVolume"));
		Assert.Equal("1", g.Pref("ShowDebugInfo"));
		Assert.Equal("1", g.Pref("ShowStats"));
		Assert.Contains("GameMenus(Clone)/Info: Time :", s[0]);
		Assert.Contains("FPS : ", s[0]);
	}

	[Fact]
	public void Job12_Stats_TotalsAfterPlay()
	{
		// With Hover Drive's stats: the totals sum both tracks; a practice completion is no level complete.
		Game g = new Game(Stats("hover", "'completionPercent':45,'practiceCompletionPercent':100,'numAttempts':26,'totalTimePlayed':70,"
			+ "'numDeaths':25,'numSquaresChanged':263,'numPracticeCompletions':1"));
		string[] s = Shows(g.Run(ToTracks, PlayWarmUp, "wait 1.2", "key Escape", "wait 2.5", "click Stats", "wait 0.5", "show"));
		Assert.Contains("Stats/Totals: 0 <size=-10>of 15</size> | 0 <size=-10>of 3</size> | 1 <size=-10>of 3</size> | 27 | 1<size=-10>m </size>10<size=-10>s </size> | 26 | 0 | 271",
			s[0]);
	}

	[Fact]
	public void Job14_CharacterMenu_ChooseUnlockedSkinIsSaved()
	{
		// Only Party's achievement (anylevel) is had: Shades is locked and cannot be chosen.
		Game g = new Game("s\tTR\t1040552910|\n");
		string o = g.Run(ToTracks, "click Character", "wait 0.5", "show", "click T_1", "click T_2", "wait 0.5", "click Back", "wait 0.5",
			"click Character", "wait 0.5", "show");
		string[] s = Shows(o);
		Assert.Contains("T_1/LockReason: Get a star", s[0]);
		Assert.Contains("T_2/New: NEW", s[0]);
		Assert.DoesNotContain("SelectSkin label=Shades", o);
		Assert.Contains("Analytics: SelectSkin label=Party", o);
		Assert.DoesNotContain("T_2/New", s[1]);
		Assert.Equal("2", g.Pref("SkinIdx"));
	}

	[Fact]
	public void Job15_Upsell_EveryThirdMenuLoad_StoreOpensPaidApp()
	{
		Game g = new Game("i\tNumMenuLoads\t2\n");
		string o = g.Run(ToTracks, PlayWarmUp, "click Pause", "click Home", "wait 2.5", "show", "click Store", "wait 1.5", "show");
		string[] s = Shows(o);
		Assert.Contains("Content/Offer: GET THE FULL VERSION", s[0]);
		Assert.Contains("OpenURL: market://details?id=com.example.game", o);
		Assert.DoesNotContain("Content/Offer", s[1]);
		Assert.Contains("T_0/Label: WARM UP", s[1]);
		Assert.Equal("4", g.Pref("LastUpsellShow"));
	}

	[Fact]
	public void Job16_RemoteConfig_FetchedValuesAreUsed()
	{
		string folder = Path.Combine(Path.GetTempPath(), "config-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, "gameconfig1_free.json"), "{ \"enableBanners\": true, \"enableInterstitials\": true, \"triesBeforeFirstInterstitial\": 1, "
			+ "\"timeBetweenInterstitials\": 60, \"interstitialLoadTime\": 15, \"showUpsellInterval\": 1 }");
		ConfigServer server = StartServer(folder);
		string o = new Game("", server.Port).Run(ToTracks, PlayWarmUp, "wait 1.2", "show", "wait 2", "click Home", "wait 2.5", "show");
		server.Stop();
		// The ad on the first try, the upsell on the second menu load (defaults: 4 tries, 20 loads).
		Assert.Equal(1, Count(o, "Analytics: PlayLevel"));
		Assert.Contains("Heyzap: HZVideoAd.Show", o);
		Assert.Contains("Content/Offer: GET THE FULL VERSION", Shows(o)[1]);
	}

	[Fact]
	public void Job17_RateAndQuit_ReviewAsked_EscapeOnTrackSelectQuits()
	{
		string o = new Game(Won).Run(ToTracks, "key Escape", "wait 1", "show");
		Assert.Contains("Etcetera: askForReview(", o);
		Assert.Contains("\"Are you sure you want to quit?\" [Yes|No] -> Yes", o);
		Assert.Empty(Shows(o));
	}

	[Fact]
	public void Job20_DeveloperOptions_HiddenInFreeBuild()
	{
		string o = new Game().Run(ToTracks, "click Options", "wait 0.5", "click UnlockWorlds", "click UnlockSkins", "click ResetGame", "click TestAds",
			"click Back", "wait 0.5", "show");
		foreach (string name in new[] { "UnlockWorlds", "UnlockSkins", "ResetGame", "TestAds" })
		{
			Assert.Contains("error: click " + name + ": no active Transform named " + name, o);
		}
		Assert.Contains("T_1/LockReason: 0 / 5", Shows(o)[0]);
	}

	[Fact]
	public void Job21_MenuExtras_NewSkinBadgeHintPopupPlatformButtons()
	{
		Game g = new Game(Won + Stats("warmup", "'completionPercent':40,'numAttempts':25"));
		string[] s = Shows(g.Run(ToTracks, "show", "click Character", "wait 0.5", "click Back", "wait 1", "show"));
		Assert.Contains("TrackSelect/NewSkin: NEW SKIN!", s[0]);
		Assert.Contains("FullVersion/Label: FULL VERSION", s[0]);
		Assert.DoesNotContain("Leaderboards", s[0]);
		Assert.DoesNotContain("PracticeHint", s[0]);
		Assert.Contains("PracticeHint/Bubble: TRY PRACTICE MODE!", s[1]);
		Assert.DoesNotContain("NEW SKIN!", s[1]);
		Assert.Contains("\"practiceHintShown\":true", g.Pref("Stats_warmup"));
	}

	[Fact]
	public void Job22_Facebook_OptionsButtonLogsIn()
	{
		string o = new Game().Run(ToTracks, "click Options", "wait 0.5", "click Facebook", "wait 0.5");
		Assert.Contains("FB.LogInWithPublishPermissions(publish_actions)", o);
		Assert.Contains("Facebook login: done", o);
	}
}

public class PlayJobTests
{
	[Fact]
	public void Job03_PlayTrack_LoadingThenLevelNameAttemptHudAndTap()
	{
		string[] s = Shows(new Game().Run(ToTracks, "click T_0", "wait 1", "show", "wait 0.6", "show", "wait 0.55", "tap", "wait 1", "show"));
		Assert.StartsWith("MainMenu", s[0]);
		Assert.Contains("Canvas/Loading: LOADING.", s[0]);
		Assert.StartsWith("Level1", s[1]);
		Assert.Contains("Prerace/LevelName: Warm Up", s[1]);
		Assert.Contains("Prerace/Attempt: Attempt 1", s[1]);
		Assert.Contains("GamePanel/Stars: 0", s[1]);
		// The tap jumped the first spike: still running, past the first star.
		Assert.Contains("GamePanel/Stars: 1", s[2]);
		Assert.DoesNotContain("FailPanel", s[2]);
	}

	[Fact]
	public void Job04_Blocks_ActOnTheRunner()
	{
		Game g = new Game(DebugInfo + Won);
		// The winning inputs (WinWarmUp) with shows between them.
		string[] s = Shows(g.Run(ToTracks, PlayWarmUp, "wait 0.55", "tap", "wait 1.0667", "show", "wait 0.5667", "show",
			"wait 0.1167", "tap", "show", "wait 0.9", "show", "wait 0.6667", "show", "wait 0.25", "show", "wait 1", "show",
			"wait 0.2", "tap", "wait 0.1833", "hold", "wait 0.2", "show", "wait 0.6", "release", "wait 1", "show"));
		Assert.Contains("Vel : (8.00, 14.31) | X : 15", s[0]); // the bounce block launches it
		Assert.Contains("Vel : (8.00, 14.75) | X : 19", s[1]); // the trampoline throws it back up
		Assert.Contains("Vel : (8.00, 13.53) | X : 20", s[2]); // a tap on the air-jump orb jumps again in the air
		Assert.Contains("onGround | X : 28", s[3]); // through the breakable wall
		Assert.Contains("Vel : (8.00, 9.43) | X : 33", s[4]); // the gravity flip: falling up, no tap
		Assert.Contains("onGround | X : 35", s[5]); // running on the ceiling
		Assert.Contains("onGround | X : 43", s[6]); // the moving block has filled the floor gap
		Assert.Contains("Vel : (8.00, 0.00) | X : 48", s[7]); // hanging on the zip line
		Assert.Contains("X : 61", s[8]); // over the timed block (x 54) to the end
		Assert.DoesNotContain("FailPanel", s[8]);

		// Hover controls: it climbs while Tap is held; over the spike, then down through the gap, out of the level.
		s = Shows(g.Run(ToTracks, PlayHover, "wait 0.65", "hold", "wait 0.2", "show", "release", "wait 2.5", "show"));
		Assert.Contains("Vel : (8.00, 7.00) | X : 8", s[0]);
		Assert.Contains("Vel : (8.00, -15.15) | X : 19", s[1]);
		Assert.Contains("FailPanel/Percent: 45%", s[1]);
	}

	[Fact]
	public void Job05_Stars_OnlyReachedOnesCountAndAFullRunStoresThem()
	{
		Game g = new Game(Won);
		string[] s = Shows(g.Run(ToTracks, PlayHover, "wait 0.65", "hold", "wait 0.2", "release", "wait 0.5333", "hold", "wait 0.3", "release",
			"wait 2.1", "show", "wait 4", "show"));
		// Hover Drive won on the floor, at x 32: the star at x 5 is counted, the one three rows up at x 30 is not.
		Assert.Contains("GamePanel/Stars: 1", s[0]);
		Assert.Equal(2, Count(s[1], "FinishPanel/Star: *"));
		Assert.Equal(2, g.Stat("hover", "numStars"));
	}

	[Fact]
	public void Job06_Failing_FailScreenStatsRestartNewBestAndAd()
	{
		Game g = new Game();
		string o = g.Run(ToTracks, PlayWarmUp, "wait 1.2", "show", "wait 2.4", "show", "wait 0.3", "tap", "wait 5.6", "show", "wait 2", "show",
			"click Retry", DieAt86, "show");
		string[] s = Shows(o);
		// No tap: it explodes on the first spike; the first run ever is no new best.
		Assert.Contains("FailPanel/Percent: 11%", s[0]);
		Assert.DoesNotContain("NEW BEST", s[0]);
		// The level restarts after the fade.
		Assert.Contains("Pause/Label: II", s[1]);
		Assert.DoesNotContain("FailPanel", s[1]);
		// Further this time: a new best; the 2nd try (served config) brings the ad, then the retry buttons.
		Assert.Contains("FailPanel/Percent: 86%", s[2]);
		Assert.Contains("RaceOver/NewBest: NEW BEST!", s[2]);
		Assert.Contains("score=86 stars=3 numHitches=0\nHeyzap: HZVideoAd.Show", o);
		Assert.Contains("Retry/Label: RETRY", s[3]);
		Assert.Contains("Home/Label: HOME", s[3]);
		// Retry: equal to the best is no new best.
		Assert.Contains("FailPanel/Percent: 86%", s[4]);
		Assert.DoesNotContain("NEW BEST", s[4]);
		Assert.Equal(3, g.Stat("warmup", "numAttempts"));
		Assert.Equal(3, g.Stat("warmup", "numDeaths"));
		Assert.Equal(86, g.Stat("warmup", "completionPercent"));
	}

	[Fact]
	public void Job07_Finishing_FinishScreenStatsAchievementsAndScores()
	{
		Game g = new Game(Stats("warmup", "'completionPercent':86,'numAttempts':2,'numDeaths':2"));
		string o = g.Run(ToTracks, "click Options", "wait 0.5", "click Facebook", "click Back", "wait 0.5", PlayWarmUp, WinWarmUp, "show");
		string s = Shows(o)[0];
		Assert.Contains("FinishPanel/FinishText: Level Complete!", s);
		Assert.Equal(5, Count(s, "FinishPanel/Star: *"));
		Assert.Contains("RaceOver/NewBest: NEW BEST!", s);
		Assert.Contains("Unlocked Achievement 5 name : Completed Warm Up", o);
		Assert.Contains("Social: ReportScore(105, warmup)", o);
		Assert.Contains("FB.API POST /me/scores {score=5}", o);
		Assert.Equal(100, g.Stat("warmup", "completionPercent"));
		Assert.Equal(1, g.Stat("warmup", "numCompletions"));
		// The finish line is crossed 7.0 s in, partway through a 1/480 s tick.
		Assert.Equal(7, g.Stat("warmup", "totalTimePlayed"));
	}

	[Fact]
	public void Job08_Practice_NoStarsResumesAtCheckpointPercentApart()
	{
		Game g = new Game(DebugInfo + Stats("warmup", "'completionPercent':90,'numAttempts':3"));
		string[] s = Shows(g.Run(ToTracks, "click Practice", "wait 1.6", "show", "wait 0.55", "tap", "wait 4", "show", "wait 1.6", "show", "wait 3.35", "show"));
		Assert.Contains("GameMenus(Clone)/Practice: PRACTICE", s[0]);
		Assert.Contains("GamePanel/Stars: 0", s[1]);
		// A new best: the practice best is beaten, not the best (90).
		Assert.Contains("FailPanel/Percent: 86%", s[2]);
		Assert.Contains("RaceOver/NewBest: NEW BEST!", s[2]);
		// Restarted at the checkpoint (x 12), not at the start (x 2).
		Assert.Contains("Vel : (8.00, 0.00) onGround | X : 13", s[3]);
		Assert.Equal(86, g.Stat("warmup", "practiceCompletionPercent"));
		Assert.Equal(90, g.Stat("warmup", "completionPercent"));
		Assert.Equal(0, g.Stat("warmup", "numStars"));
	}

	[Fact]
	public void Job09_Pause_BannerResumeOptionsRetry_EscapeLeavesResult()
	{
		string o = new Game(DebugInfo).Run(ToTracks, PlayWarmUp, "wait 0.5", "key Escape", "wait 0.1", "show", "key Escape", "wait 0.5", "show",
			"click Pause", "wait 0.2", "click Options", "wait 0.2", "show", "click Back", "wait 0.2", "click Retry", "wait 0.1", "show",
			"wait 1.2", "show", "key Escape", "wait 2.5", "show");
		string[] s = Shows(o);
		Assert.Contains("PauseMenu/Paused: PAUSED", s[0]);
		Assert.Contains("Time : 0.43", s[0]);
		// Escape also goes to the ads, to close one that is showing, while the next ad is fetched.
		Assert.Contains("Heyzap: OnBackPressed", s[0]);
		Assert.Contains("Heyzap: HZBannerAd.ShowWithOptions(top)", o);
		Assert.Contains("Heyzap: HZBannerAd.Hide", s[0]);
		// Resumed: no pause menu, time goes on.
		Assert.DoesNotContain("PAUSED", s[1]);
		Assert.Contains("Time : 0.68", s[1]);
		Assert.Contains("Options/Title: OPTIONS", s[2]);
		// Retry: from the start again.
		Assert.DoesNotContain("PAUSED", s[3]);
		Assert.Contains("Time : 0.08", s[3]);
		Assert.Contains("FailPanel/Percent: 11%", s[4]);
		Assert.StartsWith("MainMenu", s[5]);
	}

	[Fact]
	public void Job10_Next_MenuWithFollowingTrackSelected()
	{
		string o = new Game().Run(ToTracks, PlayWarmUp, WinWarmUp, "click Next", "wait 2.5", "show", "click Practice", "wait 0.1");
		string s = Shows(o)[0];
		Assert.StartsWith("MainMenu", s);
		Assert.Contains("TrackSelect/Percent: 0<size=30>", s);
		Assert.Contains("LoadLevel Level2 practice:True", o);
	}

	[Fact]
	public void Job13_Achievements_QueuedBannersSavedAndLoadedLater()
	{
		Game g = new Game();
		string[] s = Shows(g.Run(ToTracks, PlayWarmUp, WinWarmUp, "show", "click Retry", "wait 0.5", "show", "wait 3", "show"));
		Assert.Contains("Banner/AchievementName: Completed Warm Up", s[0]);
		Assert.Contains("Banner/AchievementName: Warm Up All Star", s[1]);
		Assert.Contains("Banner/AchievementName: Star Power", s[2]);
		string o = g.Run(ToTracks, "show");
		Assert.Contains("LoadAchievements " + g.Pref("TR") + "  count 6", o);
		Assert.DoesNotContain("T_1/LockReason", Shows(o)[0]);
	}

	[Fact]
	public void Job19_DebugKeys_DebugInfoStatsGodModeReturnRetry()
	{
		Game g = new Game();
		string[] s = Shows(g.Run(ToTracks, PlayWarmUp, "wait 0.1", "key D", "key G", "wait 1.2", "show", "key F", "tap", "wait 0.1", "show",
			"key Return", "show", "key G", "key R", "wait 0.1", "show", "key D", "key F", "wait 0.1", "show"));
		// God mode: no tap, yet past the first spike.
		Assert.Contains("GamePanel/GodMode: GOD MODE", s[0]);
		Assert.Contains("onGround | X : 12", s[0]);
		Assert.DoesNotContain("FailPanel", s[0]);
		Assert.Contains("Vel : (8.00, 8.21) | X : 14", s[1]);
		Assert.Contains("FPS : 60.0", s[1]);
		// Return: back down by the floor, the upward speed gone.
		Assert.Contains("Vel : (8.00, -1.77) | X : 14", s[2]);
		// R: from the start again.
		Assert.Contains("Time : 0.12", s[3]);
		Assert.DoesNotContain("GOD MODE", s[3]);
		Assert.DoesNotContain("Info", s[4]);
		Assert.Equal("0", g.Pref("GodMode"));
	}
}
