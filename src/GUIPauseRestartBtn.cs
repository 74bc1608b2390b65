/*
 * Restarts the current run. It resumes music and sends the same kind of analytics event as the
 * menu button, with Restart in the name, then calls the GoTo method that matches the mode's type.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class GUIPauseRestartBtn : MonoBehaviour
{
	public void OnPress()
	{
		GameMusic.Instance().ResumeGame();

		if(GameModeManager.Singleton.CurrentGameMode.eGameModeState == EGameModeState.Over)
		{
			string settings_Btn = "Btn_" + GameModeManager.Singleton.CurrentGameMode.GetModeName() + "_GameOver_Restart";
			Analytics.CustomEvent(settings_Btn, new System.Collections.Generic.Dictionary<string, object>());
		}
		else
		{
			string settings_Level = "Level_" + ShuttlePlayerController.Instance().Pawn.NbLevels;
			string settings_Btn = "Btn_" + GameModeManager.Singleton.CurrentGameMode.GetModeName() + "_Pause_Restart";
			var dict = new System.Collections.Generic.Dictionary<string, object>();
			dict.Add("Level", settings_Level);
			dict.Add("Time", GameModeManager.Singleton.CurrentGameMode.TotalGameTime);
			Analytics.CustomEvent(settings_Btn, dict);
		}

		// The mode is checked by its concrete type, so a mode that matches none of the three
		// branches is not restarted.
		if(GameModeManager.Singleton.CurrentGameMode is GMTimeRun)
		{
			GameModeManager.Singleton.GoToTimeRun();
		}
		else if(GameModeManager.Singleton.CurrentGameMode is GMInfiniteRun)
		{
			GameModeManager.Singleton.GoToInfiniteRun();
		}
		else if(GameModeManager.Singleton.CurrentGameMode is GMTuto)
		{
			GameModeManager.Singleton.GoToTuto();
		}
	}
}
