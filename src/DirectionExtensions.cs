namespace Landetor
{
	public static class DirectionExtensions
	{
		/// <summary>
		/// The four single-bit horizontal directions, clockwise from North.
		/// </summary>
		public static readonly Direction[] kCardinalDirections = { Direction.North, Direction.East, Direction.South, Direction.West };

		/// <summary>
		/// Swaps every bit for its opposite: North and South, East and West, Up and Down. A
		/// combined value turns as a whole, so NE gives SW and NS stays NS; None stays None.
		/// </summary>
		public static Direction Opposite(this Direction direction)
		{
			Direction result = Direction.None;
			if ((direction & Direction.North) != 0) result |= Direction.South;
			if ((direction & Direction.South) != 0) result |= Direction.North;
			if ((direction & Direction.East) != 0) result |= Direction.West;
			if ((direction & Direction.West) != 0) result |= Direction.East;
			if ((direction & Direction.Up) != 0) result |= Direction.Down;
			if ((direction & Direction.Down) != 0) result |= Direction.Up;
			return result;
		}
	}
}
