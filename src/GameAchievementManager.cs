/*
 * Owns the full achievement table and the three active goals of the current level, stores them in
 * PlayerPrefs and queues unlock popups. Awake rebuilds the table and restores the saved trio, or
 * falls back to the first three goals on a version mismatch or missing keys. It then calls
 * LevelUp, which moves to the next trio of enum values only once all three active goals are
 * UNLOCKED, and never past level 10. Gameplay code reports progress through Unlock and Reveal,
 * which act only in a GMTimeRun mode. Update feeds the popups one at a time from a queue and stays
 * enabled until the queue empties. GetLevel and GetScoreMultiplier are derived from the first
 * active enum value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine.SocialPlatforms;

public class GameAchievementManager : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake; Instance returns null before then.
	/// </summary>
	static GameAchievementManager s_Instance = null;
	
    /// <summary>
    /// Saved under AchievementVersion; a stored value that differs makes LoadLevel discard the
    /// saved goals.
    /// </summary>
    int m_Version = 26;

	public Sprite[] m_AchievementSprites = new Sprite[31]; 
	
	/// <summary>
	/// Keyed by enum value and rebuilt with fresh objects by SetAchievements; Invalid is never a
	/// key, so looking it up throws.
	/// </summary>
	Dictionary<EGameAchievement, GameAchievement> m_AchievementList = new Dictionary<EGameAchievement, GameAchievement>();
	
	Queue<EGameAchievement> m_AchievementToShowList = new Queue<EGameAchievement>();
	/// <summary>
	/// Invalid means no popup is on screen; AchievementShown resets it so Update can dequeue the
	/// next one.
	/// </summary>
	EGameAchievement m_AchievementShowing = EGameAchievement.Invalid;
	
	/// <summary>
	/// The current level's goals; SaveLevel and both string builders read indexes 0 to 2 and throw
	/// with fewer entries.
	/// </summary>
	List<GameAchievement> m_ActiveAchievements = new List<GameAchievement>();
	public List<GameAchievement> ActiveAchievements {
		get
		{
			return m_ActiveAchievements;
		}
	}
	
	public int GetLevel()
	{
		// Each group of three enum values is one level: first value 0 gives (0+3)/3 = 1, value 3
		// gives 2, and value 27 (ReachT10) gives 10.
		return Mathf.RoundToInt(((int)m_ActiveAchievements[0].m_Name + 3) / 3.0f);
	}
	
	public int GetScoreMultiplier()
	{
		// Eight plus twice the level: level 1 gives 8 + 2 = 10, and level 10 gives 28.
		return 8 + Mathf.RoundToInt(((int)m_ActiveAchievements[0].m_Name + 3) / 3.0f * 2.0f);
	}
	
	public bool LevelUp(int ForcedLevel = -1)
	{
        EGameAchievement eNextAchievement = EGameAchievement.ReachT2;
        
        // Automatic next achievement call
        if(ForcedLevel < 0)
        {
            // Check that everything is completed
            foreach(var active in m_ActiveAchievements)
            {
                // A single unfinished goal blocks the automatic advance and leaves the list
                // untouched.
                if(active.State != EGameAchievementState.UNLOCKED)
                {
                    return false;
                }
            }
            
            // Get the next achievement index
            if(m_ActiveAchievements.Count > 0)
            {
                // The next group starts right after the last active value, so goals 0 to 2 lead to
                // 3 (ReachT3); with an empty list the start stays ReachT2.
                eNextAchievement = (EGameAchievement)((int)(m_ActiveAchievements.Last().Name) + 1);
            }
        }
        
        // Specific achievement call
        else
        {
            // Convert achievement number (1, 2, etc..) to enum values
            ForcedLevel--;
            // Level N starts at enum value (N-1)*3; for example, level 4 gives 9 (ReachT4).
            eNextAchievement = (EGameAchievement)(ForcedLevel * 3);
        }
        
		// GetLevel still reads the old list here, so at level 10 (first value 27) no call
		// advances, and a refused call leaves the list unchanged.
		if(m_ActiveAchievements.Count > 0 && GetLevel() >= 10) return false;
		
		// Clear
		m_ActiveAchievements.Clear();
		
		// Add achievements
		for(int i = (int)(eNextAchievement); i < (int)(eNextAchievement) + 3 && i < 30; i++)
		{
			// The bound of 30 keeps LevelUp (value 30) out of every group; each added goal is
			// revealed, which also reports it online.
			GameAchievement achievement = m_AchievementList[(EGameAchievement)i];
			m_ActiveAchievements.Add(achievement);
			
			// Reveal
			achievement.Reveal();
		}

		return true;
	}
	
	void Awake()
	{
		s_Instance = this;
		
		// Reset
		LoadLevel(false);
	}
	
	void SetAchievements()
	{
		// Rebuilding discards all states and step counts, so every goal starts HIDDEN; it reads
		// GameUtils.Singleton sprites, so that singleton must exist before Awake runs.
		m_AchievementList.Clear();
		
		// Every step count is 1 except Collect20Stars (20), Collect60Stars (60), Do2CloudTouchT5
		// (2) and Do20CloudTouchesNotInFever (20).
		m_AchievementList[EGameAchievement.ReachT2] = new GameAchievement(EGameAchievement.ReachT2, "Reach territory 2", 1);
		m_AchievementList[EGameAchievement.Sweep7] = new GameAchievement(EGameAchievement.Sweep7, "Do 7 " + "<sprite name=\"" + GameUtils.Singleton.SpriteUp.name + "\">", 1);
		m_AchievementList[EGameAchievement.Collect20Stars] = new GameAchievement(EGameAchievement.Collect20Stars, "Collect 20 stars", 20);
		m_AchievementList[EGameAchievement.ReachT3] = new GameAchievement(EGameAchievement.ReachT3, "Reach territory 3", 1);
		m_AchievementList[EGameAchievement.TouchTheClouds] = new GameAchievement(EGameAchievement.TouchTheClouds, "Touch the clouds", 1);
		m_AchievementList[EGameAchievement.Fever5s] = new GameAchievement(EGameAchievement.Fever5s, "Stay 5s in " + "<sprite name=\"" + GameUtils.Singleton.SpriteFever.name + "\">" + " mode", 1);
		m_AchievementList[EGameAchievement.Score300T1] = new GameAchievement(EGameAchievement.Score300T1, "Score 1500 points", 1);
		m_AchievementList[EGameAchievement.Up5onT3] = new GameAchievement(EGameAchievement.Up5onT3, "Do 5 " + "<sprite name=\"" + GameUtils.Singleton.SpriteUp.name + "\"> on territory 3", 1);
		m_AchievementList[EGameAchievement.Collect60Stars] = new GameAchievement(EGameAchievement.Collect60Stars, "Collect 60 stars", 60);
		m_AchievementList[EGameAchievement.ReachT4] = new GameAchievement(EGameAchievement.ReachT4, "Reach territory 4", 1);
		m_AchievementList[EGameAchievement.FeverMode5X] = new GameAchievement(EGameAchievement.FeverMode5X, "Do 5 " + "<sprite name=\"" + GameUtils.Singleton.SpriteFever.name + "\">", 1);
		m_AchievementList[EGameAchievement.Score4000Points] = new GameAchievement(EGameAchievement.Score4000Points, "Score 4000 points", 1);
		m_AchievementList[EGameAchievement.Do32Up] = new GameAchievement(EGameAchievement.Do32Up, "Do 32 " + "<sprite name=\"" + GameUtils.Singleton.SpriteUp.name + "\">", 1);
		m_AchievementList[EGameAchievement.ReachT3InFever] = new GameAchievement(EGameAchievement.ReachT3InFever, "Reach territory 3 in " + "<sprite name=\"" + GameUtils.Singleton.SpriteFever.name + "\">" + " mode", 1);
		m_AchievementList[EGameAchievement.Fever17s] = new GameAchievement(EGameAchievement.Fever17s, "Stay 17s in " + "<sprite name=\"" + GameUtils.Singleton.SpriteFever.name + "\">" + " mode", 1);
		m_AchievementList[EGameAchievement.ReachT5] = new GameAchievement(EGameAchievement.ReachT5, "Reach territory 5", 1);
		m_AchievementList[EGameAchievement.ReachT2NoFever] = new GameAchievement(EGameAchievement.ReachT2NoFever, "Reach territory 2 without any "  + "<sprite name=\"" + GameUtils.Singleton.SpriteFever.name + "\">", 1);
		m_AchievementList[EGameAchievement.Score6000Points] = new GameAchievement(EGameAchievement.Score6000Points, "Score 6000 points", 1);
		m_AchievementList[EGameAchievement.Do10CloudTouches] = new GameAchievement(EGameAchievement.Do10CloudTouches, "Do 10 " + "<sprite name=\"" + GameUtils.Singleton.SpriteCloud.name + "\">", 1);
		m_AchievementList[EGameAchievement.Do5CloudTouchesInFever] = new GameAchievement(EGameAchievement.Do5CloudTouchesInFever, "Do 5 " + "<sprite name=\"" + GameUtils.Singleton.SpriteCloud.name + "\"> while in " + "<sprite name=\"" + GameUtils.Singleton.SpriteFever.name + "\">" + " mode", 1);
		m_AchievementList[EGameAchievement.Do2CloudTouchT5] = new GameAchievement(EGameAchievement.Do2CloudTouchT5, "Do 2 " + "<sprite name=\"" + GameUtils.Singleton.SpriteCloud.name + "\"> in Territory 5", 2);
		m_AchievementList[EGameAchievement.ReachT7] = new GameAchievement(EGameAchievement.ReachT7, "Reach territory 7", 1);
		m_AchievementList[EGameAchievement.ReachT2NoUp] = new GameAchievement(EGameAchievement.ReachT2NoUp, "Reach Territory 2 without any " + "<sprite name=\"" + GameUtils.Singleton.SpriteUp.name + "\">", 1);
		m_AchievementList[EGameAchievement.Fever34s] = new GameAchievement(EGameAchievement.Fever34s, "Stay 34s in " + "<sprite name=\"" + GameUtils.Singleton.SpriteFever.name + "\">" + " mode", 1);
		m_AchievementList[EGameAchievement.ReachT8] = new GameAchievement(EGameAchievement.ReachT8, "Reach territory 8", 1);
		m_AchievementList[EGameAchievement.Score17500Points] = new GameAchievement(EGameAchievement.Score17500Points, "Score 17500 points", 1);
		m_AchievementList[EGameAchievement.Do10UpT1] = new GameAchievement(EGameAchievement.Do10UpT1, "Do 10 " + "<sprite name=\"" + GameUtils.Singleton.SpriteUp.name + "\"> on territory 1", 1);
		m_AchievementList[EGameAchievement.ReachT10] = new GameAchievement(EGameAchievement.ReachT10, "Reach territory 10", 1);
		m_AchievementList[EGameAchievement.FlyThroughT4InFever] = new GameAchievement(EGameAchievement.FlyThroughT4InFever, "Complete territory 4 in " + "<sprite name=\"" + GameUtils.Singleton.SpriteFever.name + "\">" + " mode", 1);
		m_AchievementList[EGameAchievement.Do20CloudTouchesNotInFever] = new GameAchievement(EGameAchievement.Do20CloudTouchesNotInFever, "Do 20 " + "<sprite name=\"" + GameUtils.Singleton.SpriteCloud.name + "\"> without " + "<sprite name=\"" + GameUtils.Singleton.SpriteFever.name + "\">", 20);
		m_AchievementList[EGameAchievement.LevelUp] = new GameAchievement(EGameAchievement.LevelUp, "Level up!", 1);
		
		// Reveal
		m_AchievementList[EGameAchievement.LevelUp].Reveal();
	}

	/// <summary>
	/// Saves the active trio on each pause message, just as OnApplicationQuit does on exit.
	/// </summary>
	void OnApplicationPause()
	{
		SaveLevel();
	}
	
	void OnApplicationQuit()
	{
		SaveLevel();
	}
    
    public void SaveLevel()
    {
		UnityEngine.Debug.Log("[Achievement] Save");
		
		// Only each slot's enum value and an unlocked flag are stored, not the steps left, so
		// partial progress is lost.
		PlayerPrefs.SetInt("ActiveAchievement1", (int)m_ActiveAchievements[0].Name);
		PlayerPrefs.SetInt("ActiveAchievement1Unlocked", m_ActiveAchievements[0].State == EGameAchievementState.UNLOCKED ? 1 : 0);
		PlayerPrefs.SetInt("ActiveAchievement2", (int)m_ActiveAchievements[1].Name);
		PlayerPrefs.SetInt("ActiveAchievement2Unlocked", m_ActiveAchievements[1].State == EGameAchievementState.UNLOCKED ? 1 : 0);
		PlayerPrefs.SetInt("ActiveAchievement3", (int)m_ActiveAchievements[2].Name);
		PlayerPrefs.SetInt("ActiveAchievement3Unlocked", m_ActiveAchievements[2].State == EGameAchievementState.UNLOCKED ? 1 : 0);
		
		// The version lets LoadLevel reject data saved under a different m_Version.
		PlayerPrefs.SetInt("AchievementVersion", m_Version);
		
		PlayerPrefs.Save();
    }
    
    public void LoadLevel(bool bReset)
    {
        // Fresh objects come first, so restored states build up from HIDDEN.
        SetAchievements();
        
        // Reset
        m_ActiveAchievements.Clear();
        
        // Passing bReset true skips PlayerPrefs entirely and goes straight to the first three
        // goals.
        bool bFallbackReset = bReset;
        
		if(!bFallbackReset)
		{
			if(!PlayerPrefs.HasKey("AchievementVersion") ||PlayerPrefs.GetInt("AchievementVersion") != m_Version)
			{
				UnityEngine.Debug.Log("[Achievement] Wrong data version");
				bFallbackReset = true;
			}
			else if(	!PlayerPrefs.HasKey("ActiveAchievement1") || !PlayerPrefs.HasKey("ActiveAchievement1Unlocked") ||
						!PlayerPrefs.HasKey("ActiveAchievement2") || !PlayerPrefs.HasKey("ActiveAchievement2Unlocked") ||
						!PlayerPrefs.HasKey("ActiveAchievement3") || !PlayerPrefs.HasKey("ActiveAchievement3Unlocked"))
			{
				UnityEngine.Debug.Log("[Achievement] Can't find saved achievements");
				bFallbackReset = true;
			}
			else
			{
				// Saved ints index the rebuilt table directly; a stored value with no table entry
				// throws KeyNotFoundException.
				m_ActiveAchievements.Add(m_AchievementList[(EGameAchievement)PlayerPrefs.GetInt("ActiveAchievement1")]);
				m_ActiveAchievements.Add(m_AchievementList[(EGameAchievement)PlayerPrefs.GetInt("ActiveAchievement2")]);
				m_ActiveAchievements.Add(m_AchievementList[(EGameAchievement)PlayerPrefs.GetInt("ActiveAchievement3")]);
				foreach(var _acheiv in m_ActiveAchievements)
				{
					// Reveal must come first, because Unlock ignores goals that are not REVEALED.
					_acheiv.Reveal();	
				}
				// bIgnoreSteps completes the goal at once and bShow false skips the prompt;
				// UpdateOnline still reports 100% when signed in.
				if(PlayerPrefs.GetInt("ActiveAchievement1Unlocked") == 1) m_ActiveAchievements[0].Unlock(true, false);
				if(PlayerPrefs.GetInt("ActiveAchievement2Unlocked") == 1) m_ActiveAchievements[1].Unlock(true, false);
				if(PlayerPrefs.GetInt("ActiveAchievement3Unlocked") == 1) m_ActiveAchievements[2].Unlock(true, false);
			}
		}
		
		if(bFallbackReset)
        {
            UnityEngine.Debug.Log("[Achievement] Reset achievements");
            // The fallback is the first level: ReachT2, Sweep7 and Collect20Stars.
            m_ActiveAchievements.Add(m_AchievementList[EGameAchievement.ReachT2]);
			m_ActiveAchievements.Add(m_AchievementList[EGameAchievement.Sweep7]);
			m_ActiveAchievements.Add(m_AchievementList[EGameAchievement.Collect20Stars]);
            foreach(var _acheiv in m_ActiveAchievements)
            {
	            _acheiv.Reveal();
            }
        }

		// Advances straight away if all three restored goals were unlocked; otherwise it returns
		// false and keeps the trio.
		LevelUp(-1);
    }
	
	public void ShowAchievement(EGameAchievement eAchievement)
	{
		// Enabling the component lets Unity call Update, which drains the queue; duplicate entries
		// are shown twice.
		m_AchievementToShowList.Enqueue(eAchievement);
		
		// Activate update
		enabled = true;
	}
	
	public void StartNewGameplay()
	{
		// Pending popups are dropped and the one on screen is forgotten, so the next queued popup
		// can display at once.
		m_AchievementToShowList.Clear();
		m_AchievementShowing = EGameAchievement.Invalid;
		
		// Reset all achievements
		foreach(var _achePair in m_AchievementList)
		{
			// Restores every goal's step count, unlocked ones included, without touching any
			// state.
			_achePair.Value.ResetNbStepsLeft();
		}
	}
	
	public void UpdateOnline()
	{
		foreach(var _achePair in m_AchievementList)
		{
			// Re-sends each goal's current state; HIDDEN goals and those without a platform id
			// report nothing.
			_achePair.Value.UpdateOnline();
		}
	}
	
	public void Update()
	{
		// Disables itself once the queue is empty, even while a popup is still on screen;
		// ShowAchievement re-enables it.
		if(m_AchievementToShowList.Count > 0)
		{
			// Only one popup runs at a time: the next is taken only after AchievementShown clears
			// m_AchievementShowing.
			if(m_AchievementShowing == EGameAchievement.Invalid)
			{
				m_AchievementShowing = m_AchievementToShowList.Dequeue();
				
				GUIAchievementUnlocked.Instance().ShowAchievement(m_AchievementList[m_AchievementShowing].Description);
			}
		}
		else enabled = false;
	}
	
	public void AchievementShown()
	{
		// Until this runs, Update takes nothing more from the queue.
		m_AchievementShowing = EGameAchievement.Invalid;
	}
	
	public void Unlock(EGameAchievement eAchievement)
	{
		// Only in Timerun, until it is over
		if(!(GameModeManager.Singleton.CurrentGameMode is GMTimeRun) || GameModeManager.Singleton.CurrentGameMode.eGameModeState == EGameModeState.Over) return;
		
		// Counts one step toward completion and shows a prompt when the last step is done.
		m_AchievementList[eAchievement].Unlock(false, true);
	}
	
	public void Reveal(EGameAchievement eAchievement)
	{
		// Only in Timerun
		if(!(GameModeManager.Singleton.CurrentGameMode is GMTimeRun)) return;
		
		// Unlike Unlock, this does not check whether the run is over.
		m_AchievementList[eAchievement].Reveal();
	}
	
	public string GetCurrentAchievementsStr()
	{
		// Unlocked lines are wrapped in s tags and the others start with a space; three active
		// goals are required.
		List<GameAchievement> achievements = ActiveAchievements;
			
		string achievement1 = achievements[0].Description;
		string achievement2 = achievements[1].Description;
		string achievement3 = achievements[2].Description;

		string strColorBegin = "<s> ";
		string strColorEnd = " </s>";

		int unlockedCount = 0;
		for(int i = 0; i < 3; i++)
		{
			if(achievements[i].State == EGameAchievementState.UNLOCKED) unlockedCount++;
		}
		
		return (achievements[0].State == EGameAchievementState.UNLOCKED ? strColorBegin : " ") + achievement1 + (achievements[0].State == EGameAchievementState.UNLOCKED ? strColorEnd : string.Empty) + "\n" +
				(achievements[1].State == EGameAchievementState.UNLOCKED ? strColorBegin : " ") + achievement2 + (achievements[1].State == EGameAchievementState.UNLOCKED ? strColorEnd : string.Empty) + "\n" +
				(achievements[2].State == EGameAchievementState.UNLOCKED ? strColorBegin : " ") + achievement3 + (achievements[2].State == EGameAchievementState.UNLOCKED ? strColorEnd : string.Empty);
	}
	
	public string GetCurrentAchievementsStrFull()
	{
		// Level
		int Level = GetLevel();
			
		List<GameAchievement> achievements = ActiveAchievements;
			
		// Unlocked lines are wrapped in s tags and the rest are shown plain.
		string achievement1 = achievements[0].Description;
		string achievement2 = achievements[1].Description;
		string achievement3 = achievements[2].Description;

		string strColorBegin = "<s> ";
		string strColorEnd = " </s>";

		int unlockedCount = 0;
		for(int i = 0; i < 3; i++)
		{
			if(achievements[i].State == EGameAchievementState.UNLOCKED) unlockedCount++;
		}
		
		// Stars
		string strStarFull = "<sprite name=\"UI_Star\">";
		// Stars fill from the left by unlocked count at growing sizes of 50%, 75% and 100%, so two
		// unlocked gives full, full, empty.
		string strStarEmpty = "<sprite name=\"UI_StarEmpty\">";

		// Ends with the localized Level and ScoreMultiplier terms; for example, level 1 shows x10.
		return
				"<size=66%><line-height=125%>" + (achievements[0].State == EGameAchievementState.UNLOCKED ? strColorBegin : string.Empty) + achievement1 + (achievements[0].State == EGameAchievementState.UNLOCKED ? strColorEnd : string.Empty) + "\n" +
				"<line-height=125%>" + (achievements[1].State == EGameAchievementState.UNLOCKED ? strColorBegin : string.Empty) + achievement2 + (achievements[1].State == EGameAchievementState.UNLOCKED ? strColorEnd : string.Empty) + "\n" +
				"<line-height=125%>" + (achievements[2].State == EGameAchievementState.UNLOCKED ? strColorBegin : string.Empty) + achievement3 + (achievements[2].State == EGameAchievementState.UNLOCKED ? strColorEnd : string.Empty) + "\n" +
				"<line-height=100%>\n" +
				"<size=50%>" + (unlockedCount > 0 ? strStarFull : strStarEmpty) + " <size=75%>" + (unlockedCount > 1 ? strStarFull : strStarEmpty) + "<size=50%> <size=100%>" + (unlockedCount > 2 ? strStarFull : strStarEmpty) + "\n" +
				"\n" +
				"<size=100%>" + I2.Loc.LocalizationManager.GetTermTranslation("Misc/Level") + " " + Level + "\n" +
				"<size=60%>" + I2.Loc.LocalizationManager.GetTermTranslation("Misc/ScoreMultiplier") + " x" + GetScoreMultiplier();
	}
	
	public static GameAchievementManager Instance()
	{
		return s_Instance;
	}
}
