/*
 * Asset holding a serialized list of cost groups that can be copied into typed lists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
	public class CostCollection : ScriptableObject
	{
		public List<ItemData.CostGroup> Elements { get { return m_elements; } }

		/// <summary>
		/// Appends without clearing result; an element that is not a T makes the cast throw.
		/// </summary>
		public void Copy<T>(List<T> result)
			where T: ItemData.CostGroup
		{
			foreach(var group in m_elements)
			{
				var result_group = (T)group;
				result.Add(result_group);
			}
		}

		[SerializeField]
		private List<ItemData.CostGroup> m_elements = new List<ItemData.CostGroup>();
	}
}
