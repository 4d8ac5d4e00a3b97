namespace Landetor
{
	public static class BoolExtensions
	{
		/// <summary>
		/// 1 for true and -1 for false: the sign a condition gives an amount, so a crossfade
		/// raises the chosen track while it lowers the others.
		/// </summary>
		public static float Magnitude(this bool value)
		{
			return value ? 1f : -1f;
		}
	}
}
