/*
 * Checks the social sign-in, the reporting of goal progress, the rank line on the title screen,
 * the Twitter share button and the shop purchase. These run against SocialService's held scores,
 * its progress map and its Offline switch, and against the Analytics and Billing hooks. Most
 * checks read TestGame.Log through Count, or read the RankText label through Rank. Both are looked
 * up again on every use.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Xunit;

public class SocialTests
{
	static string Rank => GameObject.Find("RankText").GetComponent<Text>().text;

	/// <summary>
	/// EndsWith lets the check ignore whatever prefix the log puts before a line.
	/// </summary>
	static int Count(string line) => TestGame.Log.Count(entry => entry.EndsWith(line));

	[Fact]
	public void SignsInOnceThenReportsRevealedAndUnlockedGoalsWithAnOnlineId()
	{
		TestGame.Boot(1);
		// Saved in pairs: for goal slot i, saved[2i] goes to ActiveAchievement(i+1) and
		// saved[2i+1] to its Unlocked flag, so slot 1 gets 3 with flag 1. A second boot keeping
		// the prefs loads them.
		int[] saved = { 3, 1, 4, 1, 5, 0 };
		for (int i = 0; i < 3; ++i)
		{
			PlayerPrefs.SetInt("ActiveAchievement" + (i + 1), saved[2 * i]);
			PlayerPrefs.SetInt("ActiveAchievement" + (i + 1) + "Unlocked", saved[2 * i + 1]);
		}
		PlayerPrefs.SetInt("AchievementVersion", 26);
		PlayerPrefs.Save();
		TestGame.Boot(1, bKeepPrefs: true);
		// A run started before the sign-in ends resets the goals' steps; the unlock is still reported.
		GameModeManager.Singleton.GoToTimeRun();
		Assert.True(TestGame.PlayUntil(() => GameModeManager.Singleton.CurrentGameMode.eGameModeState == EGameModeState.Running, 0.4f));

		SocialSignIn signIn = SocialSignIn.Instance();
		// The sign-in is already under way from the boot. Calling StartLogin again while it runs
		// logs no second authenticating line.
		Assert.True(signIn.IsLogingIn());
		signIn.StartLogin();
		Assert.True(TestGame.RunUntil(() => !signIn.IsLogingIn(), 2.0f));
		Assert.True(Social.localUser.authenticated);
		Assert.Equal(1, PlayerPrefs.GetInt("SocialG"));
		// Once signed in, the unlocked goal is reported at 100 and the other two at 0.
		Assert.Equal(new Dictionary<string, double> { ["ACHIEVEMENT_ID_DO_CLOUD_TOUCH"] = 100.0, ["ACHIEVEMENT_ID_STAY_5S_IN_FEVER_MODE"] = 0.0, ["ACHIEVEMENT_ID_LEVEL_UP"] = 0.0 }, SocialService.Progress);

		signIn.StartLogin();
		Engine.Run(1.0f);
		Assert.False(signIn.IsLogingIn());
		Assert.Equal(1, Count("[Social] user authenticating"));
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void RankTextTellsTodaysShareOfThePack()
	{
		TestGame.Boot(2);
		// Only today's scores (0 days ago) count: A 500, B 400, LocalPlayer 300, C 100. The player
		// is third of four, which is the top 75%. The player's 900 from two days ago and D's 800
		// from one day ago are ignored.
		foreach (var (player, value, days) in new[] { ("A", 500, 0), ("B", 400, 0), ("LocalPlayer", 300, 0), ("LocalPlayer", 900, 2), ("C", 100, 0), ("D", 800, 1) })
			SocialService.Scores.Add(new HeldScore(player, value, days));
		Engine.Frame();
		Assert.Equal("Connecting to the pack...", Rank);
		Assert.True(TestGame.RunUntil(() => Rank.StartsWith("Today"), 2.0f));
		Assert.Equal("Today: top 75% of the pack with 300 points.", Rank);
		Assert.Equal(1, Count("RankFinder: loading scores"));
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void RankIsClampedToOnePercentAndNoScoreTodayGetsTheWelcome()
	{
		TestGame.Boot(3);
		SocialService.Scores.Add(new HeldScore("LocalPlayer", 5000));
		for (int i = 0; i < 300; ++i)
			SocialService.Scores.Add(new HeldScore("P" + i, i));
		Assert.True(TestGame.RunUntil(() => Rank.StartsWith("Today"), 2.0f));
		// The player is first of 301 today, about 0.33%, and the line shows the 1% floor.
		Assert.Equal("Today: top 1% of the pack with 5000 points.", Rank);

		RankFinder finder = GameObject.Find("RankText").GetComponent<RankFinder>();
		int authenticating = Count("RankFinder: user authenticating");
		// Once the player's only score is a day old, the line shows the welcome text. An empty
		// score list gives the same text. Reloading does not sign in again.
		SocialService.Scores[0].daysAgo = 1;
		finder.LoadScores();
		Engine.Frame();
		Assert.Equal("Finding your rank in the pack...", Rank);
		Engine.Run(0.6f);
		Assert.Equal("Hello young cub, how far can you run today?", Rank);
		SocialService.Scores.Clear();
		finder.LoadScores();
		Engine.Run(0.6f);
		Assert.Equal("Hello young cub, how far can you run today?", Rank);
		Assert.Equal(authenticating, Count("RankFinder: user authenticating"));
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void OfflineAnswersGoOnlineAndAFailedSignInCanBeRetried()
	{
		TestGame.Boot(4);
		SocialService.Offline = true;
		Engine.Run(1.5f);
		Assert.Equal("Go online to see your rank in the pack.", Rank);
		SocialSignIn signIn = SocialSignIn.Instance();
		Assert.False(signIn.IsLogingIn());
		Assert.False(Social.localUser.authenticated);
		Assert.False(PlayerPrefs.HasKey("SocialG"));
		Assert.Empty(SocialService.Progress);

		SocialService.Offline = false;
		signIn.StartLogin();
		Engine.Run(1.0f);
		Assert.True(Social.localUser.authenticated);
		Assert.Equal(0.0, SocialService.Progress["ACHIEVEMENT_ID_REACH_TERRITORY_2"]);
		// Two authenticating lines: one from the sign-in that failed while offline and one from
		// the retry.
		Assert.Equal(2, Count("[Social] user authenticating"));

		SocialService.Offline = true;
		GameObject.Find("RankText").GetComponent<RankFinder>().LoadScores();
		Engine.Run(0.6f);
		Assert.Equal("Go online to see your rank in the pack.", Rank);
		Assert.Equal(1, Count("RankFinder: load scores FAILED"));
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void TwitterButtonLogsItsEventAndOpensTheEscapedTweet()
	{
		TestGame.Boot(5);
		GameModeManager.Singleton.GoToTimeRun();
		Engine.Run(0.5f);
		TestGame.PlayUntil(() => false, 4.0f);
		int score = ScoreManager.Singleton.LastScore();
		Assert.True(score > 0);

		TestGame.Click("TwitterBtn");
		// The tweet text is URL-escaped, with spaces as + and # as %23.
		Assert.StartsWith("http://twitter.com/intent/tweet?text=I+reached+territory+1+with+" + score + "+points.+%23", Application.LastOpenedURL);
		var (name, data) = Analytics.Events.Last();
		Assert.Equal("Btn_TimeRun_Twitter", name);
		Assert.Equal(new Dictionary<string, object> { ["Level"] = "Level_1", ["Score"] = score }, data);

		GameObject button = GameObject.Find("TwitterBtn");
		// Deactivating and reactivating the button must not add a second click handler: one click
		// still logs exactly one event.
		button.SetActive(false);
		button.SetActive(true);
		int events = Analytics.Events.Count;
		TestGame.Click("TwitterBtn");
		Assert.Equal(events + 1, Analytics.Events.Count);
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void ShopPurchaseFailsUnpaidAndSucceedsOncePaid()
	{
		TestGame.Boot(6);
		Engine.Run(0.1f);
		TestGame.Click("ShopBtn");
		Engine.Run(0.6f);
		Assert.Equal(1, Count("[Shop] purchase failed: full_game"));

		// Once the product is marked paid, the same button succeeds, and no further failure is
		// logged.
		Billing.Store.SetPaidForTest("full_game");
		TestGame.Click("ShopBtn");
		Engine.Run(0.6f);
		Assert.Equal(1, Count("[Shop] purchase succeeded: full_game"));
		Assert.Equal(1, Count("[Shop] purchase failed: full_game"));
		Assert.Empty(TestGame.Errors());
	}
}
