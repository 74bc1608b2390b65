/*
 * Scales the font sizes and offsets of child GUITexts, and the insets of child GUITextures, by one
 * shared factor. Awake computes the factor from screen DPI and the camera's resolution factor, and
 * getTextDpiAdjustCoef returns it.
 */
using UnityEngine;

public class GUITextDpiAdjust : MonoBehaviour 
{
	/// <summary>
	/// Stays 1 until an Awake runs; each later Awake overwrites it.
	/// </summary>
	static float s_TextDpiAdjustCoef = 1.0f;

	public static float getTextDpiAdjustCoef()
	{
		return s_TextDpiAdjustCoef;
	}

	void Awake () 
	{
		float dpiValue = GetDPI();

		// For example, 320 DPI with a resolution factor of 1 gives 2, so a 15-point font becomes
		// 30; 240 DPI gives 1.5, and 22.5 floors to 22.
		s_TextDpiAdjustCoef = (dpiValue / 160.0f) * GameCamera.Singleton.CoefScreenResolution;

		GUIText[] GUITexts = GetComponentsInChildren<GUIText>();
		foreach(GUIText element in GUITexts)
		{
			int intSize = element.fontSize;
			int adjustedSize = Mathf.FloorToInt (intSize * s_TextDpiAdjustCoef);

			Vector2 pixelOffset = element.pixelOffset;
			pixelOffset.x *= s_TextDpiAdjustCoef;
			pixelOffset.y *= s_TextDpiAdjustCoef;

			element.pixelOffset = pixelOffset;

			element.fontSize = adjustedSize;
		}

		GUITexture[] GUITextures = GetComponentsInChildren<GUITexture>();
		foreach(GUITexture element in GUITextures)
		{
			Rect pos = element.pixelInset;

			pos.x *= s_TextDpiAdjustCoef;
			pos.y *= s_TextDpiAdjustCoef;
			pos.width *= s_TextDpiAdjustCoef;
			pos.height *= s_TextDpiAdjustCoef;
			
			element.pixelInset = pos;
		}
	}

	private float GetDPI()
	{
		// A DPI of 0, which Unity reports when it is unknown, falls back to the 160 baseline, so
		// the factor equals the resolution factor.
		return Screen.dpi == 0.0f ? 160.0f : Screen.dpi;
	}
}
