/*
 * Keeps a typed reference to its settings, cached by SetSettings, so Size can read m_Size; Awake
 * sends the serialized m_Settings down that path.
 */
using UnityEngine;

public class BackgrounLayer_Texture : IBackgroundLayerChunk 
{	
	BackgrounLayer_TextureSettings		m_BackgrounLayer_TextureSettings = null;
	public BackgrounLayer_TextureSettings		m_Settings = new BackgrounLayer_TextureSettings();
	public BackgrounLayer_TextureSettings Settings { 
		get
		{
			return m_Settings;
		}
		set
		{
			// Replacing m_Settings does not re-cache it; Size keeps the old value until
			// SetSettings runs again.
			m_Settings = value;
		}
	
	}
	
	public override void SetSettings(IBackgroundLayerSettings settings)
	{
		if(m_BackgrounLayer_TextureSettings != settings) 
		{
			// The as-cast yields null for any other settings type, and Size then throws.
			m_BackgrounLayer_TextureSettings = settings as BackgrounLayer_TextureSettings;
		}
		
		base.SetSettings(settings);
	}
	
	public Vector2 Size 
	{ 
		get{
			return m_BackgrounLayer_TextureSettings.m_Size;
		}
	}
	
	public void Awake()
	{
		SetSettings(m_Settings);
	}
	
}
