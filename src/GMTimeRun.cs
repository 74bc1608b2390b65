using UnityEngine;

/// <summary>
/// Run against the clock: each new territory gives time back, and the run is over when none is
/// left. Achievements count only here.
/// </summary>
public class GMTimeRun : GameMode
{
	public float m_StartGameTime = 60.0f;

	float m_GameTimeLeft;

	/// <summary>
	/// A finished run gets no time back, even from a territory change that ends after it.
	/// </summary>
	public float GameTimeLeft
	{
		get { return m_GameTimeLeft; }
		set
		{
			if (eGameModeState != EGameModeState.Over)
				m_GameTimeLeft = value;
		}
	}

	public override string GetModeName()
	{
		return "TimeRun";
	}

	/// <summary>
	/// Share of the run's time already spent, from 0 to 1.
	/// </summary>
	public float GetPercentGameCompletion()
	{
		float total = TotalGameTime + m_GameTimeLeft;
		return total > 0.0f ? TotalGameTime / total : 0.0f;
	}

	public override void ResetMode()
	{
		base.ResetMode();
		m_GameTimeLeft = m_StartGameTime;
	}

	public override void ReadyToStart()
	{
		base.ReadyToStart();
		GameAchievementManager.Instance().StartNewGameplay();
	}

	protected override void Update()
	{
		base.Update();
		if (!IsRunning())
			return;

		m_GameTimeLeft -= Time.deltaTime;
		if (m_GameTimeLeft <= 0.0f)
		{
			m_GameTimeLeft = 0.0f;
			GameOver();
		}
	}

	void GameOver()
	{
		Game.Instance().bListenToPlayerInput = false;
		GameMusic.Instance().PauseGame();
		// The shuttle stops where it is, so the finished run takes no more territory.
		ShuttlePlayerController.Instance().Pause(EControllerPauseReason.GameOver);
		ShuttlePlayerController.Instance().GameOver();

		// The goals unlocked in this run are the unlocked ones with no step left.
		GameAchievementManager achievementManager = GameAchievementManager.Instance();
		foreach (GameAchievement achievement in achievementManager.ActiveAchievements)
		{
			if (achievement.State == EGameAchievementState.UNLOCKED && !achievement.IsIncremental())
			{
				achievement.ShowAchievement();
			}
		}
		if (achievementManager.LevelUp())
		{
			achievementManager.Unlock(EGameAchievement.LevelUp);
			achievementManager.ShowAchievement(EGameAchievement.LevelUp);
		}
		achievementManager.SaveLevel();
		// From here on no goal unlocks: the run is over.
		eGameModeState = EGameModeState.Over;
	}
}
