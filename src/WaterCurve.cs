/*
 * Gives the water surface height as a base height plus a sum of sine waves, each wave's height
 * multiplied by the shared scale.
 */
using System;
using UnityEngine;

[Serializable]
public class WaveProps {
	public float height;
	public float length = 2.0f;
	public float scroll = 1.0f;
};

public class WaterCurve : MonoBehaviour {
	public string description;
	public float baseHeight;
	public Vector2 texScroll = new Vector2(0,0);
	public float scale = 1.0f;
	public WaveProps[] waves = new WaveProps[0];

	public float GetWaterHeight (float xPos, float waveTime) {
		float height = baseHeight;
		if (waves != null) {
			for (int i = 0; i < waves.Length; ++i) {
				// Example: with height 1, length 2, scroll 1 and scale 1, at x = 1 and time 0 the
				// phase is π/2, so the wave adds 1.
				float phase = xPos * Mathf.PI / waves[i].length - waveTime * waves[i].scroll;
				height += Mathf.Sin(phase) * (waves[i].height * scale);
			}
		}

		return height;
	}
}
