// Stand-in for PoolManager's SpawnPool, PrefabsDict and PrefabPool (outside library, not served by any
// registry): plain stand-in. A pool has a prefab for any name (a placeholder unless one was given), spawns
// clones active and sends them OnSpawned, and reuses despawned ones; despawned instances wait inactive
// under the pool's group object.
using System.Collections.Generic;
using StandIn;
using UnityEngine;

namespace PathologicalGames
{
	public class SpawnPool
	{
		readonly string poolName;
		GameObject group;
		readonly Dictionary<string, List<Transform>> instances = new Dictionary<string, List<Transform>>();
		readonly HashSet<Transform> spawned = new HashSet<Transform>();

		public readonly PrefabsDict prefabs = new PrefabsDict();

		internal SpawnPool(string poolName) { this.poolName = poolName; }

		Transform Group
		{
			get
			{
				if (group == null)
				{
					group = new GameObject();
					group.name = poolName + "Pool";
					Object.DontDestroyOnLoad(group);
				}
				return group.transform;
			}
		}

		public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot) { return Spawn(prefabName, pos, rot, Group); }

		public Transform Spawn(string prefabName, Transform parent) { return Spawn(prefabName, parent.position, Quaternion.identity, parent); }

		public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot, Transform parent)
		{
			List<Transform> list;
			if (!instances.TryGetValue(prefabName, out list))
				instances[prefabName] = list = new List<Transform>();
			list.RemoveAll(t => t == null);
			Transform inst = list.Find(t => !spawned.Contains(t));
			if (inst == null)
			{
				inst = Object.Instantiate(prefabs.Get(poolName, prefabName)).transform;
				list.Add(inst);
			}
			inst.parent = parent;
			// The rotation argument is ignored in this stub, unlike PoolManager, which also sets
			// the instance's rotation.
			inst.position = pos;
			spawned.Add(inst);
			inst.gameObject.SetActive(true);
			Host.Send(inst.gameObject, "OnSpawned");
			return inst;
		}

		/// <summary>
		/// This stub sends no OnDespawned message to the instance, unlike PoolManager, which does
		/// when it despawns.
		/// </summary>
		public void Despawn(Transform instance)
		{
			spawned.Remove(instance);
			instance.gameObject.SetActive(false);
			instance.parent = Group;
		}

		public bool IsSpawned(Transform instance) { return spawned.Contains(instance); }

		public PrefabPool CreatePrefabPool(PrefabPool prefabPool)
		{
			prefabs.given[prefabPool.prefab.name] = prefabPool.prefab.gameObject;
			return prefabPool;
		}
	}

	public class PrefabsDict
	{
		internal readonly Dictionary<string, GameObject> given = new Dictionary<string, GameObject>();

		/// <summary>
		/// Every name counts as present in this stub, unlike PoolManager, where only prefabs added
		/// to the pool are found.
		/// </summary>
		public bool ContainsKey(string prefabName) { return true; }

		internal GameObject Get(string poolName, string prefabName)
		{
			GameObject prefab;
			if (!given.TryGetValue(prefabName, out prefab) || prefab == null)
			{
				given[prefabName] = prefab = Host.Placeholder(prefabName, null, true);
				if (PoolManager.onPrefabCreated != null)
					PoolManager.onPrefabCreated(poolName, prefab);
			}
			return prefab;
		}
	}

	public class PrefabPool
	{
		internal readonly Transform prefab;

		public PrefabPool(Transform prefab) { this.prefab = prefab; }
	}
}
