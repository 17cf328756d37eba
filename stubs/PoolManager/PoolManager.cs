// Stand-in for PoolManager's PoolManager and SpawnPoolsDict (outside library, not served by any registry):
// plain stand-in. Every pool the code names exists, as in the scene: it is made at first use.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();

		/// <summary>
		/// The host's hook: called with the pool's name and the placeholder prefab (named like the prefab) that the
		/// pool makes before its first instance, so the host's scene table can set the prefab up (e.g. give it a
		/// SpineAnimHandler and its poolName).
		/// </summary>
		public static System.Action<string, GameObject> onPrefabCreated;
	}

	public class SpawnPoolsDict
	{
		readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

		public SpawnPool this[string key]
		{
			get
			{
				SpawnPool pool;
				if (!pools.TryGetValue(key, out pool))
					pools[key] = pool = new SpawnPool(key);
				return pool;
			}
		}

		public bool ContainsKey(string poolName) { return this[poolName] != null; }
	}
}
