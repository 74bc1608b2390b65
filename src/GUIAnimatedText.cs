/*
 * Enlarges a GUIText by six points while the pointer is over it, then restores the size stored at
 * Start; for example, 20 becomes 26 and returns to 20.
 */
using UnityEngine;

public class GUIAnimatedText : MonoBehaviour 
{
	GUIText m_GUIText;
	int m_FontSize;

	void Start () 
	{
		m_GUIText = GetComponent<GUIText>();
		m_FontSize = m_GUIText.fontSize;
	}

	void OnCustomMouseEnter()
	{
		m_GUIText.fontSize = m_FontSize + 6;
	}

	void OnCustomMouseExit()
	{
		m_GUIText.fontSize = m_FontSize;
	}
}
