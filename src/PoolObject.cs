/*
 * Base for pooled components: its owning bank calls OnMoveToPool when storing it and
 * OnMoveFromPool when handing it out.
 */
using UnityEngine;

public abstract class PoolObject : MonoBehaviour
{
	private PoolObjectBank m_PoolObjectBankOwner;

	public abstract void OnMoveFromPool();
	public abstract void OnMoveToPool();

	public PoolObjectBank PoolObjectBankOwner
	{
		get{return m_PoolObjectBankOwner;}
		set{m_PoolObjectBankOwner = value;}
	}

	public virtual void OnCreatedByPool()
	{
	}
}
