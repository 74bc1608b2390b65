/*
 * Pooled background chunk that shows one sprite chosen by its owning BackgroundLayer_Sprites; each
 * time it leaves the pool it is rescaled, sorted and given a new sprite.
 */
using UnityEngine;

public class BackgroundChunk_Sprite : IBackgroundChunk 
{
    private SpriteRenderer m_SpriteRenderer;
    public SpriteRenderer spriteRenderer { get { return m_SpriteRenderer; } }
   
    // Use this for initialization
	void Awake () 
    {
        m_SpriteRenderer = GetComponent<SpriteRenderer>();
	}

    public override void SetShowLayer(bool bShow)
    {
        m_SpriteRenderer.enabled = bShow;
    }

    public override void OnMoveToPool()
    {
        m_SpriteRenderer.enabled = false;
        enabled = false;
    }
	

    public override void SetSharedMaterial(Material material)
    {
        m_SpriteRenderer.sharedMaterial = material;
    }

    public override Material GetSharedMaterial()
    {
        return m_SpriteRenderer.sharedMaterial;
    }

    public override void OnMoveFromPool()
    {
        enabled = true;
        
        CreateRender();
    }

    /// <summary>
    /// The do-while redraws until the index differs from the layer's last one, unless the list
    /// holds exactly one sprite. With three sprites and last index 1 it stops on 0 or 2.
    /// Random.Range on ints excludes the upper bound.
    /// </summary>
    public override void CreateRender()
    {
        BackgroundLayer_Sprites backgroundLayerOwner = BackgroundLayerOwner as BackgroundLayer_Sprites;
        transform.localScale = new Vector3(backgroundLayerOwner.m_Scale, backgroundLayerOwner.m_Scale, 1);
        backgroundLayerOwner.SetSortingOrder(spriteRenderer.GetComponent<Renderer>());

        int index; 
        do
        {
            index = Random.Range(0, backgroundLayerOwner.Sprites.Count);
        }
        while (index == backgroundLayerOwner.LastSpriteUsed && backgroundLayerOwner.Sprites.Count != 1);
        backgroundLayerOwner.LastSpriteUsed = index;

        spriteRenderer.sprite = backgroundLayerOwner.Sprites[index];
        m_SpriteRenderer.enabled = true;
    }


    /// <summary>
    /// Right edge in world x: the sprite's local bounds max x, scaled by the layer's m_Scale, added
    /// to the chunk's world x. The layer places the next chunk there.
    /// </summary>
    public override float GetMaxBoundX()
    {
        float widthScaled = (spriteRenderer.sprite.bounds.max.x) * (BackgroundLayerOwner as BackgroundLayer_Sprites).m_Scale;
        return transform.position.x + widthScaled;
    }
}
