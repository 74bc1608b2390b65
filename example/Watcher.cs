// Part of the start: prints, as they change, what a player would see of the game's state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Check is polled and prints only what changed since the last call. Status builds a one-off
/// snapshot string, and the two share nothing but the scene they read.
/// </summary>
public class Watcher
{
	/// <summary>
	/// Holds the last value shown per key. A null value means hidden.
	/// </summary>
	readonly Dictionary<string, string> m_Seen = new Dictionary<string, string>();

	/// <summary>
	/// Prints a line when what is shown under a key changes.
	/// </summary>
	void Show(string key, string value, string line = null)
	{
		// An unchanged value prints nothing. A value going to null is stored silently, and the
		// first value ever seen, when null, is stored without a line.
		string old;
		if (m_Seen.TryGetValue(key, out old) && old == value)
			return;
		m_Seen[key] = value;
		// With no line given, the printed text is "key: value", after the time since the level
		// loaded, to two decimals.
		if (value != null)
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0:0.00}s] {1}", Time.timeSinceLevelLoad, line ?? key + ": " + value));
	}

	static string Colour(Color color)
	{
		// Each channel is scaled to 0–255 and rounded, and alpha is ignored. For example, (1, 0.2,
		// 0) gives #FF3300.
		return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}", Mathf.RoundToInt(color.r * 255), Mathf.RoundToInt(color.g * 255), Mathf.RoundToInt(color.b * 255));
	}

	/// <summary>
	/// Each Watcher adds one handler and never removes it.
	/// </summary>
	public Watcher()
	{
		// Every load is shown, a restart of the same scene too.
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("Scene " + scene.name);
	}

	public void Check()
	{

		foreach (TextMeshProUGUI text in UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>())
		{
			// Only texts directly under a GUIPrompt count. A disabled text is null, so hiding a
			// prompt prints nothing, but showing the same text again prints once more.
			if (text.transform.parent != null && text.transform.parent.GetComponent<GUIPrompt>() != null)
				Show(text.name, text.enabled ? text.text : null, "Prompt " + text.name.Substring(6) + ": " + (text.text ?? "").Replace("\n", " "));
		}

		GUIAchievementUnlocked popup = GUIAchievementUnlocked.Instance();
		// The popup is keyed to its text, null while that text is disabled.
		if (popup != null)
			Show("popup", popup.m_Text.enabled ? popup.m_Text.text : null, "Achievement popup: " + popup.m_Text.text);

		ShuttlePlayerController controller = ShuttlePlayerController.Instance();
		GameMode mode = GameModeManager.Singleton.CurrentGameMode;
		// The whole section is skipped until a shuttle with a pawn exists.
		if (controller != null && controller.Pawn != null)
		{
			ShuttlePawn pawn = controller.Pawn;
			Show("territory", pawn.NbLevels.ToString(), "Territory " + pawn.NbLevels + ", score " + ScoreManager.Singleton.LastScore());
			Show("fever", pawn.bFeverActive ? "on" : "off", "Fever " + (pawn.bFeverActive ? "start" : "stop"));
			// The key is null while silent, so only the start of each howl prints.
			Show("howl", controller.GetComponent<AudioSource>().isPlaying ? "howl" : null, "The wolf howls");
			// The key holds the mode name and state, while the line's wording switches to a
			// game-over summary when the state is Over.
			Show("state", mode.GetModeName() + " " + mode.eGameModeState, mode.eGameModeState == EGameModeState.Over ? "Game over: score " + ScoreManager.Singleton.LastScore() + ", territory " + pawn.NbLevels : "Mode " + mode.GetModeName() + " " + mode.eGameModeState);
		}

		Background background = Background.Instance();
		if (background != null && Slope.InstanceMainSlope() != null)
		{
			// Only the first background param is read.
			BackgroundParam param = background.m_BackgroundParams[0];
			// The key holds only "changing" or "still", so colours print only when the background
			// starts or stops changing.
			Show("background", background.IsChanging() ? "changing" : "still",
				background.IsChanging()
				? "Background change: scheme " + Slope.InstanceMainSlope().slopeParams.m_ProceduralGenerationType + ", primary " + Colour(Slope.InstanceMainSlope().slopeParams.m_PrimaryColor)
				: string.Format("Background: {4}, sky {0}, dark slope {1}, light slope {2}, shade {3}, dust {5}", Colour(param.m_Sky), Colour(param.m_SlopeDark.m_SharedMaterial.color), Colour(param.m_SlopeLight.m_SharedMaterial.color), Colour(param.m_SlopeMainShadeAbove), Slope.InstanceMainSlope().slopeParams.m_ProceduralGenerationType, Colour(param.m_DustSettings.m_DustList[0].GetComponent<ParticleSystem>().startColor)));
		}

		int trees = 0, birds = 0;
		foreach (TreeObject tree in UnityEngine.Object.FindObjectsOfType<TreeObject>())
			trees += tree.enabled ? 1 : 0;
		foreach (Bird bird in UnityEngine.Object.FindObjectsOfType<Bird>())
			birds += bird.enabled ? 1 : 0;
		Show("birds", birds.ToString(), "Birds flying: " + birds);
		// The key is the count divided by five, so a line prints only when the count crosses a
		// multiple of five. For example, 4 to 5 prints, but 5 to 9 does not.
		Show("trees", (trees / 5).ToString(), "Trees planted: " + trees);

		GameMusic music = GameMusic.Instance();
		if (music != null)
		{
			// Names the playing sources' clips, and is empty when neither plays.
			string playing = string.Join(" and ", new[] { music.m_Source1, music.m_Source2 }.Where(source => source.isPlaying).Select(source => source.clip.name));
			string ambient = music.m_ForestGameObject.GetComponent<AudioSource>().isPlaying ? "ambient playing" : "ambient silent";
			Show("music", playing + ambient, "Music: " + (playing.Length > 0 ? playing : "silent") + ", " + ambient);
			string clicks = string.Join(" and ", UnityEngine.Object.FindObjectsOfType<AudioEffect>().Select(effect => effect.m_AudioSource.clip.name));
			// Null when no AudioEffect exists, so the line appears only when clicks begin.
			Show("click", clicks.Length > 0 ? clicks : null, "Click sound: " + clicks);
			Show("settings", music.bPlayMusic + " " + music.bPlayAmbient + " " + music.bPlayAudioEffect, "Sound settings: music " + (music.bPlayMusic ? "on" : "off") + ", ambient " + (music.bPlayAmbient ? "on" : "off") + ", effects " + (music.bPlayAudioEffect ? "on" : "off"));
		}

		foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
		{
			if (text.GetComponent<RankFinder>() != null)
				Show("rank", text.text, "Rank: " + text.text);
		}
		foreach (Image image in UnityEngine.Object.FindObjectsOfType<Image>())
		{
			if (image.GetComponent<Button>() != null && image.sprite != null)
				Show(image.name + "sprite", image.sprite.name, image.name + " shows " + image.sprite.name);
		}
		foreach (GUIText text in UnityEngine.Object.FindObjectsOfType<GUIText>())
			Show(text.name + "size", text.fontSize.ToString(), text.name + " font size " + text.fontSize);
		foreach (GUITexture texture in UnityEngine.Object.FindObjectsOfType<GUITexture>())
			Show(texture.name + "alpha", texture.color.a.ToString(CultureInfo.InvariantCulture), texture.name + " alpha " + texture.color.a.ToString(CultureInfo.InvariantCulture));
		foreach (GUIMenu menu in UnityEngine.Object.FindObjectsOfType<GUIMenu>())
		{
			Animator animator = menu.GetComponent<Animator>();
			Show(menu.name + "menu", animator.LastPlayed, "Menu " + menu.name + ": " + animator.LastPlayed);
		}
		// Once a label was seen, its going away shows too.
		string labels = GUILayout.Labels.Count > 0 ? string.Join(" | ", GUILayout.Labels) : m_Seen.TryGetValue("label", out string seen) && seen != null ? "none" : null;
		// With no labels and none seen before, the value is null and nothing prints.
		Show("label", labels, "Label: " + labels);
	}

	public string Status()
	{
		GameMode mode = GameModeManager.Singleton.CurrentGameMode;
		ShuttlePlayerController controller = ShuttlePlayerController.Instance();
		// Without a shuttle, only the mode and state are reported.
		if (controller == null)
			return "status: mode " + mode.GetModeName() + " " + mode.eGameModeState + " (no shuttle)";
		ShuttlePawn pawn = controller.Pawn;
		Vector3 position = controller.transform.position;
		GMTimeRun timeRun = mode as GMTimeRun;
		// Time left is given for a time run only. The Unity object test treats a non-GMTimeRun
		// mode as false. The goals have their size and line-height tags stripped and their lines
		// joined with " | ".
		return string.Format(CultureInfo.InvariantCulture,
			"status: mode {0} {1}, time {2:0.00}, position ({3:0.0}, {4:0.0}), height {5:0.00}, on ground {6}, territory {7}, score {8}, multiplier x{9:0.#}, time left {10}",
			mode.GetModeName(), mode.eGameModeState, mode.TotalGameTime, position.x, position.y, pawn.Height, pawn.bOnGround,
			pawn.NbLevels, ScoreManager.Singleton.LastScore(), ScoreManager.Singleton.ScoreMultiplier,
			timeRun ? timeRun.GameTimeLeft.ToString("0.0", CultureInfo.InvariantCulture) : "none")
			+ OtherPlayer() + "\ngoals: " + Regex.Replace(Regex.Replace(GameAchievementManager.Instance().GetCurrentAchievementsStrFull(), "<(size|line-height)=[^>]*>", ""), "\\s*\n\\s*", " | ");
	}

	/// <summary>
	/// The other player's shuttle of matchmaking: the one whose state comes from the network.
	/// </summary>
	static string OtherPlayer()
	{
		// The first NetworkView that is not this player's own and sits on a ShuttlePawn. With
		// none, an empty string is returned.
		NetworkView other = UnityEngine.Object.FindObjectsOfType<NetworkView>().FirstOrDefault(view => !view.isMine && view.GetComponent<ShuttlePawn>() != null);
		return other == null ? "" : string.Format(CultureInfo.InvariantCulture, ", other player at ({0:0.0}, {1:0.0})", other.transform.position.x, other.transform.position.y);
	}
}
