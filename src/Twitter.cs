/*
 * Opens a prefilled tweet in the browser. A press builds a message from the player's territory
 * count and last score, logs an analytics event with both values, and opens the tweet page with
 * the text and language escaped into the query string. The button listener is added on enable and
 * removed on disable.
 */
using UnityEngine;

using UnityEngine.UI;

using UnityEngine.Analytics;
using System.Collections.Generic;

public class Twitter : MonoBehaviour 
{
	private const string TWITTER_ADDRESS = "http://twitter.com/intent/tweet";
	private const string TWEET_LANGUAGE = "en";

	void OnEnable()
	{
		GetComponent<Button>().onClick.AddListener(new UnityEngine.Events.UnityAction(OnPress));
	}
	
	void OnDisable()
	{
		GetComponent<Button>().onClick.RemoveListener(new UnityEngine.Events.UnityAction(OnPress));
	}

	public void OnPress()
	{
		int nbLevels = ShuttlePlayerController.Instance().Pawn.NbLevels;
		int score = ScoreManager.Singleton.LastScore();
		string textToDisplay = "I reached territory " + nbLevels + " with " + score + " points. #skywolf";

		string settings_Level = "Level_" + nbLevels;
		string settings_Btn = "Btn_" + GameModeManager.Singleton.CurrentGameMode.GetModeName() + "_Twitter";
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("Level", settings_Level);
		dict.Add("Score", score);
		Analytics.CustomEvent(settings_Btn, dict);

		// EscapeURL keeps the spaces and the # in the message from breaking the query string.
		Application.OpenURL(TWITTER_ADDRESS + "?text=" + WWW.EscapeURL(textToDisplay)+"&lang=" + WWW.EscapeURL(TWEET_LANGUAGE));
	}
}
