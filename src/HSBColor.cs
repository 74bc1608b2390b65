/*
 * Converts colours between RGB and hue, saturation and brightness. The Color constructor finds the
 * hue from whichever channel is largest, and ToColor rebuilds the channels from the sixth of the
 * hue circle the hue falls in.
 */
using UnityEngine;

/// <summary>
/// Colour as hue, saturation and brightness, each from 0 to 1, with alpha.
/// </summary>
public struct HSBColor
{
	public float h;
	public float s;
	public float b;
	public float a;

	public HSBColor(float _h, float _s, float _b, float _a = 1.0f)
	{
		h = _h;
		s = _s;
		b = _b;
		a = _a;
	}

	public HSBColor(Color color)
	{
		float max = Mathf.Max(color.r, color.g, color.b);
		float min = Mathf.Min(color.r, color.g, color.b);
		float delta = max - min;

		h = 0.0f;
		if (delta > 0.0f)
		{
			// Example: for (1, 0.5, 0), red is the largest channel and delta is 1, so h = 0.5, and
			// 0.5 / 6 gives about 0.083.
			if (max == color.r)
				h = (color.g - color.b) / delta;
			else if (max == color.g)
				h = 2.0f + (color.b - color.r) / delta;
			else
				h = 4.0f + (color.r - color.g) / delta;
			// Hue sixths wrap round to 0..1.
			h = Mathf.Repeat(h / 6.0f, 1.0f);
		}
		s = max > 0.0f ? delta / max : 0.0f;
		b = max;
		a = color.a;
	}

	public Color ToColor()
	{
		// Repeat maps any hue into 0..1, and the % 6 sends a rounded result of exactly 1 back to
		// sector 0.
		float hue = Mathf.Repeat(h, 1.0f) * 6.0f;
		int sector = Mathf.FloorToInt(hue) % 6;
		float f = hue - Mathf.Floor(hue);
		float p = b * (1.0f - s);
		float q = b * (1.0f - s * f);
		float t = b * (1.0f - s * (1.0f - f));

		switch (sector)
		{
			case 0: return new Color(b, t, p, a);
			case 1: return new Color(q, b, p, a);
			case 2: return new Color(p, b, t, a);
			case 3: return new Color(p, q, b, a);
			case 4: return new Color(t, p, b, a);
			default: return new Color(b, p, q, a);
		}
	}
}
