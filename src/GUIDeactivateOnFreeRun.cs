/*
 * Hides its object from the start whenever the current game mode is an infinite run.
 */
using UnityEngine;

public class GUIDeactivateOnFreeRun : MonoBehaviour
{
	void Start ()
	{
		if(GameModeManager.Singleton.CurrentGameMode is GMInfiniteRun)
		{
			gameObject.SetActive(false);
		}
	}
}
