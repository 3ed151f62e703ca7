/*
 * Provides number shortening with B, M and K suffixes, plus an ASCII letter-or-digit check.
 */
using UnityEngine;

namespace GalvoVo
{
	public static class Utilities
	{
		/// <summary>
		/// Integer division truncates before FloorToInt, so 1,999,999 gives "1M" and 15,500 gives
		/// "15K". Values below 9999, including negatives, print in full.
		/// </summary>
		public static string FormatLargeNumberBMK(int largeNumber)
		{
			if (largeNumber >= 1000000000)
			{
				int num1 = Mathf.FloorToInt(largeNumber / 1000000000);
				return num1.ToString("#.#") + "B";
			}
			if (largeNumber >= 1000000)
			{
				int num2 = Mathf.FloorToInt(largeNumber / 1000000);
				return num2.ToString("#.#") + "M";
			}
			if (largeNumber >= 9999) 
			{
				int num3 = Mathf.FloorToInt(largeNumber / 1000);
				return num3.ToString("#.#") + "K";
			}
			return largeNumber.ToString();
		}

		public static bool IsCharAlphaNumeric(char c)
		{
			// Returns true only for '0'-'9', 'A'-'Z' and 'a'-'z'; every other char, including
			// non-ASCII letters, is rejected.
			if ((c <= '/' || c >= ':') && ((c <= '@' || c >= '[') && (c <= '`' || c >= '{')))
			{
				return false;
			}
			return true;
		}
	}
}
