/*
 * Collects the IDs of the entities seen in Input across updates, drops IDs the simulation no
 * longer reports as valid, and rebuilds Output from the remaining IDs on every update. Nothing
 * here clears the cache, so an entity stays in Output until its ID becomes invalid.
 */
using BehaviorDesigner.Runtime.Tasks;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor/Filters")]
	public class CacheFilter : BaseFilter
	{
		/// <summary>
		/// Each ID is added at most once, so Output lists entities in first-seen order with no
		/// duplicates.
		/// </summary>
		private List<int> m_cache = new List<int>();	//IDs for the cached entities


		public override TaskStatus OnUpdate()
		{
			//update cache
			if (m_input is SharedEntity)
			{
				var whole = m_input as SharedEntity;
				if (!m_cache.Contains(whole.Value.Id))
				{
					m_cache.Add(whole.Value.Id);
				}
			}
			else if (m_input is SharedEntityList)
			{
				var part = m_input as SharedEntityList;
				for (int i = 0; i < part.Value.Count; ++i)
				{
					var entity = part.Value[i];
					if (!m_cache.Contains(entity.Id))
					{
						m_cache.Add(entity.Id);
					}
				}
			}

			//clean up
			m_cache.RemoveAll(id => !Game.Instance.Simulation.IsValidEntityID(id));

			//fill output
			var outEntities = new EntityList();
			foreach (var id in m_cache)
			{
				outEntities.Add(Game.Instance.Simulation.GetEntityByID(id));
			}
			m_output.Value = outEntities;

			return m_output.Count > 0 ? TaskStatus.Success : TaskStatus.Failure;
		}
	}
}
