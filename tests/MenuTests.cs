/*
 * Tests the menu scene's music, sound toggles, legacy GUI buttons, major-menu animation, DPI text
 * scaling, and pause and game-over buttons. Playing lists which of the two music sources are
 * playing. Track asserts that exactly one source plays at volume 0.8 and returns its clip name.
 * Pointer moves the mouse to the centre of a named element and advances one frame. Played reads a
 * menu Animator's last animation, and Effects lists the live AudioEffect objects.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	static GameMusic Music => GameMusic.Instance();

	static AudioSource[] Playing()
	{
		return new[] { Music.m_Source1, Music.m_Source2 }.Where(source => source.isPlaying).ToArray();
	}

	static string Track()
	{
		AudioSource[] playing = Playing();
		Assert.Single(playing);
		// Compares to 3 decimal places, so small float error in the faded volume still passes.
		Assert.Equal(0.8f, playing[0].volume, 3);
		return playing[0].clip.name;
	}

	static void Pointer(string name, bool bDown)
	{
		// A null name puts the pointer at (5, 5), which the tests use as a spot over no element.
		Input.SetMousePosition(name == null ? new Vector2(5.0f, 5.0f) : GameObject.Find(name).GetComponent<GUIElement>().GetScreenRect().center);
		Input.SetMouseButton(0, bDown);
		Engine.Frame();
	}

	static string Played(string menu)
	{
		return GameObject.Find(menu).GetComponent<Animator>().LastPlayed;
	}

	static AudioEffect[] Effects()
	{
		return Object.FindObjectsOfType<AudioEffect>();
	}

	[Fact]
	public void MusicPlaysTracksInTurnCrossFadingOnTwoSources()
	{
		TestGame.Boot(4);
		Assert.True(TestGame.RunUntil(() => Playing().Length > 0, 1.0f));
		string track = Track();

		// Seeks to 0.1 s before the clip's end so the 0.2 s run crosses the end, and the next
		// track must take over.
		Playing()[0].time = Playing()[0].clip.length - 0.1f;
		Engine.Run(0.2f);
		string next = Track();
		Assert.NotEqual(track, next);

		// At 0.5 s into each PlayNextMusic both sources play with volumes summing to 0.8. By 1.1 s
		// only the new track plays.
		for (int i = 0; i < 4; ++i)
		{
			Music.PlayNextMusic();
			Engine.Run(0.5f);
			Assert.Equal(2, Playing().Length);
			Assert.Equal(0.8f, Music.m_Source1.volume + Music.m_Source2.volume, 3);
			Engine.Run(0.6f);
			track = next;
			next = Track();
			Assert.NotEqual(track, next);
		}
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void PauseFadesOutUntilResumeAndFlatLevelPauseHoldsAPlainResume()
	{
		TestGame.Boot(5);
		Engine.Run(0.1f);
		string track = Track();

		// The fade-out is partway at 0.5 s (volume between 0.1 and 0.7) and silent by 3.5 s.
		// Resuming then starts a different track.
		Music.PauseGame();
		Engine.Run(0.5f);
		Assert.InRange(Playing()[0].volume, 0.1f, 0.7f);
		Engine.Run(3.0f);
		Assert.Empty(Playing());
		Music.ResumeGame();
		Engine.Run(0.1f);
		Assert.NotEqual(track, Track());

		// After PauseGame(true), a plain ResumeGame leaves the music silent, and only
		// ResumeGame(true) brings it back.
		Music.PauseGame(true);
		Engine.Run(1.0f);
		Music.ResumeGame();
		Engine.Run(1.0f);
		Assert.Empty(Playing());
		Music.ResumeGame(true);
		Engine.Run(0.1f);
		Track();
		Music.PauseGame();
		Engine.Run(1.0f);
		Music.ResumeGame();
		Engine.Run(0.1f);
		track = Track();
		// A resume before the fade-off ends plays the next track.
		Music.PauseGame();
		Engine.Run(0.3f);
		Music.ResumeGame();
		Engine.Run(1.5f);
		Assert.NotEqual(track, Track());
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void SoundTogglesFlipSwapSpriteAndAreReadBackAtNextStart()
	{
		TestGame.Boot(6);
		Engine.Run(0.1f);
		GameObject forest = GameObject.Find("Forest");
		Assert.True(forest.GetComponent<AudioSource>().isPlaying);
		// The music toggle stops playback at once and swaps the button sprite. It stays silent
		// over time until a second click restores a single track.
		TestGame.Click("MusicBtn");
		Assert.Empty(Playing());
		Assert.Equal("MusicOff", GameObject.Find("MusicBtn").GetComponent<Image>().sprite.name);
		Engine.Run(1.0f);
		Assert.Empty(Playing());
		TestGame.Click("MusicBtn");
		Assert.Single(Playing());
		Assert.Equal("MusicOn", GameObject.Find("MusicBtn").GetComponent<Image>().sprite.name);
		TestGame.Click("MusicBtn");
		TestGame.Click("AmbientBtn");
		// Turning ambient off deactivates the Forest object, which also stops its sound.
		Assert.False(forest.activeSelf || forest.GetComponent<AudioSource>().isPlaying);
		Assert.Equal("AmbientOff", GameObject.Find("AmbientBtn").GetComponent<Image>().sprite.name);
		TestGame.Click("AudioEffectBtn");
		Assert.Equal("AudioEffectOff", GameObject.Find("AudioEffectBtn").GetComponent<Image>().sprite.name);
		// Quitting saves the three toggles, and the next boot with kept prefs must read them all
		// as off and never create Forest.
		Engine.SendToAll("OnApplicationQuit");

		TestGame.Boot(6, bKeepPrefs: true);
		Engine.Run(1.0f);
		Assert.False(Music.bPlayMusic || Music.bPlayAmbient || Music.bPlayAudioEffect);
		Assert.Empty(Playing());
		Assert.Null(GameObject.Find("Forest"));
		foreach (string button in new[] { "MusicBtn", "AmbientBtn", "AudioEffectBtn" })
			Assert.EndsWith("Off", GameObject.Find(button).GetComponent<Image>().sprite.name);
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void LegacyButtonClickDimsPlaysClickAndSwapsMenusUnlessOneIsChanging()
	{
		TestGame.Boot(7);
		Engine.Run(0.1f);
		// Back on the main menu swaps no menu, since OptionsMenu never plays, but it still spawns
		// a Click2 effect, which is gone within 0.5 s.
		Pointer("BackBtn", true);
		Pointer("BackBtn", false);
		Assert.Null(Played("OptionsMenu"));
		AudioEffect effect = Assert.Single(Effects());
		Assert.Equal("Click2", effect.m_AudioSource.clip.name);
		Assert.True(effect.m_AudioSource.isPlaying);
		Engine.Run(0.5f);
		Assert.Empty(Effects());

		GUITexture options = GameObject.Find("OptionsBtn").GetComponent<GUITexture>();
		// Pressing dims the button to alpha 0.25 without swapping menus. Releasing restores alpha
		// 1, hides the main menu, shows the options menu and plays Click1.
		Pointer("OptionsBtn", true);
		Assert.Equal(0.25f, options.color.a);
		Assert.Equal("Show", Played("MainMenu"));
		Pointer("OptionsBtn", false);
		Assert.Equal(1.0f, options.color.a);
		Assert.Equal("Hide", Played("MainMenu"));
		Assert.Equal("Show", Played("OptionsMenu"));
		Assert.Equal("Click1", Assert.Single(Effects()).m_AudioSource.clip.name);

		// With audio effects off, the back click still swaps the menus but spawns no effect. The
		// 0.6 s wait comes before the press.
		TestGame.Click("AudioEffectBtn");
		Engine.Run(0.6f);
		Pointer("BackBtn", true);
		Pointer("BackBtn", false);
		Assert.Equal("Show", Played("MainMenu"));
		Assert.Equal("Hide", Played("OptionsMenu"));
		Assert.Empty(Effects());
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void PointerEntersAndExitsWhileHeldAndAClickCountsOnlyWhenReleasedOverAnElement()
	{
		TestGame.Boot(8);
		Engine.Run(0.6f);
		GUIText play = GameObject.Find("PlayText").GetComponent<GUIText>();
		GUITexture options = GameObject.Find("OptionsBtn").GetComponent<GUITexture>();

		// Dragging while held moves the hover from the options button (alpha back to 1) onto
		// PlayText, whose font grows from 40 to 46. Leaving restores 40, and a release over
		// nothing clicks nothing.
		Pointer("OptionsBtn", true);
		Pointer("PlayText", true);
		Assert.Equal(1.0f, options.color.a);
		Assert.Equal(46, play.fontSize);
		Pointer(null, true);
		Assert.Equal(40, play.fontSize);
		Pointer(null, false);
		Assert.Equal("Show", Played("MainMenu"));
		Assert.Empty(Effects());

		// A press that starts on PlayText but is released over the options button clicks the
		// options button.
		Pointer("PlayText", true);
		Pointer("OptionsBtn", true);
		Assert.Equal(40, play.fontSize);
		Assert.Equal(0.25f, options.color.a);
		Pointer("OptionsBtn", false);
		Assert.Equal("Hide", Played("MainMenu"));
		Assert.Equal(1.0f, options.color.a);
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void MajorMenuHidesAfterItsAnimationAndShowsAgain()
	{
		TestGame.Boot(9);
		Engine.Run(0.6f);
		GUIMajorMenu major = GameObject.Find("MajorMenu").GetComponent<GUIMajorMenu>();

		// Hide plays the Hide animation on both animators, and the object stays active at 0.9 s
		// but is inactive by 1.1 s.
		major.Hide();
		Assert.Equal("Hide", major.m_GuiAnimator.LastPlayed);
		Assert.Equal("Hide", Played("MainMenu"));
		Engine.Run(0.9f);
		Assert.True(major.gameObject.activeSelf);
		Engine.Run(0.2f);
		Assert.False(major.gameObject.activeSelf);
		// A click while the major menu is hidden spawns no click effect.
		Input.SetMousePosition(new Vector2(640.0f, 288.0f));
		Input.SetMouseButton(0, true);
		Engine.Frame();
		Input.SetMouseButton(0, false);
		Engine.Frame();
		Assert.Empty(Effects());

		major.Show();
		Assert.True(major.gameObject.activeSelf);
		Assert.Equal("Show", major.m_GuiAnimator.LastPlayed);
		// A Show before the Hide ends keeps the menu shown.
		major.Hide();
		Engine.Run(0.5f);
		major.Show();
		Engine.Run(1.0f);
		Assert.True(major.gameObject.activeSelf);
		Assert.Equal("Show", major.m_GuiAnimator.LastPlayed);
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void TextDpiAdjustScalesByDpiAndScreenResolution()
	{
		TestGame.Boot(10);
		// With the dpi set to 240, re-entering the menu grows the font from 40 to 60, a factor of
		// 1.5. The options button's inset becomes 300 × 75, centred on its position.
		Assert.Equal(40, GameObject.Find("PlayText").GetComponent<GUIText>().fontSize);
		Screen.dpi = 240.0f;
		GameModeManager.Singleton.GoToMenu();
		Assert.Equal(60, GameObject.Find("PlayText").GetComponent<GUIText>().fontSize);
		Assert.Equal(new Rect(-150, -37.5f, 300, 75), GameObject.Find("OptionsBtn").GetComponent<GUITexture>().pixelInset);
		Engine.Run(0.2f);
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void PauseButtonsSendTheirEventResumeMusicAndRestartTheSameMode()
	{
		TestGame.Boot(11);
		GameModeManager manager = GameModeManager.Singleton;
		manager.GoToTuto();
		GameMode gameMode = manager.CurrentGameMode;
		TestGame.StartRun();
		Engine.Run(1.5f);
		string track = Track();
		ShuttlePlayerController controller = ShuttlePlayerController.Instance();
		// Restart sends the tuto pause event with the level and elapsed time. It keeps the same
		// GameMode object in WaitForStart and reloads the Tuto scene.
		TestGame.Click("PauseRestartBtn");
		var (name, data) = Analytics.Events.Last();
		Assert.Equal("Btn_Tuto_Pause_Restart", name);
		Assert.Equal("Level_1", data["Level"]);
		Assert.InRange((float)data["Time"], 1.0f, 2.0f);
		Assert.Same(gameMode, manager.CurrentGameMode);
		Assert.Equal(EGameModeState.WaitForStart, gameMode.eGameModeState);
		Assert.Equal("Tuto", SceneManager.GetActiveScene().name);
		// Unity's overloaded == treats a destroyed object as null, which is how the old controller
		// is checked.
		Assert.True(controller == null);
		Engine.Run(1.1f);
		// After the restart the music comes back with a different track.
		Assert.NotEqual(track, Track());

		TestGame.Click("PauseMenuBtn");
		Assert.Equal("Btn_Tuto_Pause_ToMenu", Analytics.Events.Last().name);
		Assert.Equal("Menu", SceneManager.GetActiveScene().name);
		Assert.IsType<GMMenuRun>(GameModeManager.Singleton.CurrentGameMode);
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void AfterGameOverButtonsSendGameOverEventsAndBringTheMusicBack()
	{
		TestGame.Boot(12);
		TestGame.Click("TimeRunBtn");
		Assert.Equal("TimeRun", SceneManager.GetActiveScene().name);
		TestGame.StartRun();
		GMTimeRun timeRun = (GMTimeRun)GameModeManager.Singleton.CurrentGameMode;
		timeRun.GameTimeLeft = 0.05f;
		Assert.True(TestGame.RunUntil(() => timeRun.eGameModeState == EGameModeState.Over, 1.0f));
		// The music is silent by 1.5 s after game over.
		Engine.Run(1.5f);
		Assert.Empty(Playing());

		// The game-over restart sends its event with no data, resets the time to 60 s and brings a
		// track back.
		TestGame.Click("PauseRestartBtn");
		Assert.Equal("Btn_TimeRun_GameOver_Restart", Analytics.Events.Last().name);
		Assert.Empty(Analytics.Events.Last().data);
		Assert.Equal(EGameModeState.WaitForStart, timeRun.eGameModeState);
		Assert.Equal(60.0f, timeRun.GameTimeLeft);
		Engine.Run(0.1f);
		Track();

		TestGame.StartRun();
		timeRun.GameTimeLeft = 0.05f;
		Assert.True(TestGame.RunUntil(() => timeRun.eGameModeState == EGameModeState.Over, 1.0f));
		// The game-over menu button sends its own event and returns to the Menu scene.
		TestGame.Click("PauseMenuBtn");
		Assert.Equal("Btn_TimeRun_GameOver_ToMenu", Analytics.Events.Last().name);
		Assert.Empty(Analytics.Events.Last().data);
		Assert.Equal("Menu", SceneManager.GetActiveScene().name);
		Assert.Empty(TestGame.Errors());
	}
}
