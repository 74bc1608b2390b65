/*
 * Keeps a last-in, first-out list of idle objects built from one prefab. Awake prefills it,
 * GetPoolObject pops the newest and creates one when empty, and MoveToPool pushes objects back.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolObjectBank : MonoBehaviour {

	private List<PoolObject> m_PoolObjects = new List<PoolObject>();

	// Can be created on awake
	public GameObject m_PoolObjectPrefab;
    public int m_PoolSizeOnAwake;

	protected virtual void Awake()
	{
		InitPool(m_PoolObjectPrefab, m_PoolSizeOnAwake);
	}

	void InitPool(GameObject prefab, int poolSize)
	{
		m_PoolObjectPrefab = prefab;
		for (int i = 0; i < poolSize; i++)
		{
			InstantiatePoolObject();
		}
	}

	void InstantiatePoolObject()
	{
		GameObject go = Instantiate(m_PoolObjectPrefab);
		PoolObject poolObject = go.GetComponent<PoolObject>();
		poolObject.PoolObjectBankOwner = this;
		// New objects pass through MoveToPool, so they start deactivated and counted as free
		// before OnCreatedByPool runs.
		MoveToPool(poolObject);
		poolObject.OnCreatedByPool();
	}

	public PoolObject GetPoolObject()
    {
		// An empty pool grows by one, so the pop below has an element.
		if (m_PoolObjects.Count == 0)
		{
			InstantiatePoolObject();
		}
		PoolObject ret = m_PoolObjects[m_PoolObjects.Count - 1];
		m_PoolObjects.RemoveAt(m_PoolObjects.Count - 1);
		ret.OnMoveFromPool();
		return ret;
	}

	public void MoveToPool(PoolObject poolObject)
	{
		poolObject.OnMoveToPool();
		m_PoolObjects.Add(poolObject);
	}
}
