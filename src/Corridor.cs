using UnityEngine;

namespace Landetor
{
	///
	/// Mono behaviour used where we wish to move a room over when the avatar passes through this instead of ray casting
	/// across a thin wall / corner which will sometimes cause the ray cast to be missed
	///
	/// This is as much a hack as everything else
	///
	public class Corridor : MonoBehaviour
	{
		[SerializeField]
		private Direction m_direction;
		[SerializeField]
		private ZoneData m_zone;

		/// <summary>
		/// Set in the physics callback and acted on in LateUpdate, so the room change never happens
		/// in the middle of physics processing and at most one happens per frame.
		/// </summary>
		private bool mTriggered;

		private void OnTriggerEnter(Collider other)
		{
			if (!Game.Instance.Simulation.IsPaused)
			{
				Entity entity = other.GetComponentInParent<Entity>();
				if (entity != null)
				{
					// SortingType is a flag set, so one entity can match both the avatar and the
					// item checks.
					if ((entity.SortingType & Entity.SortType.Avatar) != Entity.SortType.None)
					{
						mTriggered = true;
					}

					if ((entity.SortingType & Entity.SortType.Item) != Entity.SortType.None)
					{
						ColliderExt c = entity.GetExtension<ColliderExt>();
						// Only non-kinematic, physics-driven items are destroyed, so loose items
						// are not carried through into the next room.
						if (c != null && !c.Kinematic)
						{
							Game.Instance.Simulation.DestroyEntity(entity);
						}
					}
				}
			}
		}

		private void LateUpdate()
		{
			if (mTriggered)
			{
				mTriggered = false;
				if (m_zone != null)
				{
					// When a zone is assigned, passing through loads that zone; otherwise the
					// current zone pans one room in m_direction.
					Game.Instance.Simulation.LoadZone(m_zone, m_direction, "");
				}
				else
				{
					Game.Instance.Simulation.Zone.Move(m_direction, Zone.RoomMoveType.Pan);
				}
			}
		}

		private void OnDrawGizmos()
		{
			Gizmos.matrix = transform.localToWorldMatrix;
			BoxCollider boxCollider = GetComponent<BoxCollider>();

			// The clear cube has no visual effect, but it gives the box a solid volume so it can
			// be clicked in the scene view.
			Gizmos.color = Color.clear;
			Gizmos.DrawCube(boxCollider.center, boxCollider.size);

			Gizmos.color = Color.yellow;
			Gizmos.DrawWireCube(boxCollider.center, boxCollider.size);

			Gizmos.matrix = Matrix4x4.identity;
		}
	}
}
