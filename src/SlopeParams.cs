using UnityEngine;

public enum ELevel
{
	Invalid = -1,
	ProceduralSimple,
}

/// <summary>
/// The first three values are drawn at random by Slope, so they must stay 0 to 2.
/// </summary>
public enum EProceduralGenerationType
{
	Monochrome = 0,
	Bicolore = 1,
	WhiteAndColor = 2,
	None,
}

/// <summary>
/// Look and spawns of one level of a slope.
/// </summary>
[System.Serializable]
public class SlopeParams
{
	public ELevel m_eLevel = ELevel.Invalid;
	public Material m_SharedMaterial;
	public Material m_SharedMaterialTopLayer;
	public Material m_SharedMaterialShadeAbove;
	public Color m_PrimaryColor = Color.white;
	public Color m_SecondaryColor = Color.white;
	public EProceduralGenerationType m_ProceduralGenerationType = EProceduralGenerationType.Monochrome;
	public Sprite m_SpriteTopLayer;
	/// <summary>
	/// Thickness of the top layer strip; 0 builds no top layer mesh.
	/// </summary>
	public float m_TopLayer = 1.0f;
	public SpawnManager[] m_SpawnManager = new SpawnManager[0];

	public SlopeParams()
	{
	}

	public SlopeParams(SlopeParams other)
	{
		m_eLevel = other.m_eLevel;
		m_SharedMaterial = other.m_SharedMaterial;
		m_SharedMaterialTopLayer = other.m_SharedMaterialTopLayer;
		m_SharedMaterialShadeAbove = other.m_SharedMaterialShadeAbove;
		m_PrimaryColor = other.m_PrimaryColor;
		m_SecondaryColor = other.m_SecondaryColor;
		m_ProceduralGenerationType = other.m_ProceduralGenerationType;
		m_SpriteTopLayer = other.m_SpriteTopLayer;
		m_TopLayer = other.m_TopLayer;
		m_SpawnManager = other.m_SpawnManager;
	}
}
