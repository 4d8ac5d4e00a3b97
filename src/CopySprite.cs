/*
 * Copies the sprite shown by the source entity's visual onto the destination entity's visual,
 * using the first SpriteRenderer found under each VisualExt.Visual. It fails when either entity,
 * extension or renderer is missing.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class CopySprite : BehaviorDesigner.Runtime.Tasks.Action
	{
		[RequiredField]
		[SerializeField] private SharedEntity m_source;
		[SharedRequired]
		[SerializeField] private SharedEntity m_destination;
		public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
		{
			if(m_source.Value != null && m_destination.Value != null)
			{
				VisualExt sourceVisual = m_source.Value.GetExtension<VisualExt>();
				VisualExt destinationVisual = m_destination.Value.GetExtension<VisualExt>();

				if(sourceVisual != null && destinationVisual != null)
				{
					SpriteRenderer source = sourceVisual.Visual.GetComponentInChildren<SpriteRenderer>();
					SpriteRenderer dest = destinationVisual.Visual.GetComponentInChildren<SpriteRenderer>();
					
					if(source != null && dest != null)
					{
						dest.sprite = source.sprite;

						// A negative world x scale on the source marks it as mirrored, so the
						// destination is flipped; a flipX already set on the destination is never
						// cleared here.
						if(source.transform.lossyScale.x < 0f)
							dest.flipX = true;

						return TaskStatus.Success;
					}
				}
			}

			return TaskStatus.Failure;
		}
	}
}
