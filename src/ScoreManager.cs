using UnityEngine;

/// <summary>
/// Score of the run. Points are multiplied by the current multiplier, which starts from the
/// achievement level's and rises during fever.
/// </summary>
public class ScoreManager : MonoBehaviour
{
	static ScoreManager s_Singleton = null;

	float m_Score = 0.0f;
	float m_ScoreMultiplier = 1.0f;

	public static ScoreManager Singleton
	{
		get { return s_Singleton; }
	}

	void Awake()
	{
		s_Singleton = this;
	}

	void Start()
	{
		m_ScoreMultiplier = GameAchievementManager.Instance().GetScoreMultiplier();
	}

	/// <summary>
	/// Adds the points times the multiplier and returns what was added.
	/// </summary>
	public float AddScoreAndMultiply(float score)
	{
		float added = score * m_ScoreMultiplier;
		m_Score += added;
		return added;
	}

	public void AddToScoreMultiplier(float delta)
	{
		m_ScoreMultiplier += delta;
	}

	public float ScoreMultiplier
	{
		get { return m_ScoreMultiplier; }
	}

	public int LastScore()
	{
		return Mathf.RoundToInt(m_Score);
	}
}
