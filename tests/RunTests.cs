/*
 * Plays whole game sessions and checks the shuttle, the game modes, the score, the prompts and the
 * scenery. Each test boots with a fixed seed so runs repeat, switches mode, then advances the
 * engine by single frames, by fixed spans or until a condition holds, and checks the results.
 * Controller and TimeRun look up the singletons on every access, so they always see the objects of
 * the latest boot. Each test ends by requiring an empty TestGame.Errors(), so any error logged
 * during play fails it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RunTests
{
	static ShuttlePlayerController Controller => ShuttlePlayerController.Instance();
	static GMTimeRun TimeRun => GameModeManager.Singleton.m_GMTimeRun;

	/// <summary>
	/// Resets the UI conditional mask before the mode switch, then runs half a second so the mode
	/// has set itself up before the controller is returned.
	/// </summary>
	static ShuttlePlayerController Load(Action<GameModeManager> goToMode, int seed)
	{
		TestGame.Boot(seed);
		UIConditional.SetMask("");
		goToMode(GameModeManager.Singleton);
		Engine.Run(0.5f);
		return Controller;
	}

	/// <summary>
	/// The press and the release each get their own frame, so the game sees a button-down edge
	/// followed by a button-up.
	/// </summary>
	static void Launch()
	{
		Input.SetMouseButton(0, true);
		Engine.Frame();
		Input.SetMouseButton(0, false);
		Engine.Frame();
	}

	static string CenterPrompt()
	{
		// The prompt keeps one text slot per EGUIPromptType, indexed by the enum's integer value.
		return GUIPrompt.Instance().m_Texts[(int)EGUIPromptType.CenterScreen].text;
	}

	[Fact]
	public void TimeRunWaitsOnTheFirstHillThenEachTerritoryGivesTime()
	{
		ShuttlePlayerController controller = Load(manager => manager.GoToTimeRun(), 3);
		Vector3 start = controller.transform.position;
		// Two seconds without input: the mode must still wait, the shuttle must not move, and the
		// clock must not start.
		Engine.Run(2.0f);
		Assert.Equal(EGameModeState.WaitForStart, TimeRun.eGameModeState);
		Assert.Equal(start, controller.transform.position);
		Assert.Equal(60.0f, TimeRun.GameTimeLeft);
		Assert.NotNull(GameObject.Find("TimeLeft"));

		Assert.True(TestGame.PlayUntil(() => controller.bOnFlatChangingLevel, 60.0f));
		Assert.Equal(EGameModeState.Running, TimeRun.eGameModeState);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<TriggerChangeBackground>());
		Assert.Single(UnityEngine.Object.FindObjectsOfType<TriggerChangeBounds>());
		Assert.True(ScoreManager.Singleton.LastScore() > 0);
		Assert.True(EffectManager.Singleton.GetComponentInChildren<ParticleSystem>().isPlaying);

		Assert.True(TestGame.PlayUntil(() => controller.Pawn.NbLevels == 2 && !controller.bOnFlatChangingLevel, 20.0f));
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<TriggerChangeBackground>());
		Assert.Equal("Territory 2", CenterPrompt());
		// The clock starts at 60 s and the first new territory adds 40 s. Time only moves from
		// GameTimeLeft into TotalGameTime, so the sum is 60 + 40 = 100 however long the run took.
		Assert.Equal(100.0f, TimeRun.TotalGameTime + TimeRun.GameTimeLeft, 1);
		Assert.NotEqual(Slope.InstanceMainSlope().GetPrimaryColor(1), Slope.InstanceMainSlope().GetPrimaryColor(2));
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void MenuRunGlidesInThenRunsByItselfWithoutInput()
	{
		TestGame.Boot(3);
		Engine.Frame();
		Engine.Frame();
		ShuttlePlayerController controller = Controller;
		// Two frames after boot the camera is still more than 100 units behind the shuttle and
		// glides in from there.
		Assert.True(GameCamera.Singleton.transform.position.x < controller.transform.position.x - 100.0f);

		Assert.True(TestGame.RunUntil(() => GameModeManager.Singleton.CurrentGameMode.eGameModeState == EGameModeState.Running, 3.0f));
		Assert.InRange(Time.timeSinceLevelLoad, 2.4f, 2.7f);
		Assert.InRange(GameCamera.Singleton.transform.position.x - controller.transform.position.x, 0.0f, 40.0f);

		float x = controller.transform.position.x;
		Input.SetMouseButton(0, true);
		bool bDived = false;
		// The |= latches the flag, so a single frame with bJumpDown set still counts after the
		// animator clears it. The button stays held for the whole window.
		TestGame.RunUntil(() => bDived |= controller.Pawn.WolfAnimator.GetBool("bJumpDown"), 3.0f);
		Input.SetMouseButton(0, false);
		Assert.False(bDived);
		Assert.False(Game.Instance().bListenToPlayerInput);
		Assert.True(controller.transform.position.x - x > 15.0f);
		Assert.Equal(0, ScoreManager.Singleton.LastScore());
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void InfiniteRunHasNoClockAndHidesTheTimeLeft()
	{
		ShuttlePlayerController controller = Load(manager => manager.GoToInfiniteRun(), 3);
		Assert.Null(GameObject.Find("TimeLeft"));

		Assert.True(TestGame.PlayUntil(() => controller.Pawn.NbLevels == 2, 60.0f));
		Assert.Equal(EGameModeState.Running, GameModeManager.Singleton.m_GMInfiniteRun.eGameModeState);
		Assert.Equal("Territory 2", CenterPrompt());
		// In the infinite run the time-run mode is never started, so its clock stays at zero.
		Assert.Equal(0.0f, TimeRun.GameTimeLeft);
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void TutorialNeverChangesTerritory()
	{
		ShuttlePlayerController controller = Load(manager => manager.GoToTuto(), 3);
		float startX = controller.transform.position.x;
		bool bTrigger = false;
		Assert.True(TestGame.PlayUntil(() =>
		{
			// Latched for the same reason as in the menu test: one frame with a bounds trigger or
			// a level-change flat is enough to fail.
			bTrigger |= UnityEngine.Object.FindObjectOfType<TriggerChangeBounds>() != null || controller.bOnFlatChangingLevel;
			return controller.transform.position.x > startX + 1500.0f;
		}, 90.0f));
		Assert.False(bTrigger);
		Assert.Equal(1, controller.Pawn.NbLevels);
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void PressesAndPauseReasonsHoldTheShuttleUntilCleared()
	{
		TestGame.Boot(3);
		// The button is already down when the mode starts. The run must not start from this press;
		// it needs a release and then a new press.
		Input.SetMouseButton(0, true);
		GameModeManager.Singleton.GoToTimeRun();
		Engine.Run(1.0f);
		ShuttlePlayerController controller = Controller;
		Assert.True(controller.IsPausedOnlyBecause(EControllerPauseReason.WaitForPlayerStart));
		Assert.Equal(EGameModeState.WaitForStart, TimeRun.eGameModeState);

		Input.SetMouseButton(0, false);
		Engine.Frame();
		Input.SetMouseButton(0, true);
		Engine.Frame();
		Assert.Equal(EGameModeState.Running, TimeRun.eGameModeState);
		Assert.True(Game.Instance().bListenToPlayerInput);
		Engine.Run(0.5f);
		// The run-starting press is still held here, yet it does not count as a touch. Only a
		// fresh press after a release sets bTouchPressed.
		Assert.False(controller.bTouchPressed);
		Input.SetMouseButton(0, false);
		Engine.Frame();
		Input.SetMouseButton(0, true);
		Engine.Frame();
		Assert.True(controller.bTouchPressed);
		// A finger over the UI clears the touch even while the button stays down.
		HedgehogTeam.EasyTouch.EasyTouch.FingerOverUI = true;
		Engine.Frame();
		Assert.False(controller.bTouchPressed);
		HedgehogTeam.EasyTouch.EasyTouch.FingerOverUI = false;
		Input.SetMouseButton(0, false);

		Vector2 velocity = controller.Rigidbody.velocity;
		// Pause and Unpause return true only when the paused state actually changes. A repeated
		// reason returns false, and so does adding a second reason while already paused. Unpausing
		// one of two reasons leaves the shuttle immobilized, and clearing the last one restores
		// the velocity it had before.
		Assert.True(controller.Pause(EControllerPauseReason.WaitForSlopeInit));
		Assert.False(controller.Pause(EControllerPauseReason.WaitForSlopeInit));
		Engine.Run(0.5f);
		Vector3 frozenAt = controller.transform.position;
		Assert.False(controller.Pause(EControllerPauseReason.WaitForPlayerStart));
		Engine.Run(0.5f);
		Assert.Equal(frozenAt, controller.transform.position);
		Assert.False(controller.Unpause(EControllerPauseReason.WaitForSlopeInit));
		Assert.True(controller.Pawn.bImmobilized);
		Assert.True(controller.Unpause(EControllerPauseReason.WaitForPlayerStart));
		Assert.False(controller.Pawn.bImmobilized);
		Assert.Equal(velocity, controller.Rigidbody.velocity);
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void FeverRaisesTheMultiplierUntilTheStreakBreaks()
	{
		ShuttlePlayerController controller = Load(manager => manager.GoToTimeRun(), 4);
		ShuttlePawn pawn = controller.Pawn;
		Assert.Equal(10.0f, ScoreManager.Singleton.ScoreMultiplier);
		// The base multiplier of 10 applies to added score: 3 × 10 = 30.
		Assert.Equal(30.0f, ScoreManager.Singleton.AddScoreAndMultiply(3.0f));

		var speedsMaxAtCrash = new List<(float before, float after)>();
		float speedMax = controller.SpeedMax;
		int crashes = 0;
		// Records SpeedMax just before and just after each new crash on the level. It always
		// returns false, so each PlayUntil below stops only on its fever condition.
		Func<bool> watchCrashes = () =>
		{
			if (pawn.NbCrashesOnCurrentLevel > crashes)
				speedsMaxAtCrash.Add((speedMax, controller.SpeedMax));
			crashes = pawn.NbCrashesOnCurrentLevel;
			speedMax = controller.SpeedMax;
			return false;
		};
		Assert.True(TestGame.PlayUntil(() => watchCrashes() || pawn.bFeverActive, 90.0f));
		Assert.Equal(1, pawn.NbTimesInFever);
		Assert.Equal(11.0f, ScoreManager.Singleton.ScoreMultiplier);
		Assert.True(controller.SpeedMax >= 35.0f);
		Assert.Equal("<sprite name=\"Up\">\n<size=60%>33", GUIPrompt.Instance().m_Texts[(int)EGUIPromptType.Simple].text);

		Assert.True(TestGame.PlayUntil(() => watchCrashes() || !pawn.bFeverActive, 60.0f));
		Assert.Equal(10.0f, ScoreManager.Singleton.ScoreMultiplier);
		Assert.NotEmpty(speedsMaxAtCrash);
		foreach ((float before, float after) in speedsMaxAtCrash)
			Assert.Equal((before + 30.0f) * 0.5f, after, 3);
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void TerritoriesGiveLessTimeEachAndTimeOutEndsTheRunWithAHowl()
	{
		ShuttlePlayerController controller = Load(manager => manager.GoToTimeRun(), 3);
		Launch();
		Assert.NotNull(GameObject.Find("HelpBtn"));

		// Two hints are queued at the same priority before the level changes, to check where the
		// territory banners fall in the queue.
		GUIPrompt.Instance().PrintMessage("Hint", EGUIPromptPriotity.Medium, Color.white, EGUIPromptType.CenterScreen);
		GUIPrompt.Instance().PrintMessage("Hint2", EGUIPromptPriotity.Medium, Color.white, EGUIPromptType.CenterScreen);
		// Each territory grants 3 s less than the one before: 40, then 37, then 34.
		foreach (float bonus in new[] { 40.0f, 37.0f, 34.0f })
		{
			float before = TimeRun.GameTimeLeft;
			controller.OnLevelChange(ELevel.ProceduralSimple);
			Assert.Equal(bonus, TimeRun.GameTimeLeft - before, 3);
		}
		Assert.Equal(4, controller.Pawn.NbLevels);
		Assert.Null(GameObject.Find("HelpBtn"));

		var shown = new List<string>();
		// Records each distinct text as it appears in the enabled center slot, skipping repeats of
		// the last one. The territory banners show between the two hints.
		TestGame.RunUntil(() =>
		{
			string text = CenterPrompt();
			if (GUIPrompt.Instance().m_Texts[(int)EGUIPromptType.CenterScreen].enabled && (shown.Count == 0 || shown[shown.Count - 1] != text))
				shown.Add(text);
			return false;
		}, 5.5f);
		Assert.Equal(new[] { "Hint", "Territory 2", "Territory 3", "Territory 4", "Hint2" }, shown);

		AudioSource howl = controller.GetComponent<AudioSource>();
		// A tenth of a second left, so the run ends within the half-second limit.
		TimeRun.GameTimeLeft = 0.1f;
		Assert.True(TestGame.RunUntil(() => TimeRun.eGameModeState == EGameModeState.Over, 0.5f));
		float total = TimeRun.TotalGameTime;
		Vector3 stopped = controller.transform.position;
		Assert.False(Game.Instance().bListenToPlayerInput);
		// The howl has not started when the run ends but is playing 0.6 s later. Meanwhile the
		// shuttle stays put and the clock stays frozen.
		Assert.False(howl.isPlaying);
		Assert.Contains("[Achievement] Save", TestGame.Log);
		Engine.Run(0.6f);
		Assert.True(howl.isPlaying);
		Assert.Equal(stopped, controller.transform.position);
		Assert.Equal(total, TimeRun.TotalGameTime);
		Assert.Equal(0.0f, TimeRun.GameTimeLeft);
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void SlopeCollidersCarryTheShuttleOverTheirSeams()
	{
		ShuttlePlayerController controller = Load(manager => manager.GoToInfiniteRun(), 23);
		float lowest = float.MaxValue;
		TestGame.PlayUntil(() =>
		{
			// Tracks the lowest pawn height over ten seconds on seed 23. A dip below -0.5 means
			// the shuttle fell into the ground.
			lowest = Mathf.Min(lowest, controller.Pawn.Height);
			return false;
		}, 10.0f);
		Assert.True(lowest > -0.5f, "the shuttle sank " + -lowest + " under the ground");
		Assert.Empty(TestGame.Errors());
	}
}
