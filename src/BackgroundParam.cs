/*
 * Serializable per-level background data: two slope parameter sets, name, level id, sky and shade
 * colours, and dust settings wrapping an array of Dust entries.
 */
using UnityEngine;

[System.Serializable]
public class BackgroundParam
{
	public SlopeParams     m_SlopeDark;
	public SlopeParams     m_SlopeLight;
	public string          m_Name = string.Empty;
	public ELevel          m_eLevel = ELevel.Invalid;
	public Color           m_Sky = Color.white;
	public DustSettings    m_DustSettings = new DustSettings();
	public Color           m_SlopeMainShadeAbove = Color.black;
}

[System.Serializable]
public class DustSettings
{
	public Dust[] m_DustList; 
}
