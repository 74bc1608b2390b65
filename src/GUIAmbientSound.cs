/*
 * Toggle button for ambient sound. Its sprite mirrors GameMusic.bPlayAmbient, and a press flips
 * that flag, which GameMusic saves in PlayerPrefs, then redraws the sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class GUIAmbientSound : MonoBehaviour 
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
		if(GameMusic.Instance().bPlayAmbient)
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
		GameMusic.Instance().bPlayAmbient = !GameMusic.Instance().bPlayAmbient;
		UpdateBtn();
	}
}
