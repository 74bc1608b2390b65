/*
 * Plays background music over two AudioSources that trade roles on each new track, so the old
 * track can cross-fade into the new one. It also holds the ambient, music and effect switches,
 * each saved in PlayerPrefs. Update runs the fades: a fade-off started by Mute ends in a muted
 * state that halts automatic playback, and otherwise a new random track starts whenever the
 * current one ends. PlayNextMusic leaves the muted state, and PauseGame and ResumeGame wrap Mute
 * and PlayNextMusic with a flat-level latch.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class GameMusic : MonoBehaviour 
{
	public AudioClip[] m_Musics;

	public AudioClip[] m_AudioOnUpAsButton;
	/// <summary>
	/// Starts at 0, so the first button sound is index 1 when there is more than one clip.
	/// </summary>
	int m_IndexAudioUpAsButton;

	/// <summary>
	/// -1 matches no track, so the first PlayNextMusic may pick any of them.
	/// </summary>
	public int m_CurrentMusicIndex = -1;

	public GameObject m_ForestGameObject;

	bool m_bPlayAmbient = true;
	bool m_bPlayMusic = true;

	/// <summary>
	/// A flat-level PauseGame sets this and only a flat-level ResumeGame clears it; while it is
	/// set, other ResumeGame calls leave music off.
	/// </summary>
	bool m_bFlatLevelNoMusic = false;

	float m_FadeOffDuration = 1.0f;

	public GameObject m_AudioEffectPrefab;
	bool m_bPlayAudioEffect = true;

	// Sources
	public AudioSource m_Source1;
	public AudioSource m_Source2;
	/// <summary>
	/// The source playing or fading in the newest track; m_LastAudioSource is the one fading out.
	/// </summary>
	AudioSource m_CurrentAudioSource;
	AudioSource m_LastAudioSource;

	/// <summary>
	/// Time.time when the latest cross-fade or fade-off began; both fades in Update measure
	/// progress from it.
	/// </summary>
	float m_StartTime;
	/// <summary>
	/// Full volume for both sources, taken from m_Source1 in Awake; every fade runs between 0 and
	/// this value.
	/// </summary>
	float m_InitialVolume;
	bool m_bMute;
	bool m_bFadeOff;
	float m_FadeDuration = 1.0f;

	static GameMusic s_Instance = null;

	public static GameMusic Instance()
	{
		return s_Instance;
	}

	public AudioClip GetAudioOnUpAsButton()
	{
		// Cycles through the clips; with three clips, successive calls return 1, 2, 0, 1. The
		// array must hold at least one clip for the modulo.
		m_IndexAudioUpAsButton = (m_IndexAudioUpAsButton + 1) % m_AudioOnUpAsButton.Length;
		return m_AudioOnUpAsButton[m_IndexAudioUpAsButton];
	}

	public bool bPlayAmbient
	{
		set 
		{
			if(m_bPlayAmbient != value)
			{
				if(value)
				{
					m_ForestGameObject.SetActive(true);
				}
				else
				{
					m_ForestGameObject.SetActive(false);
				}
			}

			m_bPlayAmbient = value;

			// Saved on every set, even when the value is unchanged; Awake reads the same key.
			PlayerPrefs.SetInt ("Ambient", (value)?1:0);
		}
		get
		{
			return m_bPlayAmbient;
		}
	}

	public bool bPlayMusic
	{
		set 
		{
			if(m_bPlayMusic != value)
			{
				if(value)
				{
					// Plays again the clip the current source already holds.
					m_CurrentAudioSource.Play();
				}
				else
				{
					// Stop halts both sources and restores their volumes.
					Stop();
				}
			}

			m_bPlayMusic = value;

			PlayerPrefs.SetInt ("Music", (value)?1:0);
		}
		get
		{
			return m_bPlayMusic;
		}
	}

	public void PauseGame(bool bFlatLevel = false, float fadeOffDuration = 1.0f)
	{
		// Latches once; a non-flat pause never clears it.
		if(!m_bFlatLevelNoMusic &&  bFlatLevel)
		{
			m_bFlatLevelNoMusic = true;
		}

		if(m_bPlayMusic)
		{
			Mute(fadeOffDuration);
		}
	}

	public void ResumeGame(bool bFlatLevel = false)
	{
		if(m_bPlayMusic)
		{
			// This reduces to "flat level or no latch". After PauseGame(true), ResumeGame() does
			// nothing, while ResumeGame(true) restarts music and clears the latch.
			if(bFlatLevel || !bFlatLevel && !m_bFlatLevelNoMusic)
			{
				PlayNextMusic();

				if(bFlatLevel)
				{
					m_bFlatLevelNoMusic = false;
				}
			}
		}
	}

	public void PlayAudioEffect(AudioClip clip)
	{
		if(bPlayAudioEffect)
		{
			// Each effect gets its own instance of the prefab, and its AudioEffect plays the clip.
			GameObject obj = Instantiate(m_AudioEffectPrefab);
			AudioEffect effect = obj.GetComponent<AudioEffect>();
			effect.PlayEffect(clip);
		}
	}

	public bool bPlayAudioEffect
	{
		set 
		{
			m_bPlayAudioEffect = value;

			PlayerPrefs.SetInt ("AudioEffect", (value)?1:0);
		}
		get
		{
			return m_bPlayAudioEffect;
		}
	}

	public void Awake()
	{
		s_Instance = this;

		// Source 1 starts as current, so the first Play swaps to source 2.
		m_CurrentAudioSource = m_Source1;
		m_LastAudioSource = m_Source2;
		m_InitialVolume = m_CurrentAudioSource.volume;

		if(PlayerPrefs.HasKey("Music"))
		{
			// Only the flag is restored here; no source is started or stopped.
			m_bPlayMusic = (PlayerPrefs.GetInt("Music") == 0) ? false : true;
		}

		if(PlayerPrefs.HasKey("Ambient"))
		{
			m_bPlayAmbient = (PlayerPrefs.GetInt("Ambient") == 0) ? false : true;
			// Unlike the setter, this applies the saved ambient state to the forest object
			// directly.
			m_ForestGameObject.SetActive(m_bPlayAmbient);
		}

		if(PlayerPrefs.HasKey("AudioEffect"))
		{
			m_bPlayAudioEffect = (PlayerPrefs.GetInt("AudioEffect") == 0) ? false : true;
		}
	}

	public void Play(AudioClip clip)
	{
		// Asking for the clip that is already playing leaves it running instead of restarting it.
		if(m_CurrentAudioSource.isPlaying && m_CurrentAudioSource.clip == clip)
		{
			return;
		}

		// After the swap, the previous current source becomes the one to fade out.
		AudioSource swap = m_CurrentAudioSource;
		m_CurrentAudioSource = m_LastAudioSource;
		m_LastAudioSource = swap;

		m_CurrentAudioSource.clip = clip;
		m_CurrentAudioSource.time = 0.0f;

		// With music off, the clip is only loaded, not played.
		if(bPlayMusic)
		{
			// If the outgoing source is still playing, the new one starts silent and Update
			// cross-fades the two from m_StartTime; otherwise the new one starts at full volume.
			if(m_LastAudioSource.isPlaying)
			{
				m_StartTime = Time.time;
				m_CurrentAudioSource.volume = 0.0f;
				m_CurrentAudioSource.Play();
			}
			else
			{
				m_CurrentAudioSource.volume = m_InitialVolume;
				m_CurrentAudioSource.Play();
			}
		}
	}

	public void PlayNextMusic()
	{
		// Clears the muted state left by a finished fade-off so Update runs again, and ends a
		// fade-off still running so it does not fade out the new track.
		if(m_bMute)
		{
			Stop();
			m_bMute = false;
		}
		m_bFadeOff = false;

		int newMusicIndex;
		// Redraws while it lands on the current track, unless there is only one track; with tracks
		// 0–2 and current 1, only 0 or 2 is kept. m_Musics must not be empty.
		do
		{
			newMusicIndex = Random.Range(0, m_Musics.Length);
		}while(newMusicIndex == m_CurrentMusicIndex && m_Musics.Length > 1);

		Play(m_Musics[newMusicIndex]);
		m_CurrentMusicIndex = newMusicIndex;
	}

	public void Stop()
	{
		if(m_CurrentAudioSource.isPlaying)
		{
			m_CurrentAudioSource.Stop();
		}

		m_CurrentAudioSource.volume = m_InitialVolume;

		if(m_LastAudioSource.isPlaying)
		{
			m_LastAudioSource.Stop();
		}

		m_LastAudioSource.volume = m_InitialVolume;
	}

	public void Mute(float fadeOffDuration)
	{
		// This only arms the fade; Update lowers the volume.
		m_FadeOffDuration = fadeOffDuration;
		m_bFadeOff = true;
		m_StartTime = Time.time;
	}

	void Update () 
	{
		// While muted, nothing fades and no next track starts until PlayNextMusic clears the flag.
		if(m_bMute)
		{
			return;
		}

		if(m_bFadeOff)
		{
			if(m_CurrentAudioSource.isPlaying)
			{
				// With full volume 0.8 and a 1 s fade-off, progress at 0.5 s is 0.5, SmoothStep
				// gives 0.4, and the volume is 0.4.
				float progress = (Time.time - m_StartTime) / m_FadeOffDuration;

				float sinerp = Mathf.SmoothStep(0.0f, m_InitialVolume, progress);
				sinerp = Mathf.Clamp(sinerp, 0.0f, m_InitialVolume);

				m_CurrentAudioSource.volume = m_InitialVolume - sinerp;
				// An old track still cross-fading goes down with the new one.
				m_LastAudioSource.volume = Mathf.Min(m_LastAudioSource.volume, m_CurrentAudioSource.volume);

				// If Music is stop (not muted);
				if(m_CurrentAudioSource.volume <= 0.05f)
				{
					// Near silence ends the fade-off: both sources stop, the current one gets full
					// volume back for the next Play, and the muted state takes over.
					m_CurrentAudioSource.Stop();
					m_LastAudioSource.Stop();
					m_CurrentAudioSource.volume = m_InitialVolume;
					m_bMute = true;
					m_bFadeOff = false;
				}
			}
		}
		else
		{
			if(m_LastAudioSource.isPlaying)
			{
				// Cross-fade over m_FadeDuration. At 0.25 s of 1 s with full volume 0.8,
				// SmoothStep gives 0.125, so the new track plays at 0.125 and the old one at
				// 0.675.
				float progress = (Time.time - m_StartTime) / m_FadeDuration;

				float sinerp = Mathf.SmoothStep(0.0f, m_InitialVolume, progress);
				sinerp = Mathf.Clamp(sinerp, 0.0f, m_InitialVolume);

				m_CurrentAudioSource.volume = sinerp;
				m_LastAudioSource.volume = m_InitialVolume - sinerp;

				if(m_LastAudioSource.volume <= 0.05f)
				{
					// Once the old source is near silent it stops, and the new one jumps to full
					// volume.
					m_LastAudioSource.Stop();
					m_CurrentAudioSource.volume = m_InitialVolume;
				}
			}
			else if(!m_CurrentAudioSource.isPlaying)
			{
				// Runs whenever the current source is idle, including while music is switched off,
				// when Play only loads the clip.
				PlayNextMusic();
			}
		}
	}
}
