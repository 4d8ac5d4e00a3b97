/*
 * Hands the target's first child SpriteRenderer, inactive ones included, to FxManager.Disperse,
 * along with the sorting layer and order of VisualExt.Visual. The task fails only when the target
 * has no VisualExt.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Disperse : BehaviorDesigner.Runtime.Tasks.Action
	{
		[RequiredField]
		[SerializeField] private SharedEntity m_target;
		public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
		{
			VisualExt visual = m_target.Value.GetExtension<VisualExt>();
			if(visual != null)
			{
				SpriteRenderer target = visual.GetComponentInChildren<SpriteRenderer>(true);
				Game.Instance.FxManager.Disperse(target, visual.Visual.sortingLayerID, visual.Visual.sortingOrder);
				
				return TaskStatus.Success;
			}
			
			return TaskStatus.Failure;
		}
	}
}
