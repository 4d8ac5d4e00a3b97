/*
 * Shatters every sprite renderer of the entity's visual through the SpriteBlaster. It succeeds
 * when the entity has a VisualExt.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor {
	[TaskCategory("Landetor")]
	public class Shatter : Action {
		[RequiredField]
		[SerializeField]
		SharedEntity
		    m_shatterer;

		public override TaskStatus OnUpdate() {
			VisualExt visual = m_shatterer.Value.GetExtension<VisualExt>();
			if ( visual != null ) {
				foreach ( Renderer renderer in visual.Renderers ) {
					// Renderers of other kinds are skipped, and each sprite is shattered in place
					// using its own world transform.
					if ( renderer is SpriteRenderer ) {
						SpriteBlaster.instance.Shatter(
							(renderer as SpriteRenderer).sprite,
							renderer.transform.localToWorldMatrix,
							null
						);
					}
				}
				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
