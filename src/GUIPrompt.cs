using System.Collections.Generic;
using UnityEngine;
using TMPro;

public enum EGUIPromptPriotity
{
	Medium,
	High,
}

public enum EGUIPromptType
{
	Simple,
	CenterScreen,
	TopRight,
}

/// <summary>
/// Prints messages on screen for a while, one at a time per place, high-priority ones first.
/// </summary>
public class GUIPrompt : MonoBehaviour
{
	class Message
	{
		public string m_Text;
		public EGUIPromptPriotity m_Priority;
		public Color m_Color;
	}

	static GUIPrompt s_Instance = null;

	/// <summary>
	/// One text per EGUIPromptType, in the enum's order.
	/// </summary>
	public TextMeshProUGUI[] m_Texts = new TextMeshProUGUI[3];
	public float m_DisplayDuration = 1.0f;

	List<Message>[] m_Waiting = { new List<Message>(), new List<Message>(), new List<Message>() };
	float[] m_HideTimes = new float[3];

	public static GUIPrompt Instance()
	{
		return s_Instance;
	}

	void Awake()
	{
		s_Instance = this;
		foreach (TextMeshProUGUI text in m_Texts)
		{
			text.enabled = false;
		}
	}

	public void PrintMessage(string text, EGUIPromptPriotity priority, Color color, EGUIPromptType type)
	{
		List<Message> waiting = m_Waiting[(int)type];
		// A message goes after the ones of its priority or higher.
		int index = waiting.FindIndex(message => message.m_Priority < priority);
		waiting.Insert(index < 0 ? waiting.Count : index, new Message { m_Text = text, m_Priority = priority, m_Color = color });
		ShowNext((int)type);
	}

	void ShowNext(int type)
	{
		TextMeshProUGUI text = m_Texts[type];
		if ((text.enabled && Time.time < m_HideTimes[type]) || m_Waiting[type].Count == 0)
			return;

		Message message = m_Waiting[type][0];
		m_Waiting[type].RemoveAt(0);
		text.text = message.m_Text;
		text.color = message.m_Color;
		text.enabled = true;
		m_HideTimes[type] = Time.time + m_DisplayDuration;
	}

	void Update()
	{
		for (int type = 0; type < m_Texts.Length; ++type)
		{
			if (m_Texts[type].enabled && Time.time >= m_HideTimes[type])
			{
				m_Texts[type].enabled = false;
			}
			ShowNext(type);
		}
	}
}
