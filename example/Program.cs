// The start: boots the game on the engine stand-in, reads commands from a script file (or stdin)
// and prints what a player would see. No game rule is written here.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Runs the game headless from command-line options and a line-based command script. The options
/// seed the random generator and choose a multiplayer boot. Each script line that is not blank and
/// does not start with # is echoed, split on spaces and handled by Run. Booting, scene changes,
/// every simulated frame and Button clicks are each followed by watcher.Check. The end of input,
/// like an explicit quit, sends the pause and quit messages before returning 0.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string scriptPath = null;
		bool bMultiplayer = false;
		for (int i = 0; i < args.Length; ++i)
		{
			// A trailing "--seed" with no value is taken as the script path, and a later plain
			// argument replaces an earlier path.
			if (args[i] == "--seed" && i + 1 < args.Length)
				UnityEngine.Random.InitState(int.Parse(args[++i]));
			else if (args[i] == "--multiplayer")
				bMultiplayer = true;
			else
				scriptPath = args[i];
		}

		TextReader input = scriptPath != null ? new StreamReader(scriptPath) : Console.In;
		Watcher watcher = new Watcher();
		Scenes.Boot(bMultiplayer);
		watcher.Check();

		string line;
		while ((line = input.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			Console.WriteLine("> " + line);
			// Run returns false only for quit, so that path leaves without the closing quit below
			// and the quit messages go out once.
			if (!Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries), watcher))
				return 0;
		}
		// The end of the input is the app's quit.
		Run(new[] { "quit" }, watcher);
		return 0;
	}

	static float Number(string text)
	{
		// Invariant culture makes "0.5" parse the same under any machine locale.
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	static void Wait(float seconds, Watcher watcher)
	{
		// Seconds become whole 60 Hz frames: 0.1 gives 6 frames, while 0.005 rounds to 0 and a
		// negative value also runs none.
		for (int frame = Mathf.RoundToInt(seconds * 60.0f); frame > 0; --frame)
		{
			Engine.Frame(1.0f / 60.0f);
			watcher.Check();
		}
	}

	/// <summary>
	/// Runs one command; false ends the start.
	/// </summary>
	static bool Run(string[] words, Watcher watcher)
	{
		try
		{
			switch (words[0])
			{
				case "scene":
					switch (words[1])
					{
						case "menu": GameModeManager.Singleton.GoToMenu(); break;
						case "timerun": GameModeManager.Singleton.GoToTimeRun(); break;
						case "infinite": GameModeManager.Singleton.GoToInfiniteRun(); break;
						case "tuto": GameModeManager.Singleton.GoToTuto(); break;
						default: throw new ArgumentException("unknown scene " + words[1]);
					}
					watcher.Check();
					break;
				case "wait":
					Wait(Number(words[1]), watcher);
					break;
				case "press":
					Input.SetMouseButton(0, true);
					break;
				case "release":
					Input.SetMouseButton(0, false);
					break;
				case "mouse":
					Input.SetMousePosition(new Vector3(Number(words[1]), Number(words[2]), 0.0f));
					break;
				case "click":
					Click(words[1], watcher);
					break;
				case "status":
					Console.WriteLine(watcher.Status());
					break;
				case "peer":
					// The other player of the networking stand-in.
					switch (words[1])
					{
						case "host": NetworkHost.AddHost(words[2], 1, null, MasterGame.Instance().m_NetworkManagerPrefab); break;
						case "join": NetworkHost.PlayerConnects(); break;
						case "leave": NetworkHost.PlayerLeaves(); break;
						case "lost": NetworkHost.ServerLost(); break;
						case "score": UnityEngine.SocialPlatforms.SocialService.Scores.Add(new UnityEngine.SocialPlatforms.HeldScore(words[2], long.Parse(words[3]))); break;
						default: throw new ArgumentException("unknown peer command " + words[1]);
					}
					break;
				case "quit":
					Engine.SendToAll("OnApplicationPause");
					Engine.SendToAll("OnApplicationQuit");
					return false;
				default:
					throw new ArgumentException("unknown command " + words[0]);
			}
		}
		catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException || e is InvalidOperationException)
		{
			Console.WriteLine("! " + e.Message + " (skipped)");
		}
		return true;
	}

	/// <summary>
	/// A click as the UI delivers it: a Button's onClick, or the pointer down and up over a legacy
	/// GUI element.
	/// </summary>
	static void Click(string name, Watcher watcher)
	{
		GameObject target = GameObject.Find(name);
		if (target == null)
			throw new ArgumentException("no active object named " + name);

		Button button = target.GetComponent<Button>();
		if (button != null)
		{
			button.onClick.Invoke();
			watcher.Check();
			return;
		}
		GUIElement element = target.GetComponent<GUIElement>();
		if (element == null)
			throw new ArgumentException(name + " is neither a Button nor a legacy GUI element");

		// The pointer sits at the centre of the element's screen rectangle for 6 frames while
		// pressed, then 6 more after release so the release is processed.
		Input.SetMousePosition(element.GetScreenRect().center);
		Input.SetMouseButton(0, true);
		Wait(0.1f, watcher);
		Input.SetMouseButton(0, false);
		Wait(0.1f, watcher);
	}
}
