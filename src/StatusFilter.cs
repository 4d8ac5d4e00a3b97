/*
 * Keeps the entities that carry a given status effect according to their HealthExt extension, or
 * those without it when Negate is set. The list is filtered in place when Input and Output share a
 * variable; otherwise a new list is built.
 */
using BehaviorDesigner.Runtime.Tasks;
using System;
using UnityEngine;

namespace Landetor
{
	[Serializable, TaskCategory("Landetor/Filters")]
	public class StatusFilter : BaseFilter
	{
		[UnityEngine.SerializeField]
		private SharedEntity m_statusEffect;

		[UnityEngine.SerializeField]
		private bool m_negate = false;


		public override TaskStatus OnUpdate()
		{
			//apply the filter
			if (m_input == m_output)
			{
				m_output.RemoveAll(element => !CheckStatusEffect(element));
			}
			else
			{
				m_output.Value = new EntityList();
				if (m_input is SharedEntity)
				{
					var entity = m_input as SharedEntity;
					if (CheckStatusEffect(entity.Value))
					{
						m_output.Add(entity.Value);
					}
				}
				else if (m_input is SharedEntityList)
				{
					var entityList = m_input as SharedEntityList;
					for (int i = 0; i < entityList.Value.Count; ++i)
					{
						var entity = entityList.Value[i];
						if (CheckStatusEffect(entity))
						{
							m_output.Add(entity);
						}
					}
				}
			}
			return m_output.Count > 0 ? TaskStatus.Success : TaskStatus.Failure;
		}


		private bool CheckStatusEffect(Entity entity)
		{
			var healthExt = entity.GetExtension<HealthExt>();
			if (!m_negate)
			{
				// An entity with no HealthExt fails this test.
				return healthExt != null && healthExt.HasStatusEffect(m_statusEffect.Value);
			}
			// Negated, an entity with no HealthExt passes.
			return healthExt == null || !healthExt.HasStatusEffect(m_statusEffect.Value);
		}
	}
}
