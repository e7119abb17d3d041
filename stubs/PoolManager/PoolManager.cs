// Stand-in for PoolManager (PathologicalGames): named spawn pools. A SpawnPool registers itself in
// PoolManager.Pools under poolName (default: its GameObject's name) on Awake; Spawn reuses a despawned
// instance of the prefab or instantiates a new one, Despawn deactivates an instance and keeps it for reuse.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
	}

	public class SpawnPool : MonoBehaviour
	{
		public string poolName = "";

		private readonly Dictionary<Transform, List<Transform>> despawned = new Dictionary<Transform, List<Transform>>();
		private readonly Dictionary<Transform, Transform> spawned = new Dictionary<Transform, Transform>();

		private void Awake()
		{
			if (string.IsNullOrEmpty(poolName)) poolName = gameObject.name;
			PoolManager.Pools[poolName] = this;
		}

		private void OnDestroy()
		{
			SpawnPool registered;
			if (PoolManager.Pools.TryGetValue(poolName, out registered) && registered == this) PoolManager.Pools.Remove(poolName);
		}

		/// An active instance of the prefab under the pool's transform.
		public Transform Spawn(Transform prefab)
		{
			Transform instance = null;
			List<Transform> idle;
			if (despawned.TryGetValue(prefab, out idle))
			{
				while (instance == null && idle.Count > 0)
				{
					instance = idle[idle.Count - 1];
					idle.RemoveAt(idle.Count - 1);
				}
			}
			if (instance == null) instance = Instantiate(prefab);
			instance.parent = transform;
			spawned[instance] = prefab;
			instance.gameObject.SetActive(true);
			return instance;
		}

		/// Deactivates an instance this pool spawned and keeps it for reuse; anything else is ignored.
		public void Despawn(Transform instance)
		{
			Transform prefab;
			if (instance == null || !spawned.TryGetValue(instance, out prefab)) return;
			spawned.Remove(instance);
			instance.gameObject.SetActive(false);
			instance.parent = transform;
			List<Transform> idle;
			if (!despawned.TryGetValue(prefab, out idle)) despawned[prefab] = idle = new List<Transform>();
			idle.Add(instance);
		}
	}
}
