/*
 * Keeps the entities that have an unobstructed line to the Compare With entity, testing each one
 * with a physics raycast against the Dynamic layer. A new output list is assigned on every update.
 */
using BehaviorDesigner.Runtime.Tasks;
using System;
using UnityEngine;

namespace Landetor
{
	[Serializable, TaskCategory("Landetor/Filters")]
	public class LineOfSightFilter : BaseFilter
	{
		[RequiredField, UnityEngine.SerializeField]
		private SharedEntity m_compareWith;


		public override TaskStatus OnUpdate()
		{
			var outEntities = new EntityList();
			if (m_input is SharedEntity)
			{
				var entity = m_input as SharedEntity;
				if (IsInLOS(entity.Value))
				{
					outEntities.Add(entity.Value);
				}
			}
			else if (m_input is SharedEntityList)
			{
				var entityList = m_input as SharedEntityList;
				for (int i = 0; i < entityList.Value.Count; ++i)
				{
					var entity = entityList.Value[i];
					if (IsInLOS(entity))
					{
						outEntities.Add(entity);
					}
				}
			}
			m_output.Value = outEntities;

			return m_output.Count > 0 ? TaskStatus.Success : TaskStatus.Failure;
		}

		private bool IsInLOS(Entity entity)
		{
			Vector3 compareStart = m_compareWith.Value.transform.position;
			Vector3 compareOffset = entity.transform.position - compareStart;
			// The ray starts at the compare entity's position and runs toward the candidate for
			// exactly the distance between them, so any Dynamic-layer hit on that segment counts
			// as blocked.
			return !Physics.Raycast(compareStart, compareOffset.normalized, compareOffset.magnitude, LayerHelper.CreateLayerMask(Layer.Dynamic));
		}
	}
}
