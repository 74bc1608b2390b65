using UnityEngine;

/// <summary>
/// A part of the background hidden and shown as one at a background change: it turns off and on
/// the layers under it. The pauses space it from the next element.
/// </summary>
public class RotatingElement : MonoBehaviour
{
	public float m_PauseBeforeNextOnHiding = 0.2f;
	public float m_PauseBeforeNextOnShowing = 0.2f;

	public float PauseBeforeNextOnHiding
	{
		get { return m_PauseBeforeNextOnHiding; }
	}

	public float PauseBeforeNextOnShowing
	{
		get { return m_PauseBeforeNextOnShowing; }
	}

	public void Hide(bool bImmediate)
	{
		SetShowLayers(false);
	}

	public void Show(bool bImmediate)
	{
		SetShowLayers(true);
	}

	void SetShowLayers(bool bShow)
	{
		foreach (IBackgroundLayer layer in GetComponentsInChildren<IBackgroundLayer>(true))
		{
			layer.bShowLayer = bShow;
		}
	}
}
