using System;
using UnityEngine;

public class SpawnerFactoryArgument
{
	public Vector2 position;
	public Vector2 normalUp;
	public Slope slope;

	public int indexKeypoint = 0;
	public Vector2 keypointA, keypointB;
}

public abstract class ISpawnerFactory : MonoBehaviour {

	public PoolObjectBank m_PoolObjectBank;

	/// <summary>
	/// Number of chances to be selected.
	/// </summary>
	public int m_NbChancesToBeSelected = 1;

	/// <summary>
	/// The distance after the spawn.
	/// Min value to compute the random generation of the minimum distance until the next spawn.
	/// </summary>
	public float m_DistanceAfterSpawnMin = 50.0f;

	/// <summary>
	/// The distance after the spawn.
	/// Max value to compute the random generation of the minimum distance until the next spawn.
	/// </summary>
	public float m_DistanceAfterSpawnMax = 250.0f;


	/// <summary>
	/// Offset z to apply, for collision hill and hill rendering.
	/// </summary>
	public float m_OffsetZ = 1.0f;

	public abstract bool Spawn(SpawnerFactoryArgument spawnArg);

	public PoolObject GetPoolObject()
	{
		return m_PoolObjectBank.GetPoolObject();		
	}

	public int NbChancesToBeSelected
	{
		get{return m_NbChancesToBeSelected;}
	}


	/// <summary>
	/// Gets the distance after spawn.
	/// </summary>
	/// <returns>The distance after spawn.</returns>
	public float GetDistanceAfterSpawn()
	{
		// The float Range includes both ends, and it gives the minimum gap to wait before the next
		// spawn.
		return UnityEngine.Random.Range(m_DistanceAfterSpawnMin, m_DistanceAfterSpawnMax);
	}
}
