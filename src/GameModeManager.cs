using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Holds the game modes and the current one; going to a mode resets it and loads its scene.
/// </summary>
public class GameModeManager : MonoBehaviour
{
	static GameModeManager s_Singleton = null;

	public GMMenuRun m_GMMenuRun;
	public GMTimeRun m_GMTimeRun;
	public GMInfiniteRun m_GMInfiniteRun;
	public GMTuto m_GMTuto;

	GameMode m_CurrentGameMode;

	public static GameModeManager Singleton
	{
		get { return s_Singleton; }
	}

	public GameMode CurrentGameMode
	{
		get { return m_CurrentGameMode; }
	}

	void Awake()
	{
		s_Singleton = this;
	}

	public void GoToMenu()
	{
		GoToGameMode(m_GMMenuRun);
	}

	public void GoToTimeRun()
	{
		GoToGameMode(m_GMTimeRun);
	}

	public void GoToInfiniteRun()
	{
		GoToGameMode(m_GMInfiniteRun);
	}

	public void GoToTuto()
	{
		GoToGameMode(m_GMTuto);
	}

	void GoToGameMode(GameMode gameMode)
	{
		m_CurrentGameMode = gameMode;
		gameMode.ResetMode();
		// Input waits for the next run's start.
		Game.Instance().bListenToPlayerInput = false;
		SceneManager.LoadScene(gameMode.m_SceneName);
	}
}
