using UnityEngine;

public enum EGameModeState
{
	WaitForStart,
	Running,
	Over,
}

/// <summary>
/// A way to play a run. Only the current mode of the GameModeManager counts its time.
/// </summary>
public abstract class GameMode : MonoBehaviour
{
	public string m_SceneName;

	EGameModeState m_eGameModeState = EGameModeState.WaitForStart;
	float m_TotalGameTime;

	public EGameModeState eGameModeState
	{
		get { return m_eGameModeState; }
		protected set { m_eGameModeState = value; }
	}

	/// <summary>
	/// Time run since ReadyToStart.
	/// </summary>
	public float TotalGameTime
	{
		get { return m_TotalGameTime; }
	}

	/// <summary>
	/// Goes into the analytics event names.
	/// </summary>
	public abstract string GetModeName();

	public virtual void ResetMode()
	{
		m_eGameModeState = EGameModeState.WaitForStart;
		m_TotalGameTime = 0.0f;
	}

	/// <summary>
	/// Starts the run once the shuttle may go: the controller's start wait is cleared, input is
	/// listened to, and the slope and the controller start their gameplay.
	/// </summary>
	public virtual void ReadyToStart()
	{
		m_eGameModeState = EGameModeState.Running;
		Game.Instance().bListenToPlayerInput = true;

		ShuttlePlayerController controller = ShuttlePlayerController.Instance();
		controller.Unpause(EControllerPauseReason.WaitForPlayerStart);
		Slope.InstanceMainSlope().StartGameplay();
		controller.StartGameplay();
	}

	protected bool IsRunning()
	{
		return GameModeManager.Singleton.CurrentGameMode == this && m_eGameModeState == EGameModeState.Running;
	}

	protected virtual void Update()
	{
		if (IsRunning())
		{
			m_TotalGameTime += Time.deltaTime;
		}
	}
}
