using System;
using System.Collections.Generic;

namespace Landetor
{
	/// <summary>
	/// A list of entities, as the Simulation's group lists and the behaviour trees' shared entity
	/// lists hold them. Entities gives the same list typed as List&lt;Entity&gt;.
	/// </summary>
	[Serializable]
	public class EntityList : List<Entity>
	{
		/// <summary>
		/// An empty list.
		/// </summary>
		public EntityList()
		{
		}

		/// <summary>
		/// A copy holding the same entities in the same order.
		/// </summary>
		public EntityList(IEnumerable<Entity> entities) : base(entities)
		{
		}

		public List<Entity> Entities
		{
			get { return this; }
		}
	}
}
