namespace Landetor
{
	public static class BoolExtensions
	{
		/// <summary>
		/// 1 for true and 0 for false, to scale an amount by a condition.
		/// </summary>
		public static float Magnitude(this bool value)
		{
			return value ? 1f : 0f;
		}
	}
}
