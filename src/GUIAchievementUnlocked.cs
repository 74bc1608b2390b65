/*
 * Shows an achievement popup through one shared instance. Awake registers the instance and hides
 * every part of the popup. ShowAchievement sets the text, turns the parts on and replays the Show
 * state from its start. OnShown hides the parts again and reports to GameAchievementManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIAchievementUnlocked : MonoBehaviour 
{
	static GUIAchievementUnlocked s_Instance = null;

	public Image m_Background;
	public Text m_Text;

	public Image m_Icon;

	public Animator m_Animator;

	public static GUIAchievementUnlocked Instance()
	{
		return s_Instance;
	}

	void Awake()
	{
		s_Instance = this;

		SetUIActive(false);
	}

	void SetUIActive(bool bActive)
	{
		m_Background.enabled = bActive;
		m_Text.enabled = bActive;
		m_Animator.enabled = bActive;
		m_Icon.enabled = bActive;
	}

	public void ShowAchievement(string text)
	{
		m_Text.text = text;

		SetUIActive(true);
		
		m_Animator.Play("Show", 0, 0.0f);
	}

	void OnShown()
	{
		SetUIActive(false);
		GameAchievementManager.Instance().AchievementShown();
	}
}
