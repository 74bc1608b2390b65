using UnityEngine;

/// <summary>
/// Root of the objects kept across scenes, and the game-wide settings of a run.
/// </summary>
public class Game : MonoBehaviour
{
	static Game s_Instance = null;

	public float m_CloudAltitude = 35.0f;
	public float m_SpaceAltitude = 55.0f;
	/// <summary>
	/// Black means no forced colour: each level then draws its own.
	/// </summary>
	public Color m_ForcedPrimaryColor = Color.black;
	public EProceduralGenerationType m_ProceduralGenerationType = EProceduralGenerationType.None;

	bool m_bListenToPlayerInput = false;
	bool m_bGamePaused = false;

	public static Game Instance()
	{
		return s_Instance;
	}

	void Awake()
	{
		s_Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public bool bListenToPlayerInput
	{
		get { return m_bListenToPlayerInput; }
		set { m_bListenToPlayerInput = value; }
	}

	public bool bGamePaused
	{
		get { return m_bGamePaused; }
		set { m_bGamePaused = value; }
	}

	public float CloudAltitude
	{
		get { return m_CloudAltitude; }
	}

	public float SpaceAltitude
	{
		get { return m_SpaceAltitude; }
	}

	public Color ForcedPrimaryColor
	{
		get { return m_ForcedPrimaryColor; }
	}

	public EProceduralGenerationType ProceduralGenerationType
	{
		get { return m_ProceduralGenerationType; }
	}
}
