using UnityEngine;

namespace Landetor
{
	public static class VectorExtensions
	{
		/// <summary>
		/// Returns the vector with the given component set to 0; with the default Y axis this is the
		/// vector's shadow on the ground plane. Axis.W leaves the vector as it is.
		/// </summary>
		public static Vector3 Flatten(this Vector3 vector, Axis axis = Axis.Y)
		{
			switch (axis)
			{
				case Axis.X:
					vector.x = 0f;
					break;
				case Axis.Y:
					vector.y = 0f;
					break;
				case Axis.Z:
					vector.z = 0f;
					break;
			}
			return vector;
		}

		/// <summary>
		/// Returns a copy of the vector with y replaced.
		/// </summary>
		public static Vector3 SetY(this Vector3 vector, float y)
		{
			vector.y = y;
			return vector;
		}
	}
}
