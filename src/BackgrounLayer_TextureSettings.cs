/*
 * Serializable layer settings holding a size that defaults to 10 by 10.
 */
using UnityEngine;

[System.Serializable]
public class BackgrounLayer_TextureSettings : IBackgroundLayerChunkSettings 
{
	public Vector2 m_Size = new Vector2(10.0f, 10.0f);
}
