/*
 * Waits for the portal's Delay, then acts on PortalExt.Type: CustomZone and NextZone load another
 * zone, while EncounterByTag and EncounterByLink warp to a room in the current zone. OnStart
 * resets the timer and caches the target's PortalExt, so the wait restarts each time the task
 * starts. The task fails outside the Playing state, or when neither a zone nor a room resolves.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class DoPortal : BehaviorDesigner.Runtime.Tasks.Action
	{
		[SharedRequired]
		[SerializeField] private SharedEntity m_target;

		private float mTimer;
		private PortalExt mPortalExt;

		public override void OnStart()
		{
			mTimer = 0f;
			mPortalExt = m_target.Value.GetExtension<PortalExt>();
		}

		public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
		{
			// This check comes before the timer, so leaving the Playing state ends the wait with
			// Failure instead of pausing it.
			if(Game.Instance.State != Game.GameState.Playing)
				return TaskStatus.Failure;

			if(mPortalExt != null)
			{
				mTimer += Time.deltaTime;
				if(mTimer < mPortalExt.Delay)
					return TaskStatus.Running;

				ZoneData zone = null;
				switch(mPortalExt.Type)
				{
					case(PortalExt.PortalType.CustomZone):
						zone = mPortalExt.Zone;
					break;
					case(PortalExt.PortalType.NextZone):
						// The override wins; the zone's own next zone is used only when that is
						// null.
						zone = Game.Instance.Simulation.Zone.NextZoneOverride ?? Game.Instance.Simulation.Zone.Data.NextZone;
					break;
				}

				// For the two room types the zone stays null, so control falls through to the room
				// lookup below.
				if(zone != null)
				{
					Game.Instance.Simulation.LoadZone(zone, mPortalExt.Direction, mPortalExt.EncounterTag);
					return TaskStatus.Success;
				}

				Room room = null;
				Vector3? localPosition = null;

				switch(mPortalExt.Type)
				{
					case(PortalExt.PortalType.EncounterByTag):
						// Picks the first room in the zone whose encounter carries the portal's
						// tag.
						room = Game.Instance.Simulation.Zone.Rooms.Find((element)=>{return element.Encounter.HasTag(mPortalExt.EncounterTag);});

						break;
					case(PortalExt.PortalType.EncounterByLink):
						if(m_target.Value.Link != null)
						{
							var rooms = m_target.Value.Link.GetComponentsInParent<Room>(true);
							// GetComponentsInParent starts at the linked object and walks upward,
							// so the first entry is the nearest Room, inactive ones included.
							room = rooms.Length > 0 ? rooms[0] : null;

							// The linked object's local position is the default warp point; a
							// StartPosition on the same object replaces it with its first spawn
							// position.
							localPosition = m_target.Value.Link.transform.localPosition;

							var startPosition = m_target.Value.Link.GetComponent<StartPosition>();
							if(startPosition != null)
							{
								localPosition = startPosition.GetLocalSpawnPosition(0);
							}
						}
						break;
				}

				if(room != null)
				{
					Game.Instance.Simulation.Zone.Warp(room, mPortalExt.Direction, localPosition);

					return TaskStatus.Success;
				}
			}
			return TaskStatus.Failure;
		}
	}
}
