/*
 * Signs the player in through Google Play Games once at Awake. StartLogin can be called again; it
 * returns early while a sign-in is in progress or after one has succeeded. On success it records
 * the sign-in in PlayerPrefs and tells GameAchievementManager, if one is registered, to update
 * online.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;

public class SocialSignIn : MonoBehaviour 
{
	private static SocialSignIn s_Instance;

	/// <summary>
	/// True from just before Authenticate until its callback runs, so sign-in attempts cannot
	/// overlap.
	/// </summary>
	private bool m_bLogingIn = false;

	public static SocialSignIn Instance()
	{
		return s_Instance;
	}

	void Awake()
	{
		s_Instance = this;
		StartLogin();
	}

	public void StartLogin()
	{
		if(IsLogingIn())
		{
			return;
		}

		// Already signed in
		if(Social.localUser.authenticated)
		{
			return;
		}

		OnStartLogingIn();

		// Activate the Google Play Games platform
		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;
		GooglePlayGames.PlayGamesPlatform.Activate();

		Debug.Log ("[Social] user authenticating");
		Social.localUser.Authenticate((bool bSuccess) => {
			if (bSuccess)
			{
				Debug.Log ("[Social] user authenticated");
				PlayerPrefs.SetInt("SocialG", 1); 

				// Skipped when no achievement manager instance is registered.
				if(GameAchievementManager.Instance() != null)
				{
					GameAchievementManager.Instance().UpdateOnline();
				}
			} 
			else
			{
				Debug.Log ("[Social] user authentication failed");
			}

			// Runs after a failure too, so a later StartLogin can retry.
			OnStopLogingIn();
		});
	}

	void OnStartLogingIn()
	{
		m_bLogingIn = true;
	}

	void OnStopLogingIn()
	{
		m_bLogingIn = false;
	}

	public bool IsLogingIn()
	{
		return m_bLogingIn;
	}
}
