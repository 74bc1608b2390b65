/*
 * Shared settings and per-frame motion for background layers. SetSettings keeps a reference to the
 * settings object, and the sorting and translation getters read through it, so they need
 * SetSettings to have run first. Update moves the layer by the player pawn's per-frame movement,
 * scaled per axis.
 */
using UnityEngine;

[System.Serializable]
public class IBackgroundLayerSettings
{
    public eTranslateType m_TranslateType;
    public string m_RenderSortingLayerName = "Background"; 
    public int m_RenderSortingOrder = 0;
    public Vector2 m_TranslateCoef = Vector2.one;
    public bool bLayerActive = true;
}

public abstract class IBackgroundLayer : MonoBehaviour 
{
    private IBackgroundLayerSettings m_IBackgroundLayerSettings = null;
    public bool m_bShowLayer = true;

    public virtual void SetSettings(IBackgroundLayerSettings settings)
    { 
        m_IBackgroundLayerSettings = settings; 
    }

    public bool bShowLayer
    {
        get { return m_bShowLayer; }
        // SetShowLayer runs only when the value actually changes; writing m_bShowLayer directly
        // skips it.
        set
        {
            if (value != m_bShowLayer)
            {
                m_bShowLayer = value;
                SetShowLayer(value);
            }
        }
    }

    protected abstract void SetShowLayer(bool bShow);

    public void SetSortingOrder(Renderer _renderer)
    {
        _renderer.sortingLayerName = RenderSortingLayerName;
        _renderer.sortingOrder = RenderSortingOrder;
    }

    public string RenderSortingLayerName
    {
        get { return m_IBackgroundLayerSettings.m_RenderSortingLayerName; }
    }

    public int RenderSortingOrder
    {
        get { return m_IBackgroundLayerSettings.m_RenderSortingOrder; }
    }

    public eTranslateType TranslateType
    {
        get { return m_IBackgroundLayerSettings.m_TranslateType; }
    }

    public Vector2 TranslateCoef
    {
        get { return m_IBackgroundLayerSettings.m_TranslateCoef; }
    }

    /// <summary>
    /// With a pawn DeltaPosition.x of 2 and a TranslateCoef.x of 0.5, RelToCameraX moves the layer
    /// 1 unit along x this frame. None leaves it where it is, and nothing moves while no player
    /// instance exists.
    /// </summary>
    protected virtual void Update()
    {
        ShuttlePlayerController player = ShuttlePlayerController.Instance();
        if (player != null)
        {
            switch (TranslateType)
            {
                case eTranslateType.None:
                    break;

                case eTranslateType.RelToCameraX:
                    translate(player.Pawn.DeltaPosition.x * TranslateCoef.x, 0);
                    break;

                case eTranslateType.RelToCameraXY:
                    translate(player.Pawn.DeltaPosition.x * TranslateCoef.x, player.Pawn.DeltaPosition.y * TranslateCoef.y);
                    break;
            }
        }
    }

    public abstract void translate(float x, float y);
}

public enum eTranslateType
{
    None,
    RelToCameraX,
    RelToCameraXY,
}
