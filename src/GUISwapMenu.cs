/*
 * Swaps one GUIMenu for another on click. It hides one menu, broadcasts StartDisplay through the
 * other's hierarchy and shows it, and ignores clicks while either menu is mid-transition. It can
 * also show its menu at Start.
 */
using UnityEngine;

public class GUISwapMenu : MonoBehaviour 
{
	public GUIMenu m_ShowMenus;
	public GUIMenu m_HideMenus;

	public bool m_bShowOnStart = false;

	void Start()
	{
		if(m_bShowOnStart)
		{
			m_ShowMenus.Show(this);
		}
	}

	void OnCustomMouseUpAsButton()
	{
		if(m_HideMenus.bChanging || m_ShowMenus.bChanging)
		{
			return;
		}

		m_HideMenus.Hide(this);
		m_ShowMenus.BroadcastMessage("StartDisplay", SendMessageOptions.DontRequireReceiver);
		m_ShowMenus.Show(this);
	}

	public void OnShown()
	{

	}

	/// <summary>
	/// GUIMenu.OnHidden calls this once the hide requested by this swap menu finishes.
	/// </summary>
	public void OnHidden()
	{
        
	}

}
