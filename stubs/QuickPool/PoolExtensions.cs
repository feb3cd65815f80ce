// Stand-in for QuickPool (the Unity object-pool plug-in, namespace QuickPool): the GameObject
// extensions. prefab.Spawn(...) takes a clone from the prefab's pool (one pool per prefab);
// clone.Despawn() gives it back (deactivated). An object that came from no pool is destroyed.
using System.Collections.Generic;
using UnityEngine;

namespace QuickPool
{
    public static class PoolExtensions
    {
        private static readonly Dictionary<GameObject, Pool> _pools = new Dictionary<GameObject, Pool>();
        private static readonly Dictionary<GameObject, Pool> _owners = new Dictionary<GameObject, Pool>();

        /// <summary>An active clone of this prefab from its pool.</summary>
        public static GameObject Spawn(this GameObject prefab, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            Pool pool;
            if (!_pools.TryGetValue(prefab, out pool))
            {
                pool = new Pool(prefab);
                _pools.Add(prefab, pool);
            }
            return pool.Spawn(position, rotation, parent);
        }

        /// <summary>Returns a spawned clone to its pool (deactivated).</summary>
        public static void Despawn(this GameObject clone)
        {
            Pool pool;
            if (_owners.TryGetValue(clone, out pool))
            {
                pool.Despawn(clone);
                return;
            }
            Debug.LogWarning("QuickPool stand-in: " + clone.name + " was not spawned from a pool, destroying it");
            Object.Destroy(clone);
        }

        internal static void Register(GameObject clone, Pool pool)
        {
            _owners[clone] = pool;
        }
    }
}
