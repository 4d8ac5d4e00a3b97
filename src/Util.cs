/*
 * Formatting helpers for Roman numerals and clock-style time strings.
 */
using UnityEngine;

namespace Landetor
{
	public static class Util
	{
		/// <summary>
		/// Uses greedy recursion that checks subtractive pairs before single letters, so 1994
		/// becomes M, CM, XC and IV, giving MCMXCIV. Zero or negative input returns an empty
		/// string. Each extra thousand adds one more M and one more level of recursion.
		/// </summary>
		public static string ToRomanNumeral(int value)
		{
			if (value >= 1000) { return "M" + Util.ToRomanNumeral(value - 1000); }
			if (value >= 900) { return "CM" + Util.ToRomanNumeral(value - 900); }
			if (value >= 500) { return "D" + Util.ToRomanNumeral(value - 500); }
			if (value >= 400) { return "CD" + Util.ToRomanNumeral(value - 400); }
			if (value >= 100) { return "C" + Util.ToRomanNumeral(value - 100); }
			if (value >= 90) { return "XC" + Util.ToRomanNumeral(value - 90); }
			if (value >= 50) { return "L" + Util.ToRomanNumeral(value - 50); }
			if (value >= 40) { return "XL" + Util.ToRomanNumeral(value - 40); }
			if (value >= 10) { return "X" + Util.ToRomanNumeral(value - 10); }
			if (value >= 9) { return "IX" + Util.ToRomanNumeral(value - 9); }
			if (value >= 5) { return "V" + Util.ToRomanNumeral(value - 5); }
			if (value >= 4) { return "IV" + Util.ToRomanNumeral(value - 4); }
			if (value >= 1) { return "I" + Util.ToRomanNumeral(value - 1); }
			return string.Empty;
		}

		/// <summary>
		/// Returns a composite format string, not the formatted time, with a literal 0 placed
		/// before each field under 10. With hours at 0, only two placeholders remain: {0} for
		/// minutes and {1} for seconds. So minutes 5 and seconds 30 select "0{0}:{1}", which
		/// formats to 05:30.
		/// </summary>
		public static string GetTimeFormatString(int hours, int minutes, int seconds)
		{
			if (hours > 0)
			{
				if (hours < 10)
				{
					if (minutes < 10)
					{
						if (seconds < 10)
						{
							return "0{0}:0{1}:0{2}";
						}
						else
						{
							return "0{0}:0{1}:{2}";
						}
					}
					else
					{
						if (seconds < 10)
						{
							return "0{0}:{1}:0{2}";
						}
						else
						{
							return "0{0}:{1}:{2}";
						}
					}
				}
				else
				{
					if (minutes < 10)
					{
						if (seconds < 10)
						{
							return "{0}:0{1}:0{2}";
						}
						else
						{
							return "{0}:0{1}:{2}";
						}
					}
					else
					{
						if (seconds < 10)
						{
							return "{0}:{1}:0{2}";
						}
						else
						{
							return "{0}:{1}:{2}";
						}
					}
				}
			}
			else
			{
				if (minutes < 10)
				{
					if (seconds < 10)
					{
						return "0{0}:0{1}";
					}
					else
					{
						return "0{0}:{1}";
					}
				}
				else
				{
					if (seconds < 10)
					{
						return "{0}:0{1}";
					}
					else
					{
						return "{0}:{1}";
					}
				}
			}
		}
	}
}
