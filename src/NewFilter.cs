/*
 * Every entity that passes through Input is kept in m_cache, and only entities not already in the
 * cache are output. The cache is created in OnAwake. When Clear On Complete is set, it is emptied
 * on behaviour completion and on restart; otherwise it carries over into later runs.
 */
using BehaviorDesigner.Runtime.Tasks;
using System;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor/Filters"), TaskDescription("For a given run of its BehaviorTree, the NewFilter task allows each Entity within its Input through exactly once.  If the same Entity is seen again before the BehaviorTree restarts, it will be filtered out.  This task will return Success when the resulting Output is non-empty and Failure otherwise.")]
	public class NewFilter : BaseFilter
	{
		[UnityEngine.SerializeField]
		private BehaviorDesigner.Runtime.SharedBool m_clearOnComplete = true;

		private EntityList m_cache;


		public override void OnAwake()
		{
			m_cache = new EntityList();
		}


		public override TaskStatus OnUpdate()
		{
			//apply the new filter
			var outEntities = new EntityList();
			if (m_input is SharedEntity)
			{
				var entity = m_input as SharedEntity;
				if (!m_cache.Contains(entity.Value))
				{
					outEntities.Add(entity.Value);
				}
				// Added whether or not it was already cached, which does not change later
				// membership tests.
				m_cache.Add(entity.Value);
			}
			else if (m_input is SharedEntityList)
			{
				var entityList = m_input as SharedEntityList;
				for (int i = 0; i < entityList.Value.Count; ++i)
				{
					var entity = entityList.Value[i];
					// The test uses the cache as it stood before this update, because the list's
					// entities are only added after the loop. An entity repeated within one input
					// list is therefore output each time it appears.
					if (!m_cache.Contains(entity))
					{
						outEntities.Add(entity);
					}
				}
				m_cache.AddRange(entityList.Value.Entities);
			}
			m_output.Value = outEntities;

			return m_output.Count > 0 ? TaskStatus.Success : TaskStatus.Failure;
		}

		/// <summary>
		/// The same flag controls clearing on completion and on restart.
		/// </summary>
		public override void OnBehaviorComplete()
		{
			if (m_clearOnComplete.Value)
			{
				m_cache.Clear();
			}
		}

		public override void OnBehaviorRestart()
		{
			if (m_clearOnComplete.Value)
			{
				m_cache.Clear();
			}
		}
	}
}
