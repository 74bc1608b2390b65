/*
 * Drives the achievement goals through booted test games and checks goal states, the top-right
 * prompt, end-of-run popups, saved preferences and level-ups. The shared helpers read the
 * manager's active goals and the prompt text. EndRunAndCollectPopups forces a time run to end and
 * records each popup in the order it appears. Tests of persistence boot again with bKeepPrefs, so
 * the next start loads what was saved on pause or quit. Other tests set the level directly with
 * LevelUp. Every test ends by asserting that no errors were logged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Xunit;

public class AchievementTests
{
	static GameAchievementManager Manager => GameAchievementManager.Instance();

	/// <summary>
	/// The prompt text array is indexed by the TopRight enum value cast to int. An unlocked goal's
	/// description shows there wrapped in &lt;s&gt; tags.
	/// </summary>
	static TextMeshProUGUI TopRight => GUIPrompt.Instance().m_Texts[(int)EGUIPromptType.TopRight];

	static EGameAchievementState State(int index) => Manager.ActiveAchievements[index].State;

	/// <summary>
	/// Calls the manager once per time, so a step-counted goal such as Collect20Stars can be
	/// advanced by a count in one call.
	/// </summary>
	static void Unlock(EGameAchievement achievement, int times = 1)
	{
		for (int i = 0; i < times; ++i)
			Manager.Unlock(achievement);
	}

	/// <summary>
	/// Sets 0.05 s of time left so the run ends within a few frames, then polls every frame for the
	/// full seconds, because the predicate always returns false. A text is recorded only while it
	/// is enabled and differs from the last one recorded. A popup shown over many frames therefore
	/// counts once, and two identical popups in a row would merge into one.
	/// </summary>
	static List<string> EndRunAndCollectPopups(float seconds)
	{
		((GMTimeRun)GameModeManager.Singleton.CurrentGameMode).GameTimeLeft = 0.05f;
		List<string> popups = new List<string>();
		TestGame.RunUntil(() =>
		{
			Text text = GUIAchievementUnlocked.Instance().m_Text;
			if (text.enabled && (popups.Count == 0 || popups[popups.Count - 1] != text.text))
				popups.Add(text.text);
			return false;
		}, seconds);
		Assert.Equal(EGameModeState.Over, GameModeManager.Singleton.CurrentGameMode.eGameModeState);
		return popups;
	}

	/// <summary>
	/// Boots with seed 1 and keeps prefs, so the game reads the achievement data that the previous
	/// session saved.
	/// </summary>
	static void NextStart()
	{
		TestGame.Boot(1, bKeepPrefs: true);
	}

	[Fact]
	public void TimeRunUnlocksTerritory2WithPromptPopsItUpAtTheEndAndTheNextStartKeepsIt()
	{
		TestGame.Boot(3);
		GameModeManager.Singleton.GoToTimeRun();
		TestGame.StartRun();
		string prompt = null;
		// Plays in 0.5 s slices, at most 120 of them (60 s), and stops once goal 0 unlocks. prompt
		// keeps the last text seen while the prompt was enabled.
		for (int i = 0; i < 120 && State(0) != EGameAchievementState.UNLOCKED; ++i)
		{
			TestGame.PlayUntil(() => false, 0.5f);
			if (TopRight.enabled)
				prompt = TopRight.text;
		}

		Assert.Equal(EGameAchievementState.UNLOCKED, State(0));
		// The unlock coincides with the pawn reaching its second level.
		Assert.Equal(2, ShuttlePlayerController.Instance().Pawn.NbLevels);
		Assert.Equal("<s> Reach territory 2 </s>", prompt);
		Assert.Contains("Reach territory 2", EndRunAndCollectPopups(3.0f));
		Assert.Empty(TestGame.Errors());

		// A fresh boot that keeps prefs must still list ReachT2 as unlocked.
		TestGame.Boot(3, bKeepPrefs: true);
		Assert.Equal(EGameAchievement.ReachT2, Manager.ActiveAchievements[0].Name);
		Assert.Equal(EGameAchievementState.UNLOCKED, State(0));
	}

	[Fact]
	public void OnlyATimeRunUnlocksARevealedGoalAfterAllItsStepsInOneRun()
	{
		TestGame.Boot();
		// Unlocks right after boot and during an infinite run leave the goal REVEALED.
		Unlock(EGameAchievement.ReachT2);
		Assert.Equal(EGameAchievementState.REVEALED, State(0));
		GameModeManager.Singleton.GoToInfiniteRun();
		Engine.Run(0.5f);
		Unlock(EGameAchievement.ReachT2);
		Assert.Equal(EGameAchievementState.REVEALED, State(0));

		GameModeManager.Singleton.GoToTimeRun();
		Engine.Frame();
		Unlock(EGameAchievement.ReachT3);
		Unlock(EGameAchievement.Collect20Stars, 19);
		// The 19 steps taken before StartRun leave 1 to go. Starting the run puts NbSteps back at
		// 20, so all 20 steps must come within one run.
		Assert.Equal(1, Manager.ActiveAchievements[2].NbSteps);
		GameModeManager.Singleton.GoToTimeRun();
		TestGame.StartRun();
		Assert.Equal(20, Manager.ActiveAchievements[2].NbSteps);

		Unlock(EGameAchievement.Collect20Stars, 19);
		Assert.Equal(EGameAchievementState.REVEALED, State(2));
		Unlock(EGameAchievement.Collect20Stars);
		Assert.Equal(EGameAchievementState.UNLOCKED, State(2));
		Assert.True(TopRight.enabled);
		Assert.Equal("<s> Collect 20 stars </s>", TopRight.text);
		// Revealing a goal that is already unlocked does not move it back to REVEALED.
		Manager.Reveal(EGameAchievement.Collect20Stars);
		Assert.Equal(EGameAchievementState.UNLOCKED, State(2));

		Assert.Equal(new[] { "Collect 20 stars" }, EndRunAndCollectPopups(3.0f));
		// A territory change that ends after the run is over unlocks nothing and gives no time back.
		ShuttlePlayerController.Instance().OnLevelChange(ELevel.ProceduralSimple);
		Assert.Equal(2, ShuttlePlayerController.Instance().Pawn.NbLevels);
		Assert.Equal(EGameAchievementState.REVEALED, State(0));
		Assert.Equal(0.0f, ((GMTimeRun)GameModeManager.Singleton.CurrentGameMode).GameTimeLeft);
		// An explicit LevelUp returns true even after the run is over, and the first goal of the
		// new set starts REVEALED.
		Assert.True(Manager.LevelUp(2));
		Assert.Equal(EGameAchievementState.REVEALED, State(0));
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void AScoreGoalUnlocksWhenTheRunsTotalReachesItsPoints()
	{
		TestGame.Boot();
		// Level 3 gives a run-start multiplier of 14 and a 1500-point score goal in slot 0.
		Assert.True(Manager.LevelUp(3));
		GameModeManager.Singleton.GoToTimeRun();
		TestGame.StartRun();
		Assert.Equal(14.0f, ScoreManager.Singleton.ScoreMultiplier);
		// 107 × 14 = 1498, short of 1500, so the goal stays revealed. Adding 1 × 14 brings the
		// total to 1512 and unlocks it.
		ScoreManager.Singleton.AddScoreAndMultiply(107.0f);
		Assert.Equal(EGameAchievementState.REVEALED, State(0));
		ScoreManager.Singleton.AddScoreAndMultiply(1.0f);
		Assert.Equal(EGameAchievementState.UNLOCKED, State(0));
		Assert.Equal("<s> Score 1500 points </s>", TopRight.text);
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void PauseAndQuitSaveTheLevelThatTheNextStartOfTheSameVersionLoads()
	{
		TestGame.Boot();
		GameModeManager.Singleton.GoToTimeRun();
		TestGame.StartRun();
		// Only Sweep7 unlocks before the pause, so the next start must restore exactly that state.
		Unlock(EGameAchievement.Sweep7);
		Engine.SendToAll("OnApplicationPause");

		NextStart();
		Assert.Equal(new[] { EGameAchievement.ReachT2, EGameAchievement.Sweep7, EGameAchievement.Collect20Stars }, Manager.ActiveAchievements.ConvertAll(a => a.Name));
		Assert.Equal(new[] { EGameAchievementState.REVEALED, EGameAchievementState.UNLOCKED, EGameAchievementState.REVEALED }, Manager.ActiveAchievements.ConvertAll(a => a.State));

		GameModeManager.Singleton.GoToTimeRun();
		TestGame.StartRun();
		// With all three level-1 goals unlocked, the quit saves level 2 and its fresh set of
		// revealed goals.
		Unlock(EGameAchievement.ReachT2);
		Unlock(EGameAchievement.Collect20Stars, 20);
		Engine.SendToAll("OnApplicationQuit");
		NextStart();
		Assert.Equal(2, Manager.GetLevel());
		Assert.Equal(new[] { EGameAchievement.ReachT3, EGameAchievement.TouchTheClouds, EGameAchievement.Fever5s }, Manager.ActiveAchievements.ConvertAll(a => a.Name));
		Assert.All(Manager.ActiveAchievements, a => Assert.Equal(EGameAchievementState.REVEALED, a.State));

		Engine.SendToAll("OnApplicationQuit");
		// A stored AchievementVersion that does not match makes the next start log the mismatch
		// and fall back to the level-1 goals.
		PlayerPrefs.SetInt("AchievementVersion", 25);
		PlayerPrefs.Save();
		NextStart();
		Assert.Contains("[Achievement] Wrong data version", TestGame.Log);
		Assert.Equal(EGameAchievement.ReachT2, Manager.ActiveAchievements[0].Name);
		Assert.All(Manager.ActiveAchievements, a => Assert.Equal(EGameAchievementState.REVEALED, a.State));
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void GameOverShowsTheRunsGoalsThenLevelsUpUntilLevelTen()
	{
		TestGame.Boot();
		GameModeManager.Singleton.GoToTimeRun();
		TestGame.StartRun();
		Unlock(EGameAchievement.ReachT2);
		Unlock(EGameAchievement.Collect20Stars, 20);
		// With Sweep7 still locked, a plain LevelUp returns false. Every goal of the level must be
		// unlocked first.
		Assert.False(Manager.LevelUp());
		Unlock(EGameAchievement.Sweep7);

		// The unlocked goals pop up in slot order and are followed by "Level up!". The multipliers
		// seen match 10 + 2 × (level − 1): level 1 gives 10, level 2 gives 12, level 3 gives 14
		// and level 10 gives 28.
		Assert.Equal(new[] { "Reach territory 2", "Do 7 <sprite name=\"Up\">", "Collect 20 stars", "Level up!" }, EndRunAndCollectPopups(10.0f));
		Assert.Contains("[Social] ReportProgress ACHIEVEMENT_ID_LEVEL_UP 100", TestGame.Log);
		Assert.Equal(2, Manager.GetLevel());
		Assert.Equal(12, Manager.GetScoreMultiplier());
		Assert.Equal(3, PlayerPrefs.GetInt("ActiveAchievement1"));
		Assert.False(GUIAchievementUnlocked.Instance().m_Text.enabled);

		// At level 10, unlocking all three goals shows no "Level up!" popup, and ReachT10 stays
		// first.
		Assert.True(Manager.LevelUp(10));
		GameModeManager.Singleton.GoToTimeRun();
		TestGame.StartRun();
		Unlock(EGameAchievement.ReachT10);
		Unlock(EGameAchievement.FlyThroughT4InFever);
		Unlock(EGameAchievement.Do20CloudTouchesNotInFever, 20);
		Assert.Equal(new[] { "Reach territory 10", "Complete territory 4 in <sprite name=\"Fever\"> mode", "Do 20 <sprite name=\"Cloud\"> without <sprite name=\"Fever\">" }, EndRunAndCollectPopups(8.0f));
		Assert.All(Manager.ActiveAchievements, a => Assert.Equal(EGameAchievementState.UNLOCKED, a.State));
		Assert.Equal(EGameAchievement.ReachT10, Manager.ActiveAchievements[0].Name);
		Assert.Equal(28, Manager.GetScoreMultiplier());
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void AchievementTextsCarryLocalizedDescriptionsStarsLevelAndMultiplier()
	{
		TestGame.Boot();
		GameModeManager.Singleton.GoToTimeRun();
		TestGame.StartRun();
		Unlock(EGameAchievement.Sweep7);

		// One line per goal: an unlocked goal is wrapped in <s> tags, and the others begin with a
		// space.
		Assert.Equal(" Reach territory 2\n<s> Do 7 <sprite name=\"Up\"> </s>\n Collect 20 stars", Manager.GetCurrentAchievementsStr());
		// The full text adds size and line-height tags, a row of one filled and two empty stars
		// for the one unlocked goal, the level and the multiplier.
		Assert.Equal("<size=66%><line-height=125%>Reach territory 2\n<line-height=125%><s> Do 7 <sprite name=\"Up\"> </s>\n<line-height=125%>Collect 20 stars\n<line-height=100%>\n"
			+ "<size=50%><sprite name=\"UI_Star\"> <size=75%><sprite name=\"UI_StarEmpty\"><size=50%> <size=100%><sprite name=\"UI_StarEmpty\">\n\n<size=100%>Level 1\n<size=60%>Score multiplier x10",
			Manager.GetCurrentAchievementsStrFull());

		// Levels 2 to 10 must each produce non-empty descriptions with no leftover "{["
		// placeholder. At level 7 the second goal's localized text, with its sprites, is checked
		// exactly.
		for (int level = 2; level <= 10; ++level)
		{
			Assert.True(Manager.LevelUp(level));
			if (level == 7)
				Assert.Equal("Do 5 <sprite name=\"Cloud\"> while in <sprite name=\"Fever\"> mode", Manager.ActiveAchievements[1].Description);
			foreach (GameAchievement achievement in Manager.ActiveAchievements)
			{
				Assert.NotEqual(string.Empty, achievement.Description);
				Assert.DoesNotContain("{[", achievement.Description);
			}
		}
		Assert.Empty(TestGame.Errors());
	}
}
