/*
 * Keeps up to 15 pools of pre-instantiated copies of effect prefabs under one "ParticlePool"
 * object. CacheFX fills a pool once per prefab. SpawnFX throttles calls through a timestamp held
 * by the caller, takes the next copy round-robin, positions it and plays it. Copies are never
 * handed back, so when the needle wraps around the oldest copy is reused even if it is still
 * playing.
 */
using UnityEngine;

public class ParticleMgr : MonoBehaviour
{
	public bool doLogging = false;
	private const int MAX_PARTICLE_TYPES = 15;
	private const float fxCooldown = 0.1f;
	private const float particleZ = -0.25f;

	private GameObject poolParent = null;

	private ParticlePool[] particlePools = new ParticlePool[MAX_PARTICLE_TYPES];

	public struct ParticlePool
	{
		public string name;
		public GameObject templateObj;
		public GameObject[] objs;
		/// <summary>
		/// Index of the copy handed out last.
		/// </summary>
		public int needle;
		public int size;

		public void AllocPool(int inSize, GameObject template, GameObject poolParent)
		{
			objs = new GameObject[inSize];
			size = inSize;
			name = template.name;
			templateObj = template;
			needle = 0;

			for (int i = 0; i < size; i++)
			{
				//most of these particle system object will always be rotated -90 so we rotate them here
				Vector3 initialPos = new Vector3(-5000, -5000, 100);
				objs[i] = Instantiate(template, initialPos, Quaternion.Euler(new Vector3(-90, 0, 0)));
				objs[i].transform.parent = poolParent.transform;
				ParticleExtras particleExtras = objs[i].GetComponent<ParticleExtras>();
				if( particleExtras )
					particleExtras.StopParticles();
			}
		}

		public GameObject GetObj()
		{
			// The needle starts at 0, so the first call returns index 1; with size 6 the order is
			// 1 to 5, then 0.
			needle = (needle + 1) % objs.Length;
			return objs[needle];
		}
	}

	void Awake()
	{
		if (poolParent == null)
		{
			poolParent = new GameObject("ParticlePool");
		}
	}

	public void CacheFX(ParticleExtras fxPrefab, int size = 6)
	{
		if (fxPrefab == null) return;

		GameObject go = fxPrefab.gameObject;
		int newSlot = -1;
		// Every slot is scanned, so a prefab that is already cached is found even past an empty
		// slot; newSlot ends up as the last empty slot.
		for (int i = 0; i < MAX_PARTICLE_TYPES; ++i)
		{
			if (particlePools[i].templateObj == go)
				return;//already here
			// Size 0 marks an unused slot, the default for this struct.
			if (particlePools[i].size == 0)
				newSlot = i;
		}
		if (newSlot != -1)
		{
			particlePools[newSlot].AllocPool(size, go, poolParent);

			if(doLogging)
				Debug.Log("Create Pool " + go.name + " size=" + size);
		}
		else
			Debug.LogError("Couldn't create pool for "+ go.name + " reached max pool types " + MAX_PARTICLE_TYPES);
	}

	public GameObject GetPooledGameObject(GameObject templateObj)
	{
		for (int i = 0; i < MAX_PARTICLE_TYPES; ++i)
		{
			if (particlePools[i].templateObj == templateObj)
			{
				// Calling through the array element updates the stored struct, so the needle
				// advance persists.
				return particlePools[i].GetObj();
			}
		}
		// Null means the prefab was never cached.
		return null;
	}

	public GameObject SpawnFX(ParticleExtras FXPrefab, Vector2 spawnPos, ref float lastFXTime, float scale = 1f, float rotDegs = 0f)
	{
		if (FXPrefab == null) return null;

		// Example: with lastFXTime 2.0, a call at 2.05 is skipped and one at 2.1 goes ahead. A
		// lastFXTime of 0 or less never throttles.
		if (Time.timeSinceLevelLoad < lastFXTime + fxCooldown && lastFXTime > 0f)
			return null;
	
		lastFXTime = Time.timeSinceLevelLoad;

		GameObject pooledObj = GetPooledGameObject(FXPrefab.gameObject);
		if (pooledObj != null)
		{
			pooledObj.transform.position = new Vector3(spawnPos.x, spawnPos.y, particleZ);
			// This replaces the -90 X rotation given when the pool was allocated.
			pooledObj.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, rotDegs));

			ParticleExtras particleExtras = pooledObj.GetComponent<ParticleExtras>();
			if (particleExtras)
				particleExtras.PlayParticles(scale, scale);
		}
		if(doLogging)
			Debug.Log("SpawnFX : " + FXPrefab + " (scale=" + scale + ")");
		
		return pooledObj;
	}
}
