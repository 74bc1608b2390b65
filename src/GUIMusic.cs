/*
 * Toggle button for music. Its sprite mirrors GameMusic.bPlayMusic, and a press flips the flag;
 * turning music off stops both music sources at once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class GUIMusic : MonoBehaviour 
{
	public Sprite m_SpriteAudioOn;
	public Sprite m_SpriteAudioOff;

	Image m_Image;

	void Start () 
	{
		m_Image = GetComponent<Image>();
		UpdateBtn();
	}

	void UpdateBtn()
	{
		if(GameMusic.Instance().bPlayMusic)
		{
			m_Image.sprite = m_SpriteAudioOn;
		}
		else
		{
			m_Image.sprite = m_SpriteAudioOff;
		}
	}

	public void OnPress()
	{
		GameMusic.Instance().bPlayMusic = !GameMusic.Instance().bPlayMusic;
		UpdateBtn();
	}
}
