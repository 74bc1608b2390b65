/*
 * Toggle button for sound effects. Its sprite mirrors GameMusic.bPlayAudioEffect, the flag that
 * decides whether GameMusic.PlayAudioEffect spawns any sound, and a press flips the flag and
 * redraws the sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class GUIAudioEffect : MonoBehaviour 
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
		if(GameMusic.Instance().bPlayAudioEffect)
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
		GameMusic.Instance().bPlayAudioEffect = !GameMusic.Instance().bPlayAudioEffect;
		UpdateBtn();
	}
}
