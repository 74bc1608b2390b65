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

	// The score goals and the points their descriptions name.
	static readonly EGameAchievement[] s_ScoreAchievements = { EGameAchievement.Score300T1, EGameAchievement.Score4000Points, EGameAchievement.Score6000Points, EGameAchievement.Score17500Points };
	static readonly float[] s_ScoreAchievementPoints = { 1500.0f, 4000.0f, 6000.0f, 17500.0f };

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
	/// Adds the points times the multiplier and returns what was added; a score goal unlocks when
	/// the total reaches its points.
	/// </summary>
	public float AddScoreAndMultiply(float score)
	{
		float added = score * m_ScoreMultiplier;
		m_Score += added;
		for (int i = 0; i < s_ScoreAchievements.Length; ++i)
		{
			if (m_Score >= s_ScoreAchievementPoints[i] && m_Score - added < s_ScoreAchievementPoints[i])
				GameAchievementManager.Instance().Unlock(s_ScoreAchievements[i]);
		}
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
