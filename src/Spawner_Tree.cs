using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plants a pooled object from its bank on its slope, and recolours the ones it has out.
/// </summary>
public class Spawner_Tree : ISpawnerFactory
{
	List<PoolObject> m_Spawned = new List<PoolObject>();

	public override bool Spawn(SpawnerFactoryArgument spawnArg)
	{
		PoolObject poolObject = GetPoolObject();
		Transform objectTransform = poolObject.transform;
		objectTransform.parent = spawnArg.slope.transform;
		objectTransform.localPosition = new Vector3(spawnArg.position.x, spawnArg.position.y, m_OffsetZ);
		objectTransform.localRotation = Quaternion.identity;

		m_Spawned.RemoveAll(spawned => !spawned.enabled);
		m_Spawned.Add(poolObject);
		// A new tree wears its slope's colour.
		SetColor(poolObject, spawnArg.slope.slopeParams.m_SharedMaterial.color);
		return true;
	}

	public void UpdateColor(Color color)
	{
		m_Spawned.RemoveAll(spawned => !spawned.enabled);
		foreach (PoolObject spawned in m_Spawned)
		{
			SetColor(spawned, color);
		}
	}

	void SetColor(PoolObject poolObject, Color color)
	{
		foreach (SpriteRenderer spriteRenderer in poolObject.GetComponentsInChildren<SpriteRenderer>(true))
		{
			spriteRenderer.color = color;
		}
	}
}
