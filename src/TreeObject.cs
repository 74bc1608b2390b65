using UnityEngine;

/// <summary>
/// A pooled tree: shown while out of its bank, and sent back once it has left the screen on the
/// left or its slope is hidden.
/// </summary>
public class TreeObject : PoolObject
{
	public SpriteRenderer m_SpriteRenderer;
	public float m_Width = 4.0f;

	public override void OnMoveFromPool()
	{
		m_SpriteRenderer.enabled = true;
		enabled = true;
	}

	public override void OnMoveToPool()
	{
		m_SpriteRenderer.enabled = false;
		enabled = false;
	}

	void Update()
	{
		IBackgroundLayer layer = GetComponentInParent<IBackgroundLayer>();
		if (transform.position.x + m_Width < GameCamera.Singleton.BoundScreenMinX || (layer != null && !layer.bShowLayer))
		{
			PoolObjectBankOwner.MoveToPool(this);
		}
	}
}
