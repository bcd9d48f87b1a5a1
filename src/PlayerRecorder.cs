using UnityEngine;
using System.Collections.Generic;

// Editor only: records the runner's path of the current run.
public class PlayerRecorder : MonoBehaviour
{
	public static PlayerRecorder instance;

	public List<Vector2> path = new List<Vector2>();

	bool recording;

	void Awake()
	{
		instance = this;
	}

	public void Restart()
	{
		path.Clear();
		recording = true;
	}

	public void Stop()
	{
		recording = false;
	}

	public void AddPathPoint(Vector2 pos)
	{
		if (recording)
		{
			path.Add(pos);
		}
	}
}
