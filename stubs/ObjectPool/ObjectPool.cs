// Stand-in for the object pool extension methods on GameObject (the pool library is not available here).
// The game pools its prefabs but spawns with Instantiate, never from a pool, so every object recycled is
// one no pool spawned, which the pool destroys.
using UnityEngine;

public static class ObjectPool
{
    /// <summary>
    /// Nothing spawns from a pool, so the pool holds nothing.
    /// </summary>
    public static void CreatePool(this GameObject prefab)
    {
    }

    /// <summary>
    /// No pool spawned the object (nothing spawns from a pool), so it is destroyed.
    /// </summary>
    public static void Recycle(this GameObject obj)
    {
        Object.Destroy(obj);
    }
}
