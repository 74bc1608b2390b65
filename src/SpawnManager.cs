using UnityEngine;

/// <summary>
/// Spawns along its slope, ahead of the screen, through the factories under it: each spawn picks a
/// factory by its chances, and the next one waits the distance that factory asks for.
/// </summary>
public class SpawnManager : MonoBehaviour
{
	/// <summary>
	/// Background slopes get no StartGameplay, so their managers start active from this.
	/// </summary>
	public bool m_bActiveOnStart = false;
	public float m_DistanceAheadOfScreen = 20.0f;

	bool m_bActive;
	float m_NextSpawnX;
	Slope m_Slope;
	ISpawnerFactory[] m_Factories;

	public bool bActive
	{
		get { return m_bActive; }
		set { m_bActive = value; }
	}

	/// <summary>
	/// Starts spawning from the keypoint, in the slope's space.
	/// </summary>
	public void Reset(SlopeKeypoint keypoint)
	{
		m_Slope = GetComponentInParent<Slope>();
		m_Factories = GetComponentsInChildren<ISpawnerFactory>();
		m_NextSpawnX = keypoint.position.x;
		m_bActive = m_bActiveOnStart;
	}

	void Update()
	{
		if (!m_bActive || !m_Slope.bShowLayer || m_Factories.Length == 0)
			return;

		// Spawns never go before the first keypoint, which moves when a hidden slope is shown.
		m_NextSpawnX = Mathf.Max(m_NextSpawnX, m_Slope.Keypoints[0].position.x + 1.0f);

		float slopeX = m_Slope.transform.position.x;
		while (m_NextSpawnX + slopeX < GameCamera.Singleton.BoundScreenMaxX + m_DistanceAheadOfScreen)
		{
			ISpawnerFactory factory = PickFactory();
			m_NextSpawnX += factory.Spawn(MakeArgument(m_NextSpawnX)) ? factory.GetDistanceAfterSpawn() : 1.0f;
		}
	}

	ISpawnerFactory PickFactory()
	{
		int nbChances = 0;
		foreach (ISpawnerFactory factory in m_Factories)
		{
			nbChances += factory.NbChancesToBeSelected;
		}
		int chance = Random.Range(0, nbChances);
		foreach (ISpawnerFactory factory in m_Factories)
		{
			chance -= factory.NbChancesToBeSelected;
			if (chance < 0)
				return factory;
		}
		return m_Factories[m_Factories.Length - 1];
	}

	SpawnerFactoryArgument MakeArgument(float x)
	{
		float height = 0.0f;
		Vector2 direction = Vector2.right;
		// Searched from the start, since a restarted slope has a new list.
		int keypointIndex = 1;
		// Keypoints are made on demand until one lies past x.
		while (m_Slope.Keypoints[m_Slope.Keypoints.Count - 1].position.x < x)
		{
			m_Slope.generateKeypoints();
		}
		m_Slope.GetSlopeHeightDirection(x, ref keypointIndex, ref height, ref direction);

		SpawnerFactoryArgument spawnArg = new SpawnerFactoryArgument();
		spawnArg.slope = m_Slope;
		spawnArg.position = new Vector2(x, height);
		spawnArg.normalUp = new Vector2(-direction.y, direction.x);
		spawnArg.indexKeypoint = keypointIndex;
		spawnArg.keypointA = m_Slope.Keypoints[Mathf.Max(0, keypointIndex - 1)].position;
		spawnArg.keypointB = m_Slope.Keypoints[keypointIndex].position;
		return spawnArg;
	}
}
