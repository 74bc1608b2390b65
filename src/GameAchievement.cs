/*
 * Models one achievement as a HIDDEN, REVEALED, UNLOCKED state machine with a step counter, and
 * mirrors each state change to Unity's Social API. Reveal moves HIDDEN to REVEALED. Unlock acts
 * only on REVEALED achievements: it counts down the remaining steps and switches to UNLOCKED when
 * none are left, optionally printing a prompt. Each transition calls UpdateOnline, which reports
 * 0% or 100% progress for the achievements that map to a platform id. The displayed text comes
 * from a localization term keyed by the enum name, with its sprite placeholders expanded.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using System.Xml.Serialization;

public class GameAchievement
{
	
	/// <summary>
	/// Remaining steps for the current run. It is not serialized and is restored from m_NbSteps by
	/// ResetNbStepsLeft.
	/// </summary>
	int m_NbStepsLeft;
	
	[XmlElement("Name")]
	public EGameAchievement m_Name = EGameAchievement.Invalid;
	
	[XmlElement("Description")]
	public string m_Description = string.Empty;
	
	[XmlElement("NbSteps")]
	public int m_NbSteps = 1;
	
	[XmlElement("State")]
	public EGameAchievementState m_State = EGameAchievementState.HIDDEN;

	public GameAchievement()
	{
		// Field initializers have already run here, so this copies the default 1; values assigned
		// afterwards reach the counter only through ResetNbStepsLeft.
		m_NbStepsLeft = m_NbSteps;
	}
	
	public GameAchievement(EGameAchievement name, string description, int nbSteps, EGameAchievementState state = EGameAchievementState.HIDDEN)
	{
		m_Name = name;
		m_Description = description;
		m_NbSteps = nbSteps;
		m_NbStepsLeft = m_NbSteps;
		m_State = state;
	}
	
	public EGameAchievement Name { 
		get {
			return m_Name;
		}
	}
	
	public string Description { 
		get {
			// Looks up a term such as Achievement/ReachT2, then swaps the three placeholders for
			// sprite tags named after the GameUtils sprites.
			string _description = I2.Loc.LocalizationManager.GetTermTranslation("Achievement/" + Name.ToString());
			
			// Replace sprite tags
			_description = _description.Replace("{[SpriteUp]}", "<sprite name=\"" + GameUtils.Singleton.SpriteUp.name + "\">");
			_description = _description.Replace("{[SpriteCloud]}", "<sprite name=\"" + GameUtils.Singleton.SpriteCloud.name + "\">");
			_description = _description.Replace("{[SpriteFever]}", "<sprite name=\"" + GameUtils.Singleton.SpriteFever.name + "\">");
			
			return _description;
		}
	}

	public void ResetNbStepsLeft()
	{
		m_NbStepsLeft = m_NbSteps;
	}
	
	/// <summary>
	/// Returns the steps still needed, not the configured total.
	/// </summary>
	public int NbSteps {
		get {
			return m_NbStepsLeft;
		}
	}
	
	/// <summary>
	/// True while steps remain; Unlock treats false as completed.
	/// </summary>
	public bool IsIncremental()
	{
		return m_NbStepsLeft > 0;
	}
	
	public EGameAchievementState State{
		get {
			return m_State;
		}
	}
	
	private string GetAchievementId(EGameAchievement eAchievement)
	{
		// Only these five have platform ids; every other value yields an empty string, and
		// UpdateOnline then reports nothing for it.
		switch(eAchievement)
		{
			case EGameAchievement.ReachT2: return "ACHIEVEMENT_ID_REACH_TERRITORY_2";
			case EGameAchievement.TouchTheClouds: return "ACHIEVEMENT_ID_DO_CLOUD_TOUCH";
			case EGameAchievement.Fever5s: return "ACHIEVEMENT_ID_STAY_5S_IN_FEVER_MODE";
			case EGameAchievement.LevelUp: return "ACHIEVEMENT_ID_LEVEL_UP";
			case EGameAchievement.ReachT10: return "ACHIEVEMENT_ID_REACH_TERRITORY_10";
		}
		return string.Empty;
	}
	
	public void Reveal()
	{
		// Only HIDDEN advances, so repeat calls do nothing.
		if(State != EGameAchievementState.HIDDEN) return;
		
		m_State = EGameAchievementState.REVEALED;
		
		// Online
		UpdateOnline();
	}

	public void Unlock(bool bIgnoreSteps, bool bShow)
	{
		// We can only have an achievement unlocked if revealed !
		if(State != EGameAchievementState.REVEALED) return;
		
		// With 20 steps, twenty normal calls are needed, and the twentieth leaves 0 and unlocks;
		// bIgnoreSteps completes at once, as LoadLevel does for saved unlocks.
		if(bIgnoreSteps) m_NbStepsLeft = 0;
		else if(m_NbStepsLeft > 0) m_NbStepsLeft--;
		
		// Completed ?
		if(!IsIncremental())
		{
			m_State = EGameAchievementState.UNLOCKED;
			
			// Show it oh popup prompt
			if(bShow)
			{
				GUIPrompt.Instance().PrintMessage("<s> " + Description + " </s>", EGUIPromptPriotity.High, Color.white, EGUIPromptType.TopRight);
			}
			
			// Online
			UpdateOnline();
		}
	}
	
	public void ShowAchievement()
	{
		GameAchievementManager.Instance().ShowAchievement(m_Name);
	}
	
	public void UpdateOnline()
	{
		// Nothing is reported without an authenticated local user, and the success callbacks are
		// ignored.
		if(!Social.localUser.authenticated) return;
		
		string achievementId = GetAchievementId(m_Name);

		switch(State)
		{
			case EGameAchievementState.HIDDEN:
				break;

			case EGameAchievementState.REVEALED:
				UnityEngine.Debug.Log("[Achievement] Reveal " + m_Name.ToString());
				if(achievementId != string.Empty)
					Social.ReportProgress(achievementId, 0f, success => {});
				break;
				
			case EGameAchievementState.UNLOCKED:
				// An unlock stays, whatever steps a new run has reset.
				UnityEngine.Debug.Log("[Achievement] Unlock " + m_Name.ToString());
				if(achievementId != string.Empty)
					Social.ReportProgress(achievementId, 100f, success => {});
				break;
		}
	}
}

/// <summary>
/// The 30 goals, three a level in the order of GameAchievementManager.SetAchievements.
/// </summary>
public enum EGameAchievement
{
	ReachT2,
	Sweep7,
	Collect20Stars,
	ReachT3,
	TouchTheClouds,
	Fever5s,
	Score300T1,
	Up5onT3,
	Collect60Stars,
	ReachT4,
	FeverMode5X,
	Score4000Points,
	Do32Up,
	ReachT3InFever,
	Fever17s,
	ReachT5,
	ReachT2NoFever,
	Score6000Points,
	Do10CloudTouches,
	Do5CloudTouchesInFever,
	Do2CloudTouchT5,
	ReachT7,
	ReachT2NoUp,
	Fever34s,
	ReachT8,
	Score17500Points,
	Do10UpT1,
	ReachT10,
	FlyThroughT4InFever,
	Do20CloudTouchesNotInFever,
	LevelUp,
	Invalid,
}

public enum EGameAchievementState
{
	HIDDEN,
	REVEALED,
	UNLOCKED,
}
