/*
 * Behavior-tree condition that casts a 5-unit ray along the projectile's forward and succeeds if
 * any hit collider belongs to the target's ColliderExt. It fails when nothing is hit, when the
 * target has no ColliderExt, or when no hit matches.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class CheckProjectileBubble : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target;

		[RequiredField]
		[SerializeField]
		private SharedEntity m_projectile;

		[SerializeField]
		private LayerMask m_layerMask;

		/// <summary>
		/// Shared by every instance; RaycastNonAlloc fills at most 100 entries, so further hits are
		/// not examined.
		/// </summary>
		private static RaycastHit[] sRaycastResults = new RaycastHit[100];

		public override TaskStatus OnUpdate()
		{
			Vector3 position = m_projectile.Value.Position;
			Vector3 forward = m_projectile.Value.Forward;

			// Trigger colliders are included, so a trigger on the target can match.
			int hitCount = Physics.RaycastNonAlloc(position, forward, sRaycastResults, 5f, m_layerMask, QueryTriggerInteraction.Collide);
			if (hitCount > 0)
			{
				ColliderExt colliderExt = m_target.Value.GetExtension<ColliderExt>();

				if (colliderExt != null)
				{
					for (int i = 0; i < hitCount; i++)
					{
						foreach (Collider collider in colliderExt.Colliders)
						{
							if (sRaycastResults[i].collider == collider)
							{
								return TaskStatus.Success;
							}
						}
					}
				}
			}

			return TaskStatus.Failure;
		}
	}
}
