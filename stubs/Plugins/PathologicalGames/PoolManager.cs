// Stand-in for PathologicalGames' PoolManager: named spawn pools, each an object whose children
// are instances of its prefabs; despawned instances are hidden and handed out again.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}

	public class SpawnPoolsDict
	{
		readonly Dictionary<string, SpawnPool> mPools = new Dictionary<string, SpawnPool>();

		/// <summary>A new pool object named poolName + "Pool"; null if a live pool has that name.</summary>
		public SpawnPool Create(string poolName)
		{
			SpawnPool old;
			if (mPools.TryGetValue(poolName, out old) && old != null)
			{
				Debug.LogError("PoolManager: a pool with the name '" + poolName + "' already exists");
				return null;
			}
			GameObject owner = new GameObject(poolName + "Pool");
			SpawnPool pool = owner.AddComponent<SpawnPool>();
			pool.poolName = poolName;
			mPools[poolName] = pool;
			return pool;
		}

		internal void Remove(SpawnPool pool)
		{
			SpawnPool cur;
			if (pool.poolName != null && mPools.TryGetValue(pool.poolName, out cur) && ReferenceEquals(cur, pool)) mPools.Remove(pool.poolName);
		}
	}

	public class PrefabPool
	{
		public Transform prefab;
		public int preloadAmount = 1;
		/// <summary>
		/// preloadTime and preloadFrames are never read, so CreatePrefabPool always makes all
		/// preloadAmount instances at once; the library can instead spread preloading over several
		/// frames when preloadTime is set.
		/// </summary>
		public bool preloadTime = false;
		public int preloadFrames = 2;
		public bool limitInstances = false;
		public int limitAmount = 100;
		public bool limitFIFO = false;

		internal SpawnPool spawnPool;
		internal readonly List<Transform> spawned = new List<Transform>();
		internal readonly List<Transform> despawned = new List<Transform>();
		internal int total;

		public PrefabPool(Transform prefab)
		{
			this.prefab = prefab;
		}

		internal Transform SpawnInstance()
		{
			Transform inst;
			if (despawned.Count > 0)
			{
				inst = despawned[0];
				despawned.RemoveAt(0);
			}
			else if (limitInstances && spawned.Count >= limitAmount)
			{
				if (!limitFIFO) return null;
				inst = spawned[0];
				spawned.RemoveAt(0);
			}
			else inst = NewInstance();
			spawned.Add(inst);
			inst.parent = spawnPool.transform;
			inst.gameObject.SetActive(true);
			return inst;
		}

		internal Transform NewInstance()
		{
			Transform inst = Object.Instantiate(prefab.gameObject).transform;
			inst.name = prefab.name + (++total).ToString("000");
			inst.parent = spawnPool.transform;
			return inst;
		}

		internal bool Despawn(Transform inst)
		{
			if (!spawned.Remove(inst)) return false;
			despawned.Add(inst);
			if (inst != null)
			{
				inst.parent = spawnPool.transform;
				inst.gameObject.SetActive(false);
			}
			return true;
		}
	}

	public class SpawnPool : MonoBehaviour
	{
		public string poolName;

		readonly List<PrefabPool> mPrefabPools = new List<PrefabPool>();

		/// <summary>How many instances are out (spawned and not despawned).</summary>
		public int Count
		{
			get
			{
				int n = 0;
				foreach (PrefabPool p in mPrefabPools) n += p.spawned.Count;
				return n;
			}
		}

		/// <summary>Preloads preloadAmount hidden instances.</summary>
		public void CreatePrefabPool(PrefabPool prefabPool)
		{
			prefabPool.spawnPool = this;
			mPrefabPools.Add(prefabPool);
			for (int i = 0; i < prefabPool.preloadAmount; ++i)
			{
				Transform inst = prefabPool.NewInstance();
				inst.gameObject.SetActive(false);
				prefabPool.despawned.Add(inst);
			}
		}

		public Transform Spawn(string prefabName)
		{
			foreach (PrefabPool p in mPrefabPools)
				if (p.prefab.name == prefabName) return p.SpawnInstance();
			Debug.LogError("SpawnPool " + poolName + ": no prefab named " + prefabName);
			return null;
		}

		public void Despawn(Transform instance)
		{
			foreach (PrefabPool p in mPrefabPools)
				if (p.Despawn(instance)) return;
			Debug.LogError("SpawnPool " + poolName + ": " + (instance != null ? instance.name : "null") + " was not spawned here");
		}

		public void DespawnAll()
		{
			foreach (PrefabPool p in mPrefabPools)
				foreach (Transform inst in p.spawned.ToArray()) p.Despawn(inst);
		}

		void OnDestroy()
		{
			PoolManager.Pools.Remove(this);
		}
	}
}
