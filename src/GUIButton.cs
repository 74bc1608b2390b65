/*
 * Gives a GUITexture button feedback from the messages InputManager broadcasts. Those messages
 * come only while the button is held, so the texture drops to quarter opacity during a press over
 * it. A release plays the next clip from GameMusic's rotating button sounds.
 */
using UnityEngine;

public class GUIButton : MonoBehaviour 
{
	GUITexture m_GUITexture;

	void Start () 
	{
		m_GUITexture = GetComponent<GUITexture>();
	}

	void OnCustomMouseEnter()
	{
		Color c = m_GUITexture.color;
		c.a = 0.25f;
		m_GUITexture.color = c;
	}

	void OnCustomMouseExit()
	{
		Color c = m_GUITexture.color;
		c.a = 1.0f;
		m_GUITexture.color = c;
	}

	void OnCustomMouseUpAsButton()
	{
		AudioClip clip = GameMusic.Instance().GetAudioOnUpAsButton();
		if(clip)
		{
			GameMusic.Instance().PlayAudioEffect(clip);
		}
	}
}
