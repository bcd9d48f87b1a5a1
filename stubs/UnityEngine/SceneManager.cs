// Engine stand-in: scenes and resources, served by the builders the host registers with EngineHost.
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene { name = EngineHost.sceneName }; }

		// The load happens at the start of the next frame: every object but those kept by
		// DontDestroyOnLoad is destroyed, then the scene is built.
		public static void LoadScene(string sceneName)
		{
			if (EngineHost.HasScene(sceneName))
			{
				EngineHost.pendingLoad = new AsyncOperation { scene = sceneName, progress = 0.9f };
			}
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return EngineHost.HasScene(sceneName) ? EngineHost.pendingLoad = new AsyncOperation { scene = sceneName } : null;
		}
	}
}

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) { return EngineHost.LoadResource(path); }

		// Every object, inactive ones and assets included.
		public static T[] FindObjectsOfTypeAll<T>() where T : Object { return EngineHost.Find(typeof(T), true).Cast<T>().ToArray(); }
	}
}
