/*
 * Shatters a chosen sprite at the placement of the entity's first renderer. It fails when the
 * entity has no VisualExt.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor {
	[TaskCategory("Landetor")]
	public class ShatterSprite : Action {
		[RequiredField]
		[SerializeField]
		SharedEntity
		    m_shatterer;

		[RequiredField]
		[SerializeField]
		Sprite
		    m_sprite;

		public override TaskStatus OnUpdate() {
			VisualExt visual = m_shatterer.Value.GetExtension<VisualExt>();
			if ( visual != null ) {
				// The VisualExt needs at least one renderer, since index 0 is read without a
				// bounds check.
				SpriteBlaster.instance.Shatter(
					m_sprite,
					visual.Renderers[0].transform.localToWorldMatrix,
					null
				);
				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
