using UnityEngine;
using System.Collections;

public class GUIMajorMenu : MonoBehaviour 
{
	public Animator m_GuiAnimator;
	
	GUIMenu m_ActiveMenu;
	bool m_bHiding;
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
		// A Show within the Hide delay turns the menu off at once, which stops the pending
		// deactivation, and shows it again as after a finished Hide.
		if(m_bHiding)
		{
			gameObject.SetActive(false);
		}

		if(!gameObject.activeSelf)
		{
			m_bHiding = false;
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
			m_bHiding = true;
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
