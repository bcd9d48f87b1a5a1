// Host program: registers the game's scenes and resources with the engine stand-in and runs it on commands from standard input.
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

static partial class Host
{
	static void Main()
	{
		EngineHost.SetExecutionOrder(typeof(bcGame), -100);
		// Track select makes its buttons, and platform buttons hide themselves, before MenuMgr hides the menus.
		EngineHost.SetExecutionOrder(typeof(TrackSelectMenu), -50);
		EngineHost.SetExecutionOrder(typeof(PlatformSpecificBtn), -50);
		EngineHost.RegisterScene("MainMenu", MainMenu);
		EngineHost.RegisterScene("Level1", Level1);
		EngineHost.RegisterScene("Level2", Level2);
		EngineHost.RegisterResource("PersistentGame", PersistentGame);
		EngineHost.RegisterResource("UpsellCanvas", UpsellCanvas);
		SceneManager.LoadScene("MainMenu");
		Frames(1); // the first frame loads it
		string line;
		while (!EngineHost.quitRequested && (line = Console.ReadLine()) != null)
		{
			string[] a = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			try
			{
				// Blank lines and # comments are skipped.
				if (a.Length > 0 && !a[0].StartsWith("#") && !Run(a))
				{
					break;
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + line.Trim() + ": " + e.Message);
			}
		}
		PlayerPrefs.Save(); // as the engine saves them when the player quits
	}

	// One command; false to quit.
	static bool Run(string[] a)
	{
		switch (a[0])
		{
			case "wait":
				Frames((int)Math.Round(Number(a[1]) * 60));
				break;
			case "tap":
				Press(() => EngineHost.SetButton("Tap", true), () => EngineHost.SetButton("Tap", false));
				break;
			case "hold":
			case "release":
				EngineHost.SetButton("Tap", a[0] == "hold");
				break;
			case "key":
				KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), a[1], true);
				Press(() => EngineHost.SetKey(key, true), () => EngineHost.SetKey(key, false));
				break;
			case "click":
				EngineHost.Click(Named<Transform>(a[1], a.Length > 2 ? int.Parse(a[2]) : 1).gameObject);
				break;
			case "slide":
				Named<Slider>(a[1]).value = Number(a[2]);
				break;
			case "toggle":
				Toggle toggle = Named<Toggle>(a[1]);
				toggle.isOn = !toggle.isOn;
				break;
			case "show":
				Show();
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("error: unknown command: " + string.Join(" ", a));
				break;
		}
		return true;
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static void Frames(int n)
	{
		for (; n > 0 && !EngineHost.quitRequested; n--)
		{
			EngineHost.Step();
		}
	}

	// Down for one frame, then up for one.
	static void Press(Action down, Action up)
	{
		down();
		Frames(1);
		up();
		Frames(1);
	}

	// The nth active object of that name with a T.
	static T Named<T>(string name, int nth = 1) where T : Component
	{
		T found = Object.FindObjectsOfType<Transform>().Where(t => t.name == name).Select(t => t.GetComponent<T>()).Where(c => (object)c != null).ElementAtOrDefault(nth - 1);
		if ((object)found == null)
		{
			throw new ArgumentException("no active " + typeof(T).Name + " named " + name + (nth > 1 ? " (" + nth + ")" : ""));
		}
		return found;
	}

	// The scene's name, then each visible text as parent/name: text.
	static void Show()
	{
		Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
		foreach (MonoBehaviour m in Object.FindObjectsOfType<MonoBehaviour>())
		{
			string s = m is Text ? ((Text)m).text : m is TMP_Text ? ((TMP_Text)m).text : "";
			if (s != "" && m.isActiveAndEnabled && CanvasGroup.AllAllow(m.transform, g => g.alpha != 0))
			{
				Console.WriteLine((m.transform.parent != null ? m.transform.parent.name + "/" : "") + m.name + ": " + s.TrimEnd('\n').Replace("\n", " | "));
			}
		}
	}
}
