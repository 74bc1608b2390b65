using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Adds keypoints at the end of a slope's list; each generator gives the hills their shape.
/// </summary>
public abstract class KeypointGenerator : MonoBehaviour
{
	/// <summary>
	/// Step of the flat stretch at a level change: x between its keypoints, y the height it
	/// starts from.
	/// </summary>
	public Vector2 m_KeypointUnitDist = new Vector2(10.0f, 5.0f);

	public Vector2 KeypointUnitDistMultiplied
	{
		get { return m_KeypointUnitDist; }
	}

	public abstract void GenerateKeypoint(List<SlopeKeypoint> keypoints);

	public void AddKeypoint(List<SlopeKeypoint> keypoints, SlopeKeypoint keypoint)
	{
		keypoints.Add(keypoint);
	}

	public virtual void SetLevel(int level)
	{
	}

	public virtual void ResetRandomVariationsUp()
	{
	}

	public virtual void ResetRandomVariationsDown()
	{
	}
}
