using UnityEngine;

/// <summary>
/// Plays named particle effects; each effect is made once from its prefab and then moved and
/// replayed.
/// </summary>
public class EffectManager : MonoBehaviour
{
	static EffectManager s_Singleton = null;

	public ParticleSystem[] m_EffectPrefabs = new ParticleSystem[0];
	ParticleSystem[] m_Effects;

	public static EffectManager Singleton
	{
		get { return s_Singleton; }
	}

	void Awake()
	{
		s_Singleton = this;
		m_Effects = new ParticleSystem[m_EffectPrefabs.Length];
	}

	public void StartEffect(string name, Vector3 position, Quaternion rotation)
	{
		for (int i = 0; i < m_EffectPrefabs.Length; ++i)
		{
			if (m_EffectPrefabs[i].name != name)
				continue;

			if (m_Effects[i] == null)
			{
				m_Effects[i] = Instantiate(m_EffectPrefabs[i]);
				m_Effects[i].transform.parent = transform;
			}
			m_Effects[i].transform.position = position;
			m_Effects[i].transform.rotation = rotation;
			m_Effects[i].Play();
			return;
		}
		Debug.LogError("No effect named " + name);
	}
}
