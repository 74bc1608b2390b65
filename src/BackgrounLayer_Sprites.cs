/*
 * Configures a chunk layer whose pooled chunks each show one sprite picked from a list. Awake
 * passes the serialized m_Settings into SetSettings, which checks the sprite list before the base
 * chunk layer stores the settings and rebuilds live chunks. The sprite chunks read Sprites,
 * m_Scale and LastSpriteUsed back from this layer.
 */
using UnityEngine;

using System.Collections.Generic;

[System.Serializable]
public class BackgrounLayer_SpritesSettings : IBackgroundLayerChunkSettings
{
    public List<Sprite> m_Sprites = new List<Sprite>();
}

public class BackgroundLayer_Sprites : IBackgroundLayerChunk
{
    private BackgrounLayer_SpritesSettings m_BackgrounLayer_SpritesSettings = null;
    public BackgrounLayer_SpritesSettings m_Settings = new BackgrounLayer_SpritesSettings();
    public float m_Scale = 1;

    public BackgrounLayer_SpritesSettings Settings
    {
        get { return m_Settings; }
        set { m_Settings = value; }
    }

    /// <summary>
    /// Logs an error when a newly passed settings object has no sprites, then always defers to the
    /// chunk layer's version, which stores the settings and recreates any live chunks.
    /// </summary>
    public override void SetSettings(IBackgroundLayerSettings settings)
    { 
        if (m_BackgrounLayer_SpritesSettings != settings)
        {
            m_BackgrounLayer_SpritesSettings = settings as BackgrounLayer_SpritesSettings;
            if (m_BackgrounLayer_SpritesSettings.m_Sprites.Count == 0)
            {
                Debug.LogError("No sprites set in BackgroundLayer_Sprites");
            }
        }

        base.SetSettings(settings);
    }

    public List<Sprite> Sprites
    {
        get { return Settings.m_Sprites; }
    }

    private int m_LastSpriteUsed = -1;
    public int LastSpriteUsed
    {
        get { return m_LastSpriteUsed; }
        set { m_LastSpriteUsed = value; }
    }

    public void Awake()
    {
        SetSettings(m_Settings);
    }
}
