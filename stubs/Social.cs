// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms, .GameCenter): a local sign-in, achievement and leaderboard service answering asynchronously; no network.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform s_Active;

		/// The platform in use: the local one until another (PlayGamesPlatform.Activate) takes over.
		public static ISocialPlatform Active
		{
			get { return s_Active ?? (s_Active = new Local()); }
			set { s_Active = value; }
		}

		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Active.ReportProgress(achievementID, progress, callback);
		}

		public static ILeaderboard CreateLeaderboard()
		{
			return Active.CreateLeaderboard();
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public enum TimeScope { Today }
	public enum UserScope { Global }

	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface IScore
	{
		string userID { get; }
		long value { get; }
		int rank { get; }
	}

	public interface ILeaderboard
	{
		string id { get; set; }
		TimeScope timeScope { get; set; }
		UserScope userScope { get; set; }
		uint maxRange { get; }
		IScore localUserScore { get; }
		void LoadScores(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		ILeaderboard CreateLeaderboard();
	}

	/// A score the service holds: the player, the value, and how many days ago it was made.
	public class HeldScore
	{
		public string player;
		public long value;
		public int daysAgo;

		public HeldScore(string player, long value, int daysAgo = 0)
		{
			this.player = player;
			this.value = value;
			this.daysAgo = daysAgo;
		}
	}

	/// The service behind every platform (host side): one local player, the progress reported, the
	/// scores held. Answers come AnswerDelay seconds of game time later (Engine.Defer).
	public static class SocialService
	{
		public const float AnswerDelay = 0.5f;
		/// Offline: sign-in, reports and loads answer false. Starts from SOCIAL_OFFLINE=1.
		public static bool Offline = IsOfflineByEnvironment();
		/// The local player's name, matched against the held scores.
		public static string PlayerName = "LocalPlayer";
		/// Progress reported per achievement id (the highest reported; an unlock is never undone).
		public static readonly Dictionary<string, double> Progress = new Dictionary<string, double>();
		/// The scores of every player (a test fills it).
		public static readonly List<HeldScore> Scores = new List<HeldScore>();
		internal static readonly LocalUser User = new LocalUser();

		static bool IsOfflineByEnvironment()
		{
			return Environment.GetEnvironmentVariable("SOCIAL_OFFLINE") == "1";
		}

		/// Signed out, no progress or scores, offline as the environment says, the local platform active.
		public static void Reset()
		{
			Offline = IsOfflineByEnvironment();
			PlayerName = "LocalPlayer";
			Progress.Clear();
			Scores.Clear();
			User.m_bAuthenticated = false;
			Social.Active = null;
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			bool l_bOk = !Offline && User.authenticated && !string.IsNullOrEmpty(achievementID);
			if(l_bOk)
			{
				double l_Old;
				Progress[achievementID] = Progress.TryGetValue(achievementID, out l_Old) ? Math.Max(l_Old, progress) : progress;
				Debug.Log("[Social] ReportProgress " + achievementID + " " + progress.ToString(CultureInfo.InvariantCulture));
			}
			Answer(callback, () => l_bOk);
		}

		internal static void Answer(Action<bool> callback, Func<bool> outcome)
		{
			Engine.Defer(() => {
				bool l_bResult = outcome();
				if(callback != null)
					callback(l_bResult);
			}, AnswerDelay);
		}
	}

	public class LocalUser : ILocalUser
	{
		internal bool m_bAuthenticated;

		public bool authenticated { get { return m_bAuthenticated; } }

		/// Signs the local player in; fails while offline.
		public void Authenticate(Action<bool> callback)
		{
			SocialService.Answer(callback, () => m_bAuthenticated = m_bAuthenticated || !SocialService.Offline);
		}
	}

	public class Score : IScore
	{
		public string userID { get; internal set; }
		public long value { get; internal set; }
		public int rank { get; internal set; }
	}

	/// Ranks today's held scores when loaded: each player's best, rank 1 the highest (ties share a rank).
	public class Leaderboard : ILeaderboard
	{
		public string id { get; set; }
		public TimeScope timeScope { get; set; }
		public UserScope userScope { get; set; }
		public uint maxRange { get; private set; }
		public IScore localUserScore { get; private set; }

		public void LoadScores(Action<bool> callback)
		{
			SocialService.Answer(callback, () => {
				if(SocialService.Offline || !SocialService.User.authenticated)
					return false;
				List<KeyValuePair<string, long>> l_Best = SocialService.Scores
					.Where(s => s.daysAgo < 1) // Today
					.GroupBy(s => s.player)
					.Select(g => new KeyValuePair<string, long>(g.Key, g.Max(s => s.value)))
					.OrderByDescending(p => p.Value).ToList();
				IScore[] l_Scores = l_Best.Select(p => (IScore)new Score { userID = p.Key, value = p.Value, rank = 1 + l_Best.Count(o => o.Value > p.Value) }).ToArray();
				maxRange = (uint)l_Scores.Length;
				localUserScore = l_Scores.FirstOrDefault(s => s.userID == SocialService.PlayerName);
				return true;
			});
		}
	}

	/// The platform of Unity's own: everything through the SocialService.
	public class Local : ISocialPlatform
	{
		public ILocalUser localUser { get { return SocialService.User; } }

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			SocialService.ReportProgress(achievementID, progress, callback);
		}

		public ILeaderboard CreateLeaderboard()
		{
			return new Leaderboard();
		}
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	/// The iOS platform: here the same local service.
	public class GameCenterPlatform : Local
	{
	}
}
