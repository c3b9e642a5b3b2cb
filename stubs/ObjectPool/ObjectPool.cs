// Stand-in for the object pool extension methods on GameObject (the pool library is not available here).
// The game pools its prefabs but spawns with Instantiate, never from a pool, so every object recycled is
// one no pool spawned, which the pool destroys.
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPool
{
    private static readonly Dictionary<GameObject, List<GameObject>> _pools = new Dictionary<GameObject, List<GameObject>>();

    /// <summary>
    /// Registers an empty pool for the prefab.
    /// </summary>
    public static void CreatePool(this GameObject prefab)
    {
        if (!_pools.ContainsKey(prefab))
        {
            _pools[prefab] = new List<GameObject>();
        }
    }

    /// <summary>
    /// No pool spawned the object (nothing spawns from a pool), so it is destroyed.
    /// </summary>
    public static void Recycle(this GameObject obj)
    {
        Object.Destroy(obj);
    }
}
