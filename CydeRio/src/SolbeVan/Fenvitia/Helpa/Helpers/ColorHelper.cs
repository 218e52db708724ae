/*
 * Builds Unity colors from byte channels, a gray level or white, and swaps alpha on a copy.
 */
using UnityEngine;

namespace SolbeVan.Fenvitia.Helpa.Helpers
{
	/// <summary>
	/// Color helper.
	/// </summary>
	public static class ColorHelper
	{
		public static Color CreateColor(byte red, byte green, byte blue, float alpha = 1.0f)
		{
			// Each byte scales to 0..1: 255 gives 1, 128 gives about 0.502.
			return new Color(red / 255.0f, green / 255.0f, blue / 255.0f, alpha);
		}

		public static Color CreateGray(float gray, float alpha = 1.0f)
		{
			return new Color(gray, gray, gray, alpha);
		}

		public static Color CreateWhite(float alpha)
		{
			return new Color(1,1,1,alpha);
		}

		public static Color ChangeAlpha(Color color, float alpha)
		{
			// Color is a struct, so the caller's color stays unchanged.
			color.a = alpha;
			return color;
		}
	}
}
