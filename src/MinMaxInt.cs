using System;

namespace Landetor
{
	/// <summary>
	/// An int value with the bounds it may move between; the int twin of MinMaxFloat. Callers
	/// clamp when they change it, e.g. value = Mathf.Clamp(value + 1, min, max).
	/// </summary>
	[Serializable]
	public struct MinMaxInt
	{
		public int value;
		public int min;
		public int max;

		public MinMaxInt(int value, int min, int max)
		{
			this.value = value;
			this.min = min;
			this.max = max;
		}
	}
}
