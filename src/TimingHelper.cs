using UnityEngine;
using System;

// The level's song timing: the runner's speed, beat lines 0..9 (each a tempo and the course time
// of its first beat) and song points (markers at course times). Beat line -1 means no beat line.
public class TimingHelper : MonoBehaviour
{
	[Serializable]
	public class BeatLine
	{
		public float bpm = 120;
		public float offset;                    // course time of the first beat (s)
	}

	public float playerSpeed = 8;               // runner speed (units/s)
	public BeatLine[] beatLines = new BeatLine[0];
	public float[] points = new float[0];       // course times (s), ascending

	float courseTime;

	public void TickBeatTiming(float courseTime)
	{
		this.courseTime = courseTime;
	}

	// Beats of the line passed by time: 0 before the first beat, 1 from the first beat on.
	public int GetBeatNum(int beatLine, float time)
	{
		if (beatLine < 0)
		{
			return 0;
		}

		BeatLine line = beatLines[beatLine];
		return Mathf.Max(Mathf.FloorToInt((time - line.offset) * line.bpm / 60) + 1, 0);
	}

	// 1 on a beat of the line, falling linearly to 0 over window seconds; 0 before the first beat.
	public float GetTiming(int beatLine, float window)
	{
		if (beatLine < 0)
		{
			return 0;
		}

		BeatLine line = beatLines[beatLine];
		float sinceFirst = courseTime - line.offset;
		if (sinceFirst < 0)
		{
			return 0;
		}

		float sinceBeat = sinceFirst % (60 / line.bpm);
		return Mathf.Clamp01(1 - sinceBeat / window);
	}

	// Song points passed by time; secondsSincePoint gets the time since the last one passed
	// (float.MaxValue before the first).
	public int GetPointCount(float time, ref float secondsSincePoint)
	{
		int count = 0;
		while (count < points.Length && points[count] <= time)
		{
			count++;
		}

		secondsSincePoint = (count > 0) ? time - points[count - 1] : float.MaxValue;
		return count;
	}
}
