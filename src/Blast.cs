/*
 * Behavior-tree action that passes the blastee's sprite or sprites to
 * SpriteBlaster.instance.Blast, posed by the visual's local-to-world matrix, with the blast map
 * and fade flag. It fails only when the blastee has no VisualExt.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Blast : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_blastee;

		[RequiredField]
		[SerializeField]
		private SharedEntity m_blaster;

		[SerializeField]
		private Sprite m_sprite;

		[SerializeField]
		private Texture2D m_blastMap;

		[SerializeField]
		private SharedBool m_fade;

		public override TaskStatus OnUpdate()
		{
			VisualExt visualExt = m_blastee.Value.GetExtension<VisualExt>();
			if (visualExt != null)
			{
				if (m_sprite != null)
				{
					// If a sprite was provided, use it
					SpriteBlaster.instance.Blast(m_blaster.Value != null ? m_blaster.Value.Position : m_blastee.Value.Position,
						 m_sprite, visualExt.Visual.transform.localToWorldMatrix, m_blastMap, m_fade.Value);
				}
				else
				{
					// Otherwise, use sprites from visual renderers
					foreach (Renderer renderer in visualExt.Renderers)
					{
						// Renderers that are not SpriteRenderers are skipped, so the task can
						// succeed with nothing blasted.
						if (renderer is SpriteRenderer spriteRenderer)
						{
							// The blast origin is the blaster's position, falling back to the
							// blastee's own position when m_blaster holds null.
							SpriteBlaster.instance.Blast(m_blaster.Value != null ? m_blaster.Value.Position : m_blastee.Value.Position,
								spriteRenderer.sprite, visualExt.Visual.transform.localToWorldMatrix, m_blastMap, m_fade.Value);
						}
					}
				}

				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
