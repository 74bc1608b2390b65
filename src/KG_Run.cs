using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hills of the runs: each call adds a hill top and a valley. Hills get longer and higher with the
/// level, and drift up or down by pseudo-random variations that a reset brings back to neutral.
/// </summary>
public class KG_Run : KeypointGenerator
{
	public float m_DistMin = 25.0f;
	public float m_DistMax = 40.0f;
	public float m_DistPerLevel = 3.0f;
	public float m_HeightMin = 10.0f;
	public float m_HeightMax = 18.0f;
	public float m_HeightPerLevel = 2.0f;
	/// <summary>
	/// Most a variation moves per hill; variations stay within 0.5 to 1.5.
	/// </summary>
	public float m_VariationStep = 0.15f;

	int m_Level = 1;
	float m_VariationUp = 1.0f;
	float m_VariationDown = 1.0f;

	public override void SetLevel(int level)
	{
		m_Level = level;
	}

	public override void ResetRandomVariationsUp()
	{
		m_VariationUp = 1.0f;
	}

	public override void ResetRandomVariationsDown()
	{
		m_VariationDown = 1.0f;
	}

	public override void GenerateKeypoint(List<SlopeKeypoint> keypoints)
	{
		SlopeKeypoint lastKeypoint = keypoints[keypoints.Count - 1];
		float groundHeight = lastKeypoint.groundHeight;

		m_VariationUp = Mathf.Clamp(m_VariationUp + Random.Range(-m_VariationStep, m_VariationStep), 0.5f, 1.5f);
		m_VariationDown = Mathf.Clamp(m_VariationDown + Random.Range(-m_VariationStep, m_VariationStep), 0.5f, 1.5f);

		// Hill top
		SlopeKeypoint top = new SlopeKeypoint(lastKeypoint);
		top.position.x += (Random.Range(m_DistMin, m_DistMax) + m_Level * m_DistPerLevel) * m_VariationUp;
		top.position.y = groundHeight + (Random.Range(m_HeightMin, m_HeightMax) + m_Level * m_HeightPerLevel) * m_VariationUp;
		AddKeypoint(keypoints, top);

		// Valley back on the ground
		SlopeKeypoint valley = new SlopeKeypoint(top);
		valley.position.x += (Random.Range(m_DistMin, m_DistMax) + m_Level * m_DistPerLevel) * m_VariationDown;
		valley.position.y = groundHeight;
		AddKeypoint(keypoints, valley);
	}
}
