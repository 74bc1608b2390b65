using UnityEngine;
using System.Collections;

public class GUIMajorMenu : MonoBehaviour 
{
	public Animator m_GuiAnimator;
	
	GUIMenu m_ActiveMenu;
	public GUIMenu ActiveMenu
	{
		get { return m_ActiveMenu; }
		set { m_ActiveMenu = value; }
	}
	
	void Awake()
	{
	}

	public void Show()
	{
		if(!gameObject.activeSelf)
		{
			gameObject.SetActive(true);

			if(m_GuiAnimator != null)
			{
				m_GuiAnimator.SetTrigger("Show");
			}
		}
	}

	public void Hide()
	{
		if(gameObject.activeSelf)
		{
			// Hiding waits for the animation, so it runs as a coroutine.
			StartCoroutine("HideInternal");
		}
	}

	public IEnumerator HideInternal()
	{
		if(m_GuiAnimator != null)
		{
			m_GuiAnimator.SetTrigger("Hide");
		}

		if(m_ActiveMenu != null)
		{
			m_ActiveMenu.Hide(null);
		}
			
		// Fixed 1 s, assumed to cover the Hide animation before the object is turned off.
		yield return new WaitForSeconds(1.0f);

		gameObject.SetActive(false);
	}
}
