using UnityEngine;

/// <summary>
/// Sprites shown in texts, and colour helpers.
/// </summary>
public class GameUtils : MonoBehaviour
{
	static GameUtils s_Singleton = null;

	public Sprite m_SpriteUp;
	public Sprite m_SpriteCloud;
	public Sprite m_SpriteFever;
	public Sprite m_SpriteSpace;

	public static GameUtils Singleton
	{
		get { return s_Singleton; }
	}

	void Awake()
	{
		s_Singleton = this;
	}

	public Sprite SpriteUp { get { return m_SpriteUp; } }
	public Sprite SpriteCloud { get { return m_SpriteCloud; } }
	public Sprite SpriteFever { get { return m_SpriteFever; } }
	public Sprite SpriteSpace { get { return m_SpriteSpace; } }

	/// <summary>
	/// The colour paired with a primary one: the opposite hue, same saturation and brightness.
	/// </summary>
	public static Color getSecondaryColor(Color color)
	{
		HSBColor hsbColor = new HSBColor(color);
		hsbColor.h = Mathf.Repeat(hsbColor.h + 0.5f, 1.0f);
		return hsbColor.ToColor();
	}
}
