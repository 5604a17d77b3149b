/*
 * Keeps named pools of inactive prefab copies. GetInstance reuses a freed object or instantiates
 * the prefab, and FreeInstance deactivates an object and pushes it back for reuse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : SingletonMB<PoolManager>
{
    [Serializable]
    public class Pool
    {
        public string m_Name;
        public GameObject m_Prefab;
        public Stack<GameObject> m_Free = new Stack<GameObject>();
    }

    public Pool[] m_Pools;

    public GameObject GetInstance(string _PoolName)
    {
        Pool pool = GetPool(_PoolName);
        GameObject instance = pool.m_Free.Count > 0 ? pool.m_Free.Pop() : Instantiate(pool.m_Prefab);
        instance.SetActive(true);
        return instance;
    }

    public void FreeInstance(string _PoolName, GameObject _Instance)
    {
        Pool pool = GetPool(_PoolName);
        // Freeing the same object twice is ignored, so it is not stacked twice and handed to two
        // callers.
        if (pool.m_Free.Contains(_Instance))
        {
            return;
        }
        _Instance.SetActive(false);
        pool.m_Free.Push(_Instance);
    }

    private Pool GetPool(string _PoolName)
    {
        return Array.Find(m_Pools, p => p.m_Name == _PoolName);
    }
}
