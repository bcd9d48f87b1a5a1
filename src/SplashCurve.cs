/*
 * Simulates up to four decaying splash waves along a level curve and keeps one splash particle
 * effect on the curve surface. StartSplash claims the first inactive slot, TickSplashes advances
 * every slot and repositions the effect, and GetSplashHeight sums the heights of active slots at
 * an x position. Init must run first, since it allocates the slots and finds the LevelCurve and
 * game instance used by the other methods.
 */
using UnityEngine;

public class SplashCurve : MonoBehaviour {
	public ParticleExtras splashParticles;

	const int MAX_SPLASHES = 4;
	public float duration = 2.0f;
	public float waveLength = 2.0f;
	public float maxSplashStrength = 3;
	public float particleScale = 1;

	private GameObject splashFXObj;
	private float lastSplashTime = -100.0f;
	private SplashProps [] splashes;
	private LevelCurve levelCurve;
	private bcGame game;

	public struct SplashProps {
		public bool active;
		public float posX;
		public float time;
		public float duration;
		public float strength;
		public float waveLength;
		public float width;
		public float maxDist;
		public float waveSpeed;
		float t;
		float curMaxDist;

		public void StartSplash (float inPosX, float inStrength, float inWaveLength, float inDuration, bool inReversed) {
			active = true;
			time = 0.0f;
			posX = inPosX;
			strength = inReversed ? -inStrength : inStrength;
			duration = inDuration;
			waveLength = inWaveLength;
			width = 2.5f;
			waveSpeed = 6.0f;
			// With waveLength 2, duration 2 and waveSpeed 6, maxDist is 2*2*6*π*0.5, about 37.7
			// units.
			maxDist = waveLength * duration * waveSpeed * Mathf.PI * 0.5f;
			Tick(0);
		}
		
		public void Tick (float deltaTime) {
			time += deltaTime;
			t = Mathf.Clamp01(time / duration);
			curMaxDist = Mathf.Lerp(width, maxDist, t);
			// The slot stays active through t = 1, where curStrength has already lerped to zero.
			if (time > duration) { active = false; }
		}

		public float GetSplashHeight (float xPos) {
			float height = 0;
			float dist = Mathf.Abs(xPos - posX);
			if (dist < curMaxDist + 1)
			{
				// Full strength within 1 unit of the centre (a negative ratio clamps to 0),
				// falling to zero at curMaxDist.
				float slapScale = 1 - Mathf.Clamp01((dist - 1)/(curMaxDist - 1));
				float curStrength = Mathf.Lerp(strength * slapScale, 0, t);
				height = Mathf.Cos(dist / waveLength) * Mathf.Sin(-time * waveSpeed + dist * 0.1f) * curStrength;
			}
			return height;
		}
	};

	public void Init () {
		splashes = new SplashProps[MAX_SPLASHES];
		game = bcGame.GetInstance();
		levelCurve = GetComponent<LevelCurve>();
		game.particleMgr.CacheFX(splashParticles, MAX_SPLASHES);
	}

	public void StartSplash (float xPos, float strength, float length, bool reversed) {
		// A maxSplashStrength of 0 turns splashes off; otherwise it caps the strength passed in.
		if (maxSplashStrength == 0) return;
		for (int i = 0; i < MAX_SPLASHES; ++i) {
			// When all four slots are active, the new splash is dropped.
			if (!splashes[i].active) {
				splashes[i].StartSplash(xPos, Mathf.Min(strength, maxSplashStrength), length, duration, reversed);
				break;
			}
		}
	}
	
	public void TickSplashes (float deltaTime) {
		for (int i = 0; i < MAX_SPLASHES; ++i) {
			splashes[i].Tick(deltaTime);
		}

		UpdateSplashFX();
	}
	
	public float GetSplashHeight (float xPos) {
		float height = 0;
		for (int i = 0; i < MAX_SPLASHES; ++i) {
			if (splashes[i].active) {
				height += splashes[i].GetSplashHeight(xPos);
			}
		}
		return height;
	}

	public void PlaySplashFX(float xPos, float strength) {
		float yPos = levelCurve.GetWorldPosY(xPos);
		GameObject fxObj = game.particleMgr.SpawnFX(splashParticles, new Vector2(xPos, yPos), ref lastSplashTime, strength * particleScale);
		// Keeps the previous effect when SpawnFX returns null.
		splashFXObj = (fxObj)? fxObj : splashFXObj;
	}

	void UpdateSplashFX() {
		if (splashFXObj != null && splashFXObj.activeSelf) {
			float xPos= splashFXObj.transform.position.x;
			float yPos = levelCurve.GetWorldPosY(xPos);
			Vector2 normal = levelCurve.GetNormalAtPoint(xPos);

			// The effect tilts to 85% of the surface angle.
			float degrees = -bcUtil.GetRotationDegreesFromNormal(normal) * 0.85f;
			
			splashFXObj.transform.position = new Vector2(xPos, yPos);
			splashFXObj.transform.rotation = Quaternion.Euler(new Vector3(0, 0, degrees));
		}
	}
}
