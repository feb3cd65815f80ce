// Stand-in for QuickPool (the Unity object-pool plug-in, namespace QuickPool): the pool of one
// prefab. Spawn hands out a despawned (inactive) clone again, or instantiates a new one; Despawn
// deactivates a clone and keeps it for the next Spawn.
using System.Collections.Generic;
using UnityEngine;

namespace QuickPool
{
    internal sealed class Pool
    {
        private readonly List<GameObject> _despawned = new List<GameObject>();

        internal Pool(GameObject prefab)
        {
            Prefab = prefab;
        }

        internal GameObject Prefab { get; private set; }

        /// <summary>An active clone of the prefab, under the parent, at the position and rotation.</summary>
        internal GameObject Spawn(Vector3 position, Quaternion rotation, Transform parent)
        {
            GameObject clone = null;
            while (clone == null && _despawned.Count > 0)
            {
                // Clones destroyed while pooled (Unity null) are dropped.
                clone = _despawned[_despawned.Count - 1];
                _despawned.RemoveAt(_despawned.Count - 1);
            }

            if (clone == null)
            {
                clone = Object.Instantiate(Prefab, position, rotation, parent);
                PoolExtensions.Register(clone, this);
            }
            else
            {
                clone.transform.SetParent(parent, false);
                clone.transform.position = position;
                clone.transform.rotation = rotation;
            }

            clone.SetActive(true);
            return clone;
        }

        /// <summary>Deactivates the clone and keeps it for reuse.</summary>
        internal void Despawn(GameObject clone)
        {
            clone.SetActive(false);
            if (!_despawned.Contains(clone))
            {
                _despawned.Add(clone);
            }
        }
    }
}
