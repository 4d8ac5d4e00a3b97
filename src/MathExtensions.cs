namespace Landetor
{
	public static class MathExtensions
	{
		/// <summary>
		/// Modulo that never goes negative, for wrap-around indexing: Mod(-1, 4) gives 3 where
		/// -1 % 4 gives -1. The modulus must not be 0.
		/// </summary>
		public static int Mod(this int value, int modulus)
		{
			int result = value % modulus;
			return (result < 0) ? result + System.Math.Abs(modulus) : result;
		}
	}
}
