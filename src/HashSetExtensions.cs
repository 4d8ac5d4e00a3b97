using System.Collections.Generic;

namespace Landetor
{
	public static class HashSetExtensions
	{
		/// <summary>
		/// Makes destination hold the elements of source (in the set's enumeration order), so the
		/// list can be walked while the set changes.
		/// </summary>
		public static void CopyTo<T>(this HashSet<T> source, List<T> destination)
		{
			destination.Clear();
			destination.AddRange(source);
		}
	}
}
