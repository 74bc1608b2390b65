using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UI object hidden once the game sets the mask it is marked with.
/// </summary>
public class UIConditional : MonoBehaviour
{
	static string s_Mask = string.Empty;
	static List<UIConditional> s_Instances = new List<UIConditional>();

	public string m_Mask = string.Empty;

	public static void SetMask(string mask)
	{
		s_Mask = mask;
		foreach (UIConditional instance in s_Instances)
		{
			instance.UpdateVisibility();
		}
	}

	void Awake()
	{
		s_Instances.Add(this);
		UpdateVisibility();
	}

	void OnDestroy()
	{
		s_Instances.Remove(this);
	}

	void UpdateVisibility()
	{
		if (s_Mask.Length > 0 && m_Mask == s_Mask)
		{
			gameObject.SetActive(false);
		}
	}
}
