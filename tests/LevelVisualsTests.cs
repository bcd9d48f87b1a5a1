// Job 18 in the test process itself: the start's own Main plays into Hover Drive, then the test runs the flight frame
// by frame and reads the level's visuals, which print no text. The only test that runs the engine in this process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class LevelVisualsTests
{
	[Fact]
	public void Job18_LevelVisuals_FollowTheBeatTheCameraAndTheTimeOfDay()
	{
		string prefs = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
		string proxy = Environment.GetEnvironmentVariable("http_proxy");
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", new Game(Game.Won).PrefsFile);
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Game.ClosedPort());
		TextReader stdin = Console.In;
		TextWriter stdout = Console.Out;
		Console.SetIn(new StringReader(Game.ToTracks + "\n" + Game.PlayHover));
		Console.SetOut(new StringWriter());
		var mover = new List<float>();
		var grid = new List<Color>();
		var camera = new List<float>();
		var hills = new List<float>();
		var timeOfDay = new List<float>();
		var fern = new List<float>();
		var water = new List<float>();
		try
		{
			Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Start.exe")).GetType("Host")
				.GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
			foreach (string[] a in Game.WinHover.Split('\n').Select(l => l.Split(' ')))
			{
				if (a[0] != "wait")
				{
					EngineHost.SetButton("Tap", a[0] == "hold");
					continue;
				}
				for (int i = (int)Math.Round(double.Parse(a[1]) * 60); i > 0; i--)
				{
					EngineHost.Step();
					mover.Add(GameObject.Find("Beacon").transform.position.y);
					grid.Add(Shader.GetGlobalColor("_GridColorMul"));
					camera.Add(Camera.main.transform.position.x);
					hills.Add(GameObject.Find("Hills").transform.position.x);
					timeOfDay.Add(UnityEngine.Object.FindObjectOfType<TimeOfDay>().GetPercent());
					fern.Add(GameObject.Find("Fern").transform.eulerAngles.z);
					water.Add(GameObject.Find("Water").GetComponent<MeshFilter>().mesh.vertices.Max(v => v.x));
				}
			}
		}
		finally
		{
			Console.SetIn(stdin);
			Console.SetOut(stdout);
			Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefs);
			Environment.SetEnvironmentVariable("http_proxy", proxy);
		}
		// The beacon steps 0.5 up on each beat (120 bpm) from 4: ten steps in the run.
		Assert.Equal(4f, mover[0], 2);
		Assert.Equal(9f, mover.Max(), 2);
		// The grid colour blends to its second colour on a beat and back to white on the next.
		Color second = new Color(0.8f, 0.9f, 1);
		int toSecond = grid.FindIndex(c => c == second);
		Assert.True(toSecond > 0 && grid.Skip(toSecond).Any(c => c == Color.white), "grid colour does not cycle");
		// The camera follows the runner to the end; the hills scroll at half its pace.
		Assert.True(camera.Last() - camera[0] > 30f, "camera moved " + (camera.Last() - camera[0]));
		Assert.Equal(0.5f, (hills.Last() - hills[0]) / (camera.Last() - camera[0]), 1);
		// Time of day moves from the level's 0.25 toward the Dusk zone's 0.6 and back as the camera passes.
		Assert.Equal(0.25f, timeOfDay[0], 2);
		Assert.True(timeOfDay.Max() > 0.4f && timeOfDay.Last() < timeOfDay.Max(), "time of day " + timeOfDay.Max());
		// The fern, on screen from the start, sways with the beat.
		Assert.True(fern.Distinct().Count() > 10, "fern still");
		// The water's wave moves its surface points (merged where they lined up) up and down, never along: it still ends at 5.
		Assert.Equal(5f, water.Min());
	}
}
