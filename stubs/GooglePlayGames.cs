// Stand-in for Google Play Games (GooglePlayGames): the sign-in and achievement platform, served by the local social service of Social.cs.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		/// Logs the platform's calls ("[PlayGames] ...") when set.
		public static bool DebugLogEnabled = false;
		static readonly PlayGamesPlatform s_Instance = new PlayGamesPlatform();

		/// Makes this the active platform: Social.* goes through it.
		public static PlayGamesPlatform Activate()
		{
			Social.Active = s_Instance;
			DebugLog("activated");
			return s_Instance;
		}

		public ILocalUser localUser { get { return SocialService.User; } }

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			DebugLog("ReportProgress " + achievementID);
			SocialService.ReportProgress(achievementID, progress, callback);
		}

		public ILeaderboard CreateLeaderboard()
		{
			return new Leaderboard();
		}

		static void DebugLog(string message)
		{
			if(DebugLogEnabled)
				Debug.Log("[PlayGames] " + message);
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	// Named by the game's usings only.
	public enum DataSource { }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
	// Named by the game's usings only.
	public class Participant
	{
	}
}
