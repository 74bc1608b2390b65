/*
 * Leaves a run for the menu. It restarts music, sends an analytics event named after the game mode
 * and whether the run was over or paused, then calls GoToMenu.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class GUIPauseMenuBtn : MonoBehaviour
{
	public void OnPress()
	{
		// With the default argument, music restarts only if no flat-level pause is latched in
		// GameMusic.
		GameMusic.Instance().ResumeGame();

		if(GameModeManager.Singleton.CurrentGameMode.eGameModeState == EGameModeState.Over)
		{
			string settings_Btn = "Btn_" + GameModeManager.Singleton.CurrentGameMode.GetModeName() + "_GameOver_ToMenu";
			Analytics.CustomEvent(settings_Btn, new System.Collections.Generic.Dictionary<string, object>());
		}
		else
		{
			// A paused run also reports its level and total game time; for example, NbLevels 3
			// gives "Level_3".
			string settings_Level = "Level_" + ShuttlePlayerController.Instance().Pawn.NbLevels;
			string settings_Btn = "Btn_" + GameModeManager.Singleton.CurrentGameMode.GetModeName() + "_Pause_ToMenu";
			var dict = new System.Collections.Generic.Dictionary<string, object>();
			dict.Add("Level", settings_Level);
			dict.Add("Time", GameModeManager.Singleton.CurrentGameMode.TotalGameTime);
			Analytics.CustomEvent(settings_Btn, dict);
		}

		GameModeManager.Singleton.GoToMenu();
	}
}
