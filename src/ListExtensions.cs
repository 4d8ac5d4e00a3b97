using System.Collections.Generic;

namespace Landetor
{
	public static class ListExtensions
	{
		/// <summary>
		/// Shuffles the list in place (Fisher-Yates). Draws from the current Rand stream, so a
		/// caller inside a Rand.Scope gets that stream's repeatable order.
		/// </summary>
		public static void Shuffle<T>(this List<T> list)
		{
			for (int i = list.Count - 1; i > 0; --i)
			{
				Swap(list, i, Rand.Range(0, i + 1));
			}
		}

		/// <summary>
		/// Shuffles the list in place with its own generator made from seed: the same seed and
		/// list always give the same order, and no Rand stream is advanced.
		/// </summary>
		public static void Shuffle<T>(this List<T> list, int seed)
		{
			System.Random random = new System.Random(seed);
			for (int i = list.Count - 1; i > 0; --i)
			{
				Swap(list, i, random.Next(i + 1));
			}
		}

		/// <summary>
		/// Makes destination hold the elements of source, in order; whatever destination held
		/// before is dropped. Copying a list onto itself changes nothing.
		/// </summary>
		public static void CopyTo<T>(this List<T> source, List<T> destination)
		{
			if (ReferenceEquals(source, destination))
			{
				return;
			}
			destination.Clear();
			destination.AddRange(source);
		}

		private static void Swap<T>(List<T> list, int a, int b)
		{
			T temp = list[a];
			list[a] = list[b];
			list[b] = temp;
		}
	}
}
