/*
 * Spawns a copy of m_visual at m_position. When the target's VisualExt has a child SpriteRenderer,
 * the copy takes that renderer's sprite, world scale, sorting order and horizontal flip. The task
 * succeeds whenever the target has a VisualExt, even if no sprite was copied, and fails otherwise.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using BehaviorDesigner.Runtime;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Clone : BehaviorDesigner.Runtime.Tasks.Action
	{
		[SerializeField] private SharedEntity m_target;
		[SerializeField] private SharedVector3 m_position;
		[SerializeField] private GameObject m_visual;
		public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
		{
			VisualExt visualExt = m_target.Value.GetExtension<VisualExt>();
			if(visualExt != null)
			{
				GameObject go = GameObject.Instantiate(m_visual.gameObject, m_position.Value, Quaternion.identity);

				SpriteRenderer sprite = go.GetComponentInChildren<SpriteRenderer>();

				SpriteRenderer targetSprite = visualExt.GetComponentInChildren<SpriteRenderer>();

				if(targetSprite)
				{
					sprite.sprite = targetSprite.sprite;
					// The target's world scale becomes the copy's local scale, so a negative scale
					// inherited from the target's parents carries over too.
					sprite.transform.localScale = targetSprite.transform.lossyScale;
					sprite.sortingOrder = targetSprite.sortingOrder;
					sprite.flipX = targetSprite.flipX;
				}

				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
