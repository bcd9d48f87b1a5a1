// Test helper: runs the start program (Start.exe beside the tests) under mono on a command script, with its own
// prefs file and http_proxy on a local port (the config server stand-in, or a closed port).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

public class Game
{
	public const string ToTracks = "click Continue\nwait 0.5";
	// Fade-out, LOADING, then the level (about a second and a half) with its name and attempt.
	public const string PlayWarmUp = "click T_0\nwait 1.6";
	public const string PlayHover = "click T_1\nwait 1.6";
	// From a Warm Up start: jump the spike, tap on the air-jump orb, jump and hold on the zip line; the finish screen.
	public const string WinWarmUp = "wait 0.55\ntap\nwait 1.75\ntap\nwait 3.0167\ntap\nwait 0.1833\nhold\nwait 0.8\nrelease\nwait 4.6";
	// From a Warm Up start: jump the spike only; the run ends on the spike under the zip line (86%).
	public const string DieAt86 = "wait 0.55\ntap\nwait 5.6";
	// From a Hover Drive start: fly over the spike, then over the gap; the finish screen.
	public const string WinHover = "wait 0.65\nhold\nwait 0.2\nrelease\nwait 0.5333\nhold\nwait 0.3\nrelease\nwait 6";
	// Prefs lines: the achievements a 5-star Warm Up win saves (completed_warmup, allStar_warmup, anylevel,
	// firstStar, stars5), and the debug info option.
	public const string Won = "s\tTR\t-1449015086|1689053388|1462274153|1040552910|-1755655075|\n";
	public const string DebugInfo = "i\tShowDebugInfo\t1\n";

	// A prefs line with a track's stats, fields in single quotes, e.g. Stats("warmup", "'numAttempts':3").
	public static string Stats(string track, string fields)
	{
		return "s\tStats_" + track + "\t{" + fields.Replace('\'', '"') + "}\n";
	}

	static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
	static readonly Lazy<ConfigServer> Server = new Lazy<ConfigServer>(() => StartServer(Dir));

	public readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
	readonly int port;

	// Prefs lines to start from; port is where http_proxy points (default: the config server serving its own file).
	public Game(string prefs = "", int port = 0)
	{
		File.WriteAllText(PrefsFile, prefs);
		this.port = port != 0 ? port : Server.Value.Port;
	}

	public static ConfigServer StartServer(string folder, int port = 0)
	{
		ConfigServer server = new ConfigServer(port, folder);
		server.Start();
		return server;
	}

	public static int ClosedPort()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	public Process Start()
	{
		ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(Dir, "Start.exe") + "\"")
		{
			UseShellExecute = false,
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			WorkingDirectory = Dir,
		};
		info.EnvironmentVariables["UNITY_PLAYERPREFS"] = PrefsFile;
		info.EnvironmentVariables["http_proxy"] = info.EnvironmentVariables["HTTP_PROXY"] = "http://127.0.0.1:" + port;
		info.EnvironmentVariables["no_proxy"] = info.EnvironmentVariables["NO_PROXY"] = "";
		return Process.Start(info);
	}

	// Runs the commands to their end and returns what the game printed.
	public string Run(params string[] commands)
	{
		return Finish(Start(), commands);
	}

	public static string Finish(Process p, params string[] commands)
	{
		var output = p.StandardOutput.ReadToEndAsync();
		p.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
		p.StandardInput.Close();
		if (!p.WaitForExit(60000))
		{
			p.Kill();
		}
		return output.Result;
	}

	// What each show printed (from its scene name on, with the log lines up to the next show).
	public static string[] Shows(string output)
	{
		return output.Split(new[] { "scene: " }, StringSplitOptions.None).Skip(1).ToArray();
	}

	public string Pref(string key)
	{
		return File.ReadAllLines(PrefsFile).Select(l => l.Split('\t')).Where(f => f.Length == 3 && f[1] == key).Select(f => f[2]).FirstOrDefault();
	}

	// A number of a track's saved stats, e.g. Stat("warmup", "numStars").
	public int Stat(string track, string name)
	{
		return int.Parse(Regex.Match(Pref("Stats_" + track), "\"" + name + "\":(\\d+)").Groups[1].Value);
	}

	public static int Count(string text, string part)
	{
		return Regex.Matches(text, Regex.Escape(part)).Count;
	}
}
