/*
 * Fills the visible screen width with a left-to-right row of chunks, reusing them through a pool.
 * Each Update first applies the parallax move, then returns chunks whose right edge has passed the
 * screen's left bound. It then appends at most one chunk per frame while the last right edge is
 * short of the screen's right bound plus 3.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class IBackgroundLayerChunkSettings : IBackgroundLayerSettings
{
    public Material m_SharedMaterial = null;
}

public class IBackgroundLayerChunk : IBackgroundLayer
{
    private IBackgroundLayerChunkSettings m_IBackgroundLayerChunkSettings = null;

    public GameObject m_BackgroundChunkPrefab = null;

    /// <summary>
    /// m_BackgroundChunks is ordered by x, leftmost first; pooled chunks stay parented under this
    /// layer and disabled.
    /// </summary>
    private List<IBackgroundChunk> m_BackgroundChunks = new List<IBackgroundChunk>();
    private List<IBackgroundChunk> m_PoolBackgroundChunks = new List<IBackgroundChunk>();

    /// <summary>
    /// The base call comes first, so the sorting getters used by CreateRender already see the new
    /// settings. Chunks are rebuilt only when a different settings object is passed.
    /// </summary>
    public override void SetSettings(IBackgroundLayerSettings settings)
    {
        base.SetSettings(settings);

        if (m_IBackgroundLayerChunkSettings != settings)
        {
            m_IBackgroundLayerChunkSettings = settings as IBackgroundLayerChunkSettings;
            RecreateCurrentChunks();
        }
    }

    public Material SharedMaterial
    {
        get { return m_IBackgroundLayerChunkSettings.m_SharedMaterial; }
    }

    public void RecreateCurrentChunks()
    {
        foreach (IBackgroundChunk chunk in m_BackgroundChunks)
        {
            chunk.CreateRender();
        }
        
    }

    /// <summary>
    /// Takes the most recently pooled chunk, or instantiates the prefab under this layer and sets
    /// this layer as its owner. Either way the chunk rebuilds in OnMoveFromPool and then takes the
    /// layer's current visibility.
    /// </summary>
    private IBackgroundChunk GetBackgroundChunkFromPool()
    {
        IBackgroundChunk backgroundChunk = null;
        if (m_PoolBackgroundChunks.Count > 0)
        {
            backgroundChunk = m_PoolBackgroundChunks[m_PoolBackgroundChunks.Count - 1];
            m_PoolBackgroundChunks.RemoveAt(m_PoolBackgroundChunks.Count - 1);
        }
        else
        {
            GameObject newChunk = Object.Instantiate(m_BackgroundChunkPrefab);
            newChunk.transform.parent = transform;
            newChunk.transform.localPosition = Vector3.zero;
            newChunk.transform.localRotation = Quaternion.identity;
            backgroundChunk = newChunk.GetComponent<IBackgroundChunk>();
            backgroundChunk.BackgroundLayerOwner = this;
        }

        backgroundChunk.OnMoveFromPool();
        
        backgroundChunk.SetShowLayer(bShowLayer);

        return backgroundChunk;
    }

    private void MoveBackgroundChunkBackToPool(IBackgroundChunk backgroundChunk)
    {
        backgroundChunk.OnMoveToPool();

        m_BackgroundChunks.Remove(backgroundChunk);
        m_PoolBackgroundChunks.Add(backgroundChunk);
    }

    private void AddNewChunk()
    {
        IBackgroundChunk newBackgroundChunk = GetBackgroundChunkFromPool();

        if (m_BackgroundChunks.Count == 0)
        {
            // The first chunk starts at the screen's left bound; each later one starts at the
            // previous chunk's right edge, so the row has no gaps.
            newBackgroundChunk.transform.localPosition = new Vector3(GameCamera.Singleton.BoundScreenMinX, 0, 0);
        }
        else
        {
            newBackgroundChunk.transform.localPosition = new Vector3(m_BackgroundChunks[m_BackgroundChunks.Count - 1].GetMaxBoundX(), 0, 0);
        }

        m_BackgroundChunks.Add(newBackgroundChunk);
    }

    protected override void SetShowLayer(bool bShow)
    {
        foreach (IBackgroundChunk chunk in m_BackgroundChunks)
        {
            chunk.SetShowLayer(bShow);
        }
    }

    public override void translate(float translateX, float translateY)
    {
        for (int i = 0; i < m_BackgroundChunks.Count; i++)
        {
            IBackgroundChunk chunk = m_BackgroundChunks[i];

            chunk.transform.position = chunk.transform.position + new Vector3(translateX, translateY, 0);
        }
    }

    protected override void Update()
    {
        base.Update();
        if (!bShowLayer)
            return;

        float boundScreenMinX = GameCamera.Singleton.BoundScreenMinX;
        float boundScreenMaxX = GameCamera.Singleton.BoundScreenMaxX;

        // Removal loops, so several chunks can leave in one frame, but only one is added per
        // frame, and a gap wider than one chunk fills over several frames. Nothing is recycled or
        // added while the layer is hidden.
        while (m_BackgroundChunks.Count > 0 && m_BackgroundChunks[0].GetMaxBoundX() < boundScreenMinX)
        {
            MoveBackgroundChunkBackToPool(m_BackgroundChunks[0]);
        }

        if (m_BackgroundChunks.Count == 0 ||
            m_BackgroundChunks[m_BackgroundChunks.Count - 1].GetMaxBoundX() < boundScreenMaxX + 3)
        {
            AddNewChunk();
        }
    }
}
