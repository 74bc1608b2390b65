// Stand-in for Google Play Games (GooglePlayGames): the sign-in and achievement platform, served by the local social service of Social.cs.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : Local
	{
		public static bool DebugLogEnabled = false;
		static readonly PlayGamesPlatform s_Instance = new PlayGamesPlatform();

		/// Makes this the active platform: Social.* goes through it.
		public static PlayGamesPlatform Activate()
		{
			Social.Active = s_Instance;
			return s_Instance;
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
