/*
 * Animated sub-menu whose Show and Hide set Animator triggers and mark it busy until OnShown or
 * OnHidden clears the flag; calls made while it is busy are dropped. Show also registers it as the
 * major menu's active menu, so that menu's Hide closes it too. OnHidden reports to the GUISwapMenu
 * that asked for the hide.
 */
using UnityEngine;

public class GUIMenu : MonoBehaviour 
{
	public GUIMajorMenu m_MajorMenu;
	
	Animator m_Animator;
	
	GUISwapMenu m_SwapMenu;

	bool m_bChanging = false;
	public bool bChanging { get { return m_bChanging; } }
	
	void Awake()
	{
		m_Animator = GetComponent<Animator>();
	}

	public void Show(GUISwapMenu swapMenu) 
	{
		if(m_bChanging)
		{
			return;
		}

		m_MajorMenu.ActiveMenu = this;

		m_SwapMenu = swapMenu;
		m_Animator.SetTrigger("Show");
		m_bChanging = true;
	}

	public void Hide(GUISwapMenu swapMenu)  
	{
		if(m_bChanging)
		{
			return;
		}

		m_SwapMenu = swapMenu;
		m_Animator.SetTrigger("Hide");
		m_bChanging = true;
	}

	void OnShown()
	{
		m_SwapMenu = null;
		m_bChanging = false;
	}

	void OnHidden()
	{
		// Hide(null), as sent by GUIMajorMenu, leaves no swap menu to notify.
		if(m_SwapMenu != null)
		{
			m_SwapMenu.OnHidden();
			m_SwapMenu = null;
		}

		m_bChanging = false;
	}
}
