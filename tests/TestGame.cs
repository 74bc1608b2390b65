using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Starts the game as the start does, with fresh saved settings and services, and keeps the log.
/// </summary>
public static class TestGame
{
	public static readonly List<string> Log = new List<string>();

	/// <summary>
	/// The saved settings of the tests go to a file of their own.
	/// </summary>
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void UsePrefsFileOfTheTests()
	{
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId + ".prefs"));
	}

	public static void Boot(int seed = 1, bool bMultiplayer = false, bool bKeepPrefs = false)
	{
		if (!bKeepPrefs)
			File.Delete(Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_PATH"));
		PlayerPrefs.Reload();
		SocialService.Reset();
		NetworkHost.Reset();
		UnityEngine.Analytics.Analytics.Events.Clear();
		Billing.Store.ClearPaidForTest();
		HedgehogTeam.EasyTouch.EasyTouch.FingerOverUI = false;
		Log.Clear();
		Engine.Log = Log.Add;
		UnityEngine.Random.InitState(seed);
		Scenes.Boot(bMultiplayer);
	}

	/// <summary>
	/// Frames at 60 a second until the condition holds or the time is up; true when it held.
	/// </summary>
	public static bool RunUntil(Func<bool> condition, float maxSeconds)
	{
		for (int frame = Mathf.RoundToInt(maxSeconds * 60.0f); frame > 0; --frame)
		{
			if (condition())
				return true;
			Engine.Frame();
		}
		return condition();
	}

	/// <summary>
	/// Plays a run as a player would until the condition holds or the time is up: a finger down on
	/// the way down the hills, up on the way up; true when it held.
	/// </summary>
	public static bool PlayUntil(Func<bool> condition, float maxSeconds)
	{
		bool bHeld = RunUntil(() =>
		{
			ShuttlePlayerController controller = ShuttlePlayerController.Instance();
			// A waiting shuttle starts on a new touch, so the finger goes up and down there.
			Input.SetMouseButton(0, controller.IsPausedBecause(EControllerPauseReason.WaitForPlayerStart) ? Engine.FrameCount % 2 == 0 : controller.Rigidbody.velocity.y < 0.0f);
			return condition();
		}, maxSeconds);
		Input.SetMouseButton(0, false);
		return bHeld;
	}

	/// <summary>
	/// Starts the loaded run as a first touch does.
	/// </summary>
	public static void StartRun()
	{
		Engine.Run(0.5f);
		Input.SetMouseButton(0, true);
		Xunit.Assert.True(RunUntil(() => GameModeManager.Singleton.CurrentGameMode.eGameModeState == EGameModeState.Running, 5.0f));
		Input.SetMouseButton(0, false);
	}

	public static void Click(string name)
	{
		GameObject.Find(name).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
	}

	public static List<string> Errors()
	{
		return Log.FindAll(line => line.StartsWith("[Error]"));
	}
}
