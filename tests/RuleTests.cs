// Tests of the rules the jobs rest on: scoring, checkpoints, ad spacing, remote config, options.
using System;
using System.Diagnostics;
using Xunit;
using static Game;

public class ScoringTests
{
	[Fact]
	public void FailedRunKeepsTheStoredStars()
	{
		Game g = new Game(Stats("warmup", "'completionPercent':100,'numStars':5,'numAttempts':3,'numCompletions':1"));
		string[] s = Shows(g.Run(ToTracks, PlayWarmUp, "wait 0.55", "tap", "wait 4", "show", "wait 1.6", "show"));
		Assert.Contains("GamePanel/Stars: 3", s[0]);
		Assert.Contains("FailPanel/Percent: 86%", s[1]);
		Assert.Equal(5, g.Stat("warmup", "numStars"));
	}
}

public class CheckpointTests
{
	[Fact]
	public void OnlyAPracticeDeathPastTheCheckpointResumesThere()
	{
		// Practice: a death before the checkpoint, and R after it, both start over.
		Game g = new Game(DebugInfo);
		string[] s = Shows(g.Run(ToTracks, "click Practice", "wait 1.6", "wait 1.2", "show", "wait 2.3", "show", "wait 0.42", "tap",
			"wait 1.5", "show", "key R", "wait 0.1", "show"));
		Assert.Contains("FailPanel/Percent: 11%", s[0]);
		Assert.Contains("Time : 0.13    musicDiff(0.00) | Vel : (8.00, 0.00) onGround | X : 3", s[1]);
		Assert.Contains("X : 19", s[2]);
		Assert.Contains("Time : 0.12    musicDiff(0.00) | Vel : (8.00, 0.00) onGround | X : 3", s[3]);

		// Not practice: a death past the checkpoint starts over too (after the longer new-best fade).
		s = Shows(g.Run(ToTracks, PlayWarmUp, DieAt86, "show", "wait 3.35", "show"));
		Assert.Contains("FailPanel/Percent: 86%", s[0]);
		Assert.Contains("Time : 0.17    musicDiff(0.00) | Vel : (8.00, 0.00) onGround | X : 3", s[1]);
	}
}

public class AdTests
{
	[Fact]
	public void FirstAdAfterTheTries_NextOnlyAfterTheGap()
	{
		// Served config: the first ad at the 2nd try, then none until 60 s after it closed.
		string o = new Game().Run(ToTracks, PlayWarmUp, "wait 7", "click Retry", "wait 55", "show", "wait 12", "show");
		string[] parts = o.Split(new[] { "Heyzap: HZVideoAd.Show" }, StringSplitOptions.None);
		Assert.Equal(3, parts.Length);
		Assert.Equal(2, Count(parts[0], "Analytics: PlayLevel"));
		string untilShow = parts[1].Substring(0, parts[1].IndexOf("scene: "));
		Assert.True(Count(untilShow, "Analytics: PlayLevel") >= 15);
		Assert.Contains("Retry/Label: RETRY", Shows(o)[1]);
	}
}

public class RemoteConfigTests
{
	[Fact]
	public void ErrorKeepsDefaults_RetriesAfterFiveMinutes()
	{
		int port = ClosedPort();
		Game g = new Game("i\tNumMenuLoads\t1\n", port);
		Process p = g.Start();
		p.StandardInput.WriteLine("wait 0.1\nshow");
		p.StandardInput.Flush();
		while (!p.StandardOutput.ReadLine().StartsWith("scene:"))
		{
		}
		// The first download has failed; the server is up from now on.
		ConfigServer server = StartServer(AppDomain.CurrentDomain.BaseDirectory, port);
		string o = Finish(p, ToTracks, "wait 292", PlayWarmUp, "click Pause", "click Home", "wait 2.5", "show",
			"wait 5", PlayWarmUp, "click Pause", "click Home", "wait 2.5", "show");
		server.Stop();
		string[] s = Shows(o);
		// 3rd menu load, at 294 s: the default interval (20) still holds; 4th, at 303 s, after the retry: the served one (3).
		Assert.StartsWith("MainMenu", s[0]);
		Assert.DoesNotContain("Content/Offer", s[0]);
		Assert.Contains("Content/Offer: GET THE FULL VERSION", s[1]);
	}
}

public class OptionTests
{
	[Fact]
	public void MuteTogglesGiveTheVolumeBack()
	{
		Game g = new Game();
		g.Run(ToTracks, "click Options", "wait 0.5", "slide SoundSlider 3", "toggle SoundBtn", "toggle SoundBtn", "slide MusicSlider 4", "toggle MusicBtn");
		Assert.Equal("0.3", g.Pref("SoundVolume"));
		Assert.Equal("0", g.Pref("MusicVolume"));
	}
}
