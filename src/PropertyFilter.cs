using BehaviorDesigner.Runtime.Tasks;
using System;
using UnityEngine;

namespace Landetor
{
	[Serializable, TaskCategory("Landetor/Filters")]
	public class PropertyFilter : BaseFilter
	{
		[SharedRequired, UnityEngine.SerializeField]
		private SharedEntity m_compareWith;

		[UnityEngine.SerializeField]
		private PropertyComparer m_comparer;


		public override void OnAwake()
		{
			// The comparer needs to be initialised before Compare is called in OnUpdate.
			m_comparer.Initialize();
		}


		public override TaskStatus OnUpdate()
		{
			// With an output set, matches are gathered; with none set, the task just tests whether
			// anything matches and returns on the first hit.
			if (!m_output.IsNone)
			{
				//apply the comparer to the data
				if (m_input == m_output)
				{	//if we're storing it back to our original variable, use this optimized method to filter the list (rather than allocating things)
					// In-place filtering avoids allocating a second list.
					m_output.RemoveAll(lhs => !m_comparer.Compare(lhs, m_compareWith.Value));
				}
				else
				{	//otherwise allocate for all the matches
					// The existing output list is cleared and reused instead of replaced.
					m_output.Value.Clear();

					if (m_input is SharedEntity)
					{
						var entity = m_input as SharedEntity;
						if (m_comparer.Compare(entity.Value, m_compareWith.Value))
						{
							m_output.Add(entity.Value);
						}
					}
					else if (m_input is SharedEntityList)
					{
						var entityList = m_input as SharedEntityList;
						for (int i = 0; i < entityList.Count; ++i)
						{
							Entity element = entityList.Value[i];
							if (m_comparer.Compare(element, m_compareWith.Value))
							{
								m_output.Add(element);
							}
						}
					}
				}

				return m_output.Count > 0 ? TaskStatus.Success : TaskStatus.Failure;
			}

			//just check to see if any entity or any element of an entity is valid so early exit
			if (m_input is SharedEntity)
			{
				var entity = m_input as SharedEntity;
				bool check = m_comparer.Compare(entity.Value, m_compareWith.Value);
				if (check)
				{
					return TaskStatus.Success;
				}
			}
			else if (m_input is SharedEntityList)
			{
				var entityList = m_input as SharedEntityList;
				for (int i = 0; i < entityList.Count; ++i)
				{
					var element = entityList.Value[i];
					if (m_comparer.Compare(element, m_compareWith.Value))
					{
						return TaskStatus.Success;
					}
				}
			}

			return TaskStatus.Failure;
		}
	}
}
