using UnityEngine;

public static class bcUtil
{
	private static int screenshotCount = 0;

	// Ease-out with overshoot: rushes past b (about 10% of the distance) and settles on b at t = 1.
	public static float SnappyOvershootLerp(float a, float b, float t)
	{
		const float overshoot = 1.70158f;
		float u = t - 1f;
		return a + (b - a) * (1f + u * u * ((overshoot + 1f) * u + overshoot));
	}

	// Elastic ease-out: period is the wobble's period and phaseShift a quarter of it.
	public static float ElasticLerp(float a, float b, float t, float period = 0.30f, float phaseShift = 0.075f)
	{
		if (t <= 0f)
		{
			return a;
		}
		if (t >= 1f)
		{
			return b;
		}
		float k = Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - phaseShift) * (2f * Mathf.PI) / period) + 1f;
		return a + (b - a) * k;
	}

	// Hours, minutes and seconds, leading zero units left out; each number is followed by sep
	// with its '*' replaced by the unit letter, e.g. 3725 with "* " gives "1h 2m 5s ".
	public static string GetTimeString(int seconds, string sep)
	{
		int hours = seconds / 3600;
		int minutes = seconds / 60 % 60;
		string text = string.Empty;

		if (hours > 0)
		{
			text += hours + sep.Replace("*", "h");
		}
		if (hours > 0 || minutes > 0)
		{
			text += minutes + sep.Replace("*", "m");
		}
		return text + (seconds % 60) + sep.Replace("*", "s");
	}

	public static void TakeIphoneScreenshots()
	{
		string file = "Screenshot_" + Screen.width + "x" + Screen.height + "_" + (screenshotCount++) + ".png";
		ScreenCapture.CaptureScreenshot(file);
		Debug.Log("Screenshot " + file);
	}

	public static bool IsPointInBox(Vector2 p, Vector2 centre, Vector2 halfExtents)
	{
		return Mathf.Abs(p.x - centre.x) <= halfExtents.x && Mathf.Abs(p.y - centre.y) <= halfExtents.y;
	}

	// Cubic Hermite from p0 to p1 with tangents m0 and m1.
	public static float CubicBlend(float p0, float p1, float m0, float m1, float t)
	{
		float t2 = t * t;
		float t3 = t2 * t;
		return (2f * t3 - 3f * t2 + 1f) * p0 + (t3 - 2f * t2 + t) * m0 + (-2f * t3 + 3f * t2) * p1 + (t3 - t2) * m1;
	}

	// Clockwise angle of the normal from straight up, in degrees (0 for up, 90 for right).
	public static float GetRotationDegreesFromNormal(Vector2 normal)
	{
		return Mathf.Atan2(normal.x, normal.y) * Mathf.Rad2Deg;
	}
}
