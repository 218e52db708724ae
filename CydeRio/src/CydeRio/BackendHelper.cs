/*
 * Backend data helpers: one judges whether a promo bundle is worth offering against the new
 * puzzles it contains, the other parses "#RRGGBB" colour strings.
 */
using System.Collections.Generic;
using ProtoDataModel;
using SolbeVan.Fenvitia.Helpa.Helpers;
using UnityEngine;

namespace CydeRio
{
	public static class BackendHelper
	{
		public static void AnalyzeSpotlight(PromoItemMessage promoItem, List<PuzzleMessage> puzzles, out bool containsNewPuzzles, out bool badDeal, out bool offerAvailable)
		{
			int newPuzzleCount = 0;
			int newPuzzlesPrice = 0;
			foreach (PuzzleMessage puzzle in puzzles)
			{
				// A puzzle with an empty fullImage counts as new, and only those prices are
				// summed.
				if (string.IsNullOrEmpty(puzzle.fullImage))
				{
					newPuzzleCount++;
					newPuzzlesPrice += puzzle.price;
				}
			}
			containsNewPuzzles = newPuzzleCount > 0;
			// For example, new puzzles priced 100 and 200 sum to 300. A promo price of 250 is then
			// an offer, while 350 is a bad deal.
			badDeal = promoItem.price > newPuzzlesPrice;
			offerAvailable = containsNewPuzzles && !badDeal;
			// A price of int.MaxValue forces the offer to be available, whatever the other checks
			// found.
			if (promoItem.price == int.MaxValue)
			{
				offerAvailable = true;
			}
		}

		public static Color ParseColor(string colorString, Color defaultColor)
		{
			// Only the exact form "#RRGGBB" is parsed. For example, "#FF8000" gives red 255, green
			// 128, blue 0 at full alpha.
			if (colorString != null && colorString.Length == 7 && colorString.StartsWith("#"))
			{
				string redHex = colorString.Substring(1, 2);
				string greenHex = colorString.Substring(3, 2);
				string blueHex = colorString.Substring(5, 2);
				try
				{
					byte red = ConvertHex(redHex);
					byte green = ConvertHex(greenHex);
					byte blue = ConvertHex(blueHex);
					return ColorHelper.CreateColor(red, green, blue, 1f);
				}
				catch (System.FormatException)
				{
					Debug.LogWarning("could not convert hex colorString " + colorString);
				}
			}
			return defaultColor;
		}

		private static byte ConvertHex(string hex)
		{
			// Two hex digits are at most 0xFF, so the value fits in a byte.
			return (byte)System.Convert.ToInt16(hex, 16);
		}
	}
}
