using UnityEngine;
using System;

// Blends the time of day from the TOD_Zones around the camera over the level's own settings, which
// fill whatever strength the zones leave. Applies the sky colour to the camera background and the
// tint as the shader global _TODTint; TOD_Rotater turns the sun by the percent.
public class TimeOfDay : MonoBehaviour
{
	[Serializable]
	public class TimeColorSettings
	{
		[Range(0, 1)]
		public float percent;                   // time of day, one full turn of the sun
		public Color skyColor = Color.black;
		public Color tint = Color.white;
	}

	public TimeColorSettings settings = new TimeColorSettings();

	Camera cam;
	TOD_Zone[] zones;
	float[] strengths;
	float percent;

	void Start()
	{
		cam = Camera.main;
		zones = FindObjectsOfType<TOD_Zone>();
		strengths = new float[zones.Length];
		percent = settings.percent;
	}

	void LateUpdate()
	{
		Vector2 pos = cam.transform.position;

		float total = 0;
		for (int i = 0; i < zones.Length; i++)
		{
			strengths[i] = zones[i].CheckConditions() ? zones[i].GetStrength(pos) : 0;
			total += strengths[i];
		}

		// Weights sum to 1: zones share it by strength, the level's settings take what is left.
		float baseWeight = Mathf.Max(1 - total, 0);
		float norm = 1 / Mathf.Max(total, 1);

		percent = settings.percent * baseWeight;
		Color sky = settings.skyColor * baseWeight;
		Color tint = settings.tint * baseWeight;
		for (int i = 0; i < zones.Length; i++)
		{
			float w = strengths[i] * norm;
			percent += zones[i].colorSettings.percent * w;
			sky += zones[i].colorSettings.skyColor * w;
			tint += zones[i].colorSettings.tint * w;
		}

		cam.backgroundColor = sky;
		Shader.SetGlobalColor("_TODTint", tint);
	}

	public float GetPercent()
	{
		return percent;
	}
}
