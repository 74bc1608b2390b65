/*
 * Serializable set of thirty tuning floats, all defaulting to 1, in ten triples suffixed _S, _B
 * and _A: one triple each for LightDark, SlopeDark, LightLight, SlopeLight, LightSky, Sky, Dust1,
 * Dust2, TreeFront and TreeFront2.
 */
using UnityEngine;

[System.Serializable]
public class ProceduralParams
{
	public float m_LightDark_S = 1; 
	public float m_LightDark_B = 1;
	public float m_LightDark_A = 1;
	
	public float m_SlopeDark_S = 1;
	public float m_SlopeDark_B = 1;
	public float m_SlopeDark_A = 1;
	
	public float  m_LightLight_S = 1; 
	public float  m_LightLight_B = 1;
	public float  m_LightLight_A = 1;
	
	public float  m_SlopeLight_S = 1;
	public float  m_SlopeLight_B = 1;
	public float  m_SlopeLight_A = 1;
	
	public float  m_LightSky_S = 1;
	public float  m_LightSky_B = 1;
	public float  m_LightSky_A = 1;
	
	public float  m_Sky_S = 1;
	public float  m_Sky_B = 1;
	public float  m_Sky_A = 1;
	
	public float  m_Dust1_S = 1;
	public float  m_Dust1_B = 1;
	public float  m_Dust1_A = 1;

	public float  m_Dust2_S = 1;
	public float  m_Dust2_B = 1;
	public float  m_Dust2_A = 1;

	public float  m_TreeFront_S = 1;
	public float  m_TreeFront_B = 1;
	public float  m_TreeFront_A = 1;

	public float  m_TreeFront2_S = 1;
	public float  m_TreeFront2_B = 1;
	public float  m_TreeFront2_A = 1;
}
