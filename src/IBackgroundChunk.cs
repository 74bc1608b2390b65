/*
 * Contract for one pooled piece of a background layer. The owning layer sets BackgroundLayerOwner
 * when it instantiates the chunk, and the chunk types read their sprite, material and size
 * settings through it.
 */
using UnityEngine;

public abstract class IBackgroundChunk : MonoBehaviour
{
    private IBackgroundLayerChunk m_BackgroundLayerOwner;
    public IBackgroundLayerChunk BackgroundLayerOwner
    {
        get { return m_BackgroundLayerOwner; }
        set { m_BackgroundLayerOwner = value; }
    }

    public abstract void CreateRender();
    public abstract void SetShowLayer(bool bShow);
    public abstract float GetMaxBoundX();
    public abstract void OnMoveFromPool();
    public abstract void OnMoveToPool();
    public abstract void SetSharedMaterial(Material material);
    public abstract Material GetSharedMaterial();
}
