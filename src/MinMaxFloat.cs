using System;

namespace Landetor
{
	/// <summary>
	/// A float value with the bounds it may move between. Callers clamp when they change it, e.g.
	/// value = Mathf.Clamp(value + amount, min, max). A value type, so a copy restored by the pool
	/// never shares its state with another entity.
	/// </summary>
	[Serializable]
	public struct MinMaxFloat
	{
		public float value;
		public float min;
		public float max;

		public MinMaxFloat(float value, float min, float max)
		{
			this.value = value;
			this.min = min;
			this.max = max;
		}
	}
}
