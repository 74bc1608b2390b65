using UnityEngine;

public class Bird : PoolObject
{
	private float m_Timer;
	public Transform m_BirdRendererTrans;
	public Transform m_Transform;
	public SpriteRenderer m_SpriteRenderer;
	public Animator m_Animator;

	/// <summary>
	/// Raises the move from pool event.
	/// </summary>
	public override void OnMoveFromPool()
	{
		// A bird lives 4 seconds after it leaves the pool.
		m_Timer = Time.time + 4.0f;
		m_SpriteRenderer.enabled = true;
		m_Animator.enabled = true;
		enabled = true;
	}

	/// <summary>
	/// Raises the move to pool event.
	/// </summary>
	public override void OnMoveToPool()
	{
		m_SpriteRenderer.enabled = false;
		m_Animator.enabled = false;
		enabled = false;
	}

	void Update()
	{
		if (m_Timer < Time.time)
		{
			// Update carries on after returning to the pool for the rest of this frame, since
			// OnMoveToPool only disables the component.
			PoolObjectBankOwner.MoveToPool(this);
		}

		Vector3 newScale = m_BirdRendererTrans.localScale;
		// When the heading turns past 90 degrees either way (euler angles between 90 and 270), the
		// sprite is mirrored on both axes so it does not fly upside down.
		if (m_Transform.localRotation.eulerAngles.z > 90 && m_Transform.localRotation.eulerAngles.z < 270)
		{
			newScale.x = -Mathf.Abs(newScale.x);
			newScale.y = -Mathf.Abs(newScale.y);
		}
		else
		{
			newScale.x = Mathf.Abs(newScale.x);
			newScale.y = Mathf.Abs(newScale.y);
		}
		if (m_BirdRendererTrans.localScale.x != newScale.x)
			m_BirdRendererTrans.localScale = newScale;

		// Each frame adds a small random turn and a random forward speed of 5 to 10 units per
		// second.
		m_Transform.Rotate(new Vector3(0, 0, Random.Range(-3f, 3f) * Time.deltaTime));
		m_Transform.Translate(new Vector3(Random.Range(5f, 10f) * Time.deltaTime, 0, 0));
	}
}
