using UnityEngine;

/// <summary>
/// Camera rig: tells what the main camera sees and shakes it on request.
/// </summary>
public class GameCamera : MonoBehaviour
{
	static GameCamera s_Singleton = null;

	/// <summary>
	/// Scales the UI with the screen, beside the DPI.
	/// </summary>
	public float m_CoefScreenResolution = 1.0f;
	public float m_ShakeAmplitude = 0.3f;

	bool m_bGameLoaded = false;
	float m_ShakeEndTime = -1.0f;

	public static GameCamera Singleton
	{
		get { return s_Singleton; }
	}

	/// <summary>
	/// Left edge of the world the main camera sees.
	/// </summary>
	public float BoundScreenMinX
	{
		get { return Camera.main.transform.position.x - Camera.main.orthographicSize * Camera.main.aspect; }
	}

	public float BoundScreenMaxX
	{
		get { return Camera.main.transform.position.x + Camera.main.orthographicSize * Camera.main.aspect; }
	}

	/// <summary>
	/// Turns true once every object of the scene has started.
	/// </summary>
	public bool bGameLoaded
	{
		get { return m_bGameLoaded; }
	}

	public float CoefScreenResolution
	{
		get { return m_CoefScreenResolution; }
	}

	void Awake()
	{
		s_Singleton = this;
	}

	void Start()
	{
		m_bGameLoaded = true;
	}

	void StartShake(float duration)
	{
		m_ShakeEndTime = Mathf.Max(m_ShakeEndTime, Time.time + duration);
	}

	void LateUpdate()
	{
		// The shake moves the camera inside the rig, so the rig's follow is left alone.
		Vector3 offset = Vector3.zero;
		if (Time.time < m_ShakeEndTime)
		{
			offset = new Vector3(Random.Range(-m_ShakeAmplitude, m_ShakeAmplitude), Random.Range(-m_ShakeAmplitude, m_ShakeAmplitude), 0.0f);
		}
		Camera.main.transform.localPosition = new Vector3(offset.x, offset.y, Camera.main.transform.localPosition.z);
	}
}
