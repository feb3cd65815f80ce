using System.Collections.Generic;
using QuickPool;
using UnityEngine;

/// <summary>
/// Pools of the level's often made objects (brick views, gems, effects), over QuickPool. Load
/// takes every prefab of the Resources folder "Pool"; Spawn(key) hands out a clone of the prefab
/// named key from its pool, and the clone goes back with QuickPool's GameObject.Despawn().
/// </summary>
public class PFPoolManager
{
    private const string POOL_RESOURCES_PATH = "Pool";

    private static PFPoolManager _instance;

    public static PFPoolManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PFPoolManager();
            }
            return _instance;
        }
    }

    private Dictionary<string, GameObject> _prefabsByKey;

    /// <summary>
    /// Each field view loads the prefabs when it wakes; the pools of prefabs loaded before go on.
    /// </summary>
    public void Load()
    {
        _prefabsByKey = new Dictionary<string, GameObject>();
        foreach (var prefab in Resources.LoadAll<GameObject>(POOL_RESOURCES_PATH))
        {
            _prefabsByKey[prefab.name] = prefab;
        }
    }

    /// <summary>
    /// An active clone at the prefab's place and rotation, at the root of the scene. resetScale
    /// false keeps the scale a reused clone was given back with (the caller sets it).
    /// </summary>
    public GameObject Spawn(string key, bool resetScale = true)
    {
        GameObject prefab;
        if (_prefabsByKey == null || !_prefabsByKey.TryGetValue(key, out prefab))
        {
            throw new KeyNotFoundException("PFPoolManager: no pooled prefab '" + key + "'");
        }

        var clone = prefab.Spawn(prefab.transform.position, prefab.transform.rotation);
        if (resetScale)
        {
            clone.transform.localScale = prefab.transform.localScale;
        }
        return clone;
    }

    public T Spawn<T>(string key) where T : Component
    {
        return Spawn(key).GetComponent<T>();
    }
}
