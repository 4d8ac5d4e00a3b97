using System;
using UnityEngine;

namespace Landetor
{
	/// <summary>
	/// Type tests for the reflection-based setters and comparers, which pick the shared variable
	/// to read by the member's type.
	/// </summary>
	public static class TypeExtensions
	{
		/// <summary>
		/// Any built-in integral type: int, long, short, byte and their signed or unsigned twins.
		/// Enums are not included.
		/// </summary>
		public static bool IsInteger(this Type type)
		{
			return type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(sbyte)
				|| type == typeof(uint) || type == typeof(ulong) || type == typeof(ushort) || type == typeof(byte);
		}

		/// <summary>
		/// float or double.
		/// </summary>
		public static bool IsFloatingPoint(this Type type)
		{
			return type == typeof(float) || type == typeof(double);
		}

		public static bool IsVector3(this Type type)
		{
			return type == typeof(Vector3);
		}

		public static bool IsBool(this Type type)
		{
			return type == typeof(bool);
		}

		/// <summary>
		/// Entity or a class derived from it.
		/// </summary>
		public static bool IsEntity(this Type type)
		{
			return typeof(Entity).IsAssignableFrom(type);
		}

		/// <summary>
		/// DataObject or a class derived from it (ItemData, EntityData, ...).
		/// </summary>
		public static bool IsDataObject(this Type type)
		{
			return typeof(DataObject).IsAssignableFrom(type);
		}
	}
}
