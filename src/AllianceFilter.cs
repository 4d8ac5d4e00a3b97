/*
 * Keeps the entities whose alliance toward the Compare With entity, as reported by the game's
 * AllianceManager, is one of the listed alliances. Input may be a single entity or an entity list.
 * When Input and Output are the same variable, the list is filtered in place; otherwise a new list
 * is built and assigned to Output.
 */
using BehaviorDesigner.Runtime.Tasks;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
	[Serializable, TaskCategory("Landetor/Filters")]
	public class AllianceFilter : BaseFilter
	{
		[RequiredField, UnityEngine.SerializeField]
		private SharedEntity m_compareWith;

		[UnityEngine.SerializeField]
		private List<AllianceManager.Alliance> m_alliances;


		public override TaskStatus OnUpdate()
		{
			// Input and Output are the same shared variable, so the entities that fail the test
			// are removed from that list directly and no new list is allocated.
			if (m_input == m_output)
			{
				m_output.RemoveAll(entity =>
				{
					var alliance = Game.Instance.AllianceManager.GetAlliance(entity, m_compareWith.Value);
					return !m_alliances.Contains(alliance);
				});
			}
			else
			{
				// Output starts as a new empty list, so an Input that is neither an entity nor an
				// entity list leaves it empty and the task fails.
				m_output.Value = new EntityList();
				if (m_input is SharedEntity)
				{
					var entity = m_input as SharedEntity;
					var alliance = Game.Instance.AllianceManager.GetAlliance(entity.Value, m_compareWith.Value);
					if (m_alliances.Contains(alliance))
					{
						m_output.Add(entity.Value);
					}
				}
				else if (m_input is SharedEntityList)
				{
					var entityList = m_input as SharedEntityList;
					for (int i = 0; i < entityList.Value.Count; ++i)
					{
						var element = entityList.Value[i];
						var alliance = Game.Instance.AllianceManager.GetAlliance(element, m_compareWith.Value);
						if (m_alliances.Contains(alliance))
						{
							m_output.Add(element);
						}
					}
				}
			}		
			// Succeeds only when at least one entity passed the alliance test.
			return m_output.Count > 0 ? TaskStatus.Success : TaskStatus.Failure;
		}
	}
}
