using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One pool entry as set in the inspector: the name callers use and the prefab it clones.
/// </summary>
[Serializable]
public class PoolInfo
{
    public string name;
    public GameObject prefab;
}

/// <summary>
/// Pools objects by name: a pop reuses a pushed object of that name or clones the pool's prefab.
/// </summary>
public class MN_ObjectPool : Singleton<MN_ObjectPool>
{
    public List<PoolInfo> PoolList = new List<PoolInfo>();

    private Dictionary<string, Stack<GameObject>> pools = new Dictionary<string, Stack<GameObject>>();

    public GameObject PopFromPool(string name, Transform parent = null)
    {
        GameObject obj = null;
        Stack<GameObject> pool;
        if (pools.TryGetValue(name, out pool))
        {
            // Objects destroyed while pooled (they compare equal to null) are skipped.
            while (obj == null && pool.Count > 0)
                obj = pool.Pop();
        }

        if (obj == null)
        {
            obj = Instantiate(PoolList.Find(p => p.name == name).prefab);
        }

        if (parent != null)
            obj.transform.SetParent(parent);
        obj.SetActive(true);
        return obj;
    }

    public void PushToPool(string name, GameObject obj, Transform parent = null)
    {
        obj.SetActive(false);
        // Without a parent it comes back under the pool, so it no longer counts as its last
        // parent's child.
        obj.transform.SetParent(parent != null ? parent : transform);

        Stack<GameObject> pool;
        if (!pools.TryGetValue(name, out pool))
        {
            pool = new Stack<GameObject>();
            pools.Add(name, pool);
        }
        // A second push of the same object would hand it out twice.
        if (!pool.Contains(obj))
            pool.Push(obj);
    }
}
