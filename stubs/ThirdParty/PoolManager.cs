// Stand-in for the PathologicalGames object pool (PoolManager, SpawnPool): only the members the game's scripts call.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly PoolRegistry Pools = new PoolRegistry();
	}

	// Pools by name. A pool is found by its current poolName, so a name set after it woke still works.
	public class PoolRegistry
	{
		private readonly List<SpawnPool> pools = new List<SpawnPool>();

		public SpawnPool this[string poolName]
		{
			get
			{
				SpawnPool pool;
				if (!TryGetValue(poolName, out pool))
					throw new KeyNotFoundException("No SpawnPool named " + poolName);
				return pool;
			}
		}

		public bool ContainsKey(string poolName)
		{
			SpawnPool pool;
			return TryGetValue(poolName, out pool);
		}

		public bool TryGetValue(string poolName, out SpawnPool pool)
		{
			pools.RemoveAll(p => p == null);
			for (int i = pools.Count - 1; i >= 0; i--)
			{
				if (pools[i].poolName == poolName)
				{
					pool = pools[i];
					return true;
				}
			}
			pool = null;
			return false;
		}

		internal void Add(SpawnPool pool)
		{
			pools.Remove(pool);
			pools.Add(pool);
		}
	}

	public class SpawnPool : MonoBehaviour
	{
		public string poolName = "";

		public List<Transform> prefabs = new List<Transform>();

		// Every copy this pool made; the inactive ones are free for reuse.
		private readonly List<Transform> copies = new List<Transform>();

		private void Awake()
		{
			if (string.IsNullOrEmpty(poolName))
				poolName = gameObject.name;
			PoolManager.Pools.Add(this);
		}

		public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot)
		{
			copies.RemoveAll(c => c == null);
			foreach (Transform c in copies)
			{
				if (c.name == prefabName && !c.gameObject.activeSelf)
				{
					c.position = pos;
					c.rotation = rot;
					c.gameObject.SetActive(true);
					return c;
				}
			}
			Transform prefab = prefabs.Find(p => p != null && p.name == prefabName);
			if (prefab == null)
			{
				Debug.LogError("SpawnPool " + poolName + " has no prefab " + prefabName);
				return null;
			}
			GameObject copy = (GameObject)Object.Instantiate(prefab.gameObject, pos, rot);
			copy.name = prefabName;
			copy.SetActive(true);
			copies.Add(copy.transform);
			return copy.transform;
		}

		public void Despawn(Transform t)
		{
			t.gameObject.SetActive(false);
			if (!copies.Contains(t))
				copies.Add(t);
		}
	}
}
