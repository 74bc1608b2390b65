/*
 * Turns left-button or single-touch input into custom mouse messages for GUIElements. Each frame,
 * Update classifies the button as pressed, released or held. The handlers hit-test the main
 * camera's GUILayer and broadcast enter, exit and click messages to the element under the pointer
 * and its children. m_ElementOver records which element last got an enter, so moving while held
 * sends exit to it and enter to the new one. Hover messages are sent only while the button is
 * held.
 */
using UnityEngine;

public class InputManager : MonoBehaviour 
{
	GUILayer m_GUILayer;

	void Start () 
	{
		m_GUILayer = Camera.main.GetComponent<GUILayer>();
		// Only one touch is tracked, so touches act as a single pointer.
		Input.multiTouchEnabled = false;
	}

	bool m_bMouseDown;
	GUIElement m_ElementOver;

	void Update () 
	{
		if(Input.GetMouseButtonDown(0))
		{
			// m_bMouseDown keeps a press from being handled twice before its release.
			if(!m_bMouseDown)
			{
				OnCustomMouseDown();
			}

			m_bMouseDown = true;
		}
		else if(Input.GetMouseButtonUp(0))
		{
			if(m_bMouseDown) 
			{
				OnCustomMouseUp();
			}

			m_bMouseDown = false;
		}
		else
		{
			if(m_bMouseDown) 
			{
				OnCustomMouseHoldDown();
			}
		}
	}

	void OnCustomMouseDown()
	{
		GUIElement element = m_GUILayer.HitTest(Input.mousePosition);
		if(element)
		{
			m_ElementOver = element;
			element.gameObject.BroadcastMessage("OnCustomMouseEnter", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnCustomMouseUp()
	{
		// The click goes to whatever element is under the pointer at release, even if the press
		// began on another element.
		GUIElement element = m_GUILayer.HitTest(Input.mousePosition);
		if(element)
		{
			m_ElementOver = null;
			element.gameObject.BroadcastMessage("OnCustomMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
			element.gameObject.BroadcastMessage("OnCustomMouseExit", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnCustomMouseHoldDown()
	{
		GUIElement element = m_GUILayer.HitTest(Input.mousePosition);
		if(element)
		{
			// Still over the same element, so there is nothing to send.
			if(m_ElementOver == element)
			{
				return;
			}

			if(m_ElementOver != null)
			{
				m_ElementOver.gameObject.BroadcastMessage("OnCustomMouseExit", SendMessageOptions.DontRequireReceiver);
			}

			m_ElementOver = element;
			element.gameObject.BroadcastMessage("OnCustomMouseEnter", SendMessageOptions.DontRequireReceiver);

		}
		else if(m_ElementOver)
		{
			m_ElementOver.gameObject.BroadcastMessage("OnCustomMouseExit", SendMessageOptions.DontRequireReceiver);
			m_ElementOver = null;
		}
	}
}
