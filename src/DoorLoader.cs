using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Landetor
{
	/// Class to manage the flow of loading doors and determining if door objects need to be loaded and configured
	/// properly, and if the type of door should be changed.
	public class DoorLoader : MonoBehaviour
	{
		[SerializeField]
		private Direction m_direction;
		[SerializeField]
		private GameObject m_wall;
		[SerializeField]
		private GameObject m_secret;
		[SerializeField]
		private GameObject m_door;
		[SerializeField]
		private GameObject m_blocker;
		[SerializeField]
		private Transform m_doorContainer;
		[SerializeField]
		private Spawner m_spawner;

		/// <summary>
		/// The list is shared by all loaders and loaded on first use, so the door prefabs are read
		/// from Resources only once.
		/// </summary>
		private static List<DoorExt> sDoorPrefabs;
		private Grid mGrid = null;
		private Room mRoom = null;
		private List<ResourceManager.Resource> mDoorCosts = null;
		private List<string> mDoorCostModifierKeys = null;

		public Direction Direction
		{
			get { return m_direction; }
		}

		public bool ShutdownOnActivate { get; set; }

		public bool ReloadOnShutdown { get; set; }

		/// What kind of door is needed; normal, locked, secret, etc.
		public DoorExt.DoorType Type { get; set; }

		/// The door being managed by this object
		public DoorExt Door { get; private set; }

		/// Component
		public Grid Grid
		{
			get { return mGrid ?? (mGrid = GetComponent<Grid>()); }
		}

		/// Initializes the DoorLoader with the room and door costs (amounts of keys to unlock the door)
		public void Initialize(Room room, List<ResourceManager.Resource> doorCosts, List<string> doorCostModifierKeys)
		{
			mRoom = room;
			mDoorCosts = doorCosts;
			mDoorCostModifierKeys = doorCostModifierKeys;

			// The first step is to toggle the wall / secret gameobjects and door objects to match the door type needed
			if (Type == DoorExt.DoorType.None)
			{
				// SetActive(false) only deactivates objects, so calling Initialize again with
				// another type can bring back the wall, the secret passage or the door.
				SetActive(m_wall, true);
				SetActive(m_secret, false);
				SetActive(m_door, false);
			}
			else if (Type == DoorExt.DoorType.Secret)
			{
				SetActive(m_wall, false);
				SetActive(m_secret, true);
				SetActive(m_door, false);
			}
			else
			{
				SetActive(m_wall, false);
				SetActive(m_secret, false);
				SetActive(m_door, true);

				if (m_spawner != null)
				{
					m_spawner.Spawn();
				}
			}

			if (sDoorPrefabs == null)
			{
				// ToList is a LINQ extension, so this line needs System.Linq.
				sDoorPrefabs = Resources.LoadAll<DoorExt>("Entities/Doors").ToList();
			}

			// Spawn, position, and configure the door
			if (Type != DoorExt.DoorType.None)
			{
				// The prefab must match both the direction and the type; if there is no match, no
				// door spawns and Door stays null.
				DoorExt doorPrefab = sDoorPrefabs.Find(element => element.Direction == Direction && element.Type == Type);
				if (doorPrefab != null)
				{
					Transform parent = m_doorContainer != null ? m_doorContainer : transform;
					Door = Game.Instance.Simulation.SpawnEntity<DoorExt>(doorPrefab.Entity, parent.position, Quaternion.identity, parent: parent);
					Door.Entity.RegisterEvent(EntityEvent.EventType.Dies, OnDoorDies);
					Door.Entity.RegisterEvent(EntityEvent.EventType.Despawns, OnDoorDespawns);
					Door.Room = mRoom;

					// Add any costs from our door list to the door being loaded
					CostExt c = Door.Entity.GetExtension<CostExt>();
					if (c != null)
					{
						// An empty cost list keeps the prefab's own costs; a non-empty list
						// replaces them completely.
						if (mDoorCosts.Count > 0)
						{
							c.ClearCosts();
							foreach (ResourceManager.Resource resource in mDoorCosts)
							{
								c.AddCost(resource);
							}
						}

						foreach (string key in mDoorCostModifierKeys)
						{
							c.AddCostModifierKey(key);
						}

						// Enable the cost decorator if there are keys to add to the door
						c.DecoratorBehavior = c.Costs.Count > 0 ? CostExt.DecoratorBehaviorType.Show : CostExt.DecoratorBehaviorType.Hide;
						c.Type = c.Costs.Count > 0 ? CostExt.CostType.Purchase : CostExt.CostType.Free;

						// Ensure the door is interactive if it has costs
						InteractableExt interactable = Door.Entity.GetExtension<InteractableExt>();
						if (interactable != null)
						{
							interactable.Interactive = c.Costs.Count > 0;
						}
					}
				}
			}

			// Setup the door blocker
			if (m_blocker != null)
			{
				m_blocker.SetActive(false);
			}
		}

		/// Shutsdown the door created by the DoorLoader.
		public void Shutdown()
		{
			if (Door != null)
			{
				Game.Instance.Simulation.DestroyEntity(Door.Entity);
				Door = null;
			}
			// This runs before the reload check, so a reload always builds a Normal door whatever
			// the type was before.
			Type = DoorExt.DoorType.Normal;

			// Reload as a normal door so player upgrades don't leave the doorway in an unusable state
			// (eg. if a room is unlocking, using secret key, dies, and is loaded, make sure it reloads a normal door unless the room is normally locked)
			if (ReloadOnShutdown)
			{
				Initialize(mRoom, mDoorCosts, mDoorCostModifierKeys);
			}
		}

		private void Update()
		{
			if (m_blocker != null && mRoom != null)
			{
				// The blocker shows only while the game is running, a doorway exists, its door is
				// gone and the room's doors are closed.
				m_blocker.SetActive(!Game.Instance.Simulation.IsPaused &&
									Type != DoorExt.DoorType.None &&
									Door == null &&
									mRoom.DoorState == Room.DoorStateType.Closed);
			}
		}

		// Respond to the door being opened / destroyed
		private void OnDoorDies(Entity target, EntityEvent entityEvent)
		{
			// If the door being destroyed is a secret door, then reveal it on our neighbor
			if (Type == DoorExt.DoorType.Secret)
			{
				Type = DoorExt.DoorType.Normal;

				// Assumes mRoom.Neighbors has an entry for this direction; returning here means
				// secret doors skip the locked-door branch.
				mRoom.Neighbors[Direction].Discovered = true;
				return;
			}

			// If this door was locked, then turn it into a normal door after
			// successfully interacting with it
			if (Type == DoorExt.DoorType.Locked || Type == DoorExt.DoorType.Iron)
			{
				Type = DoorExt.DoorType.Normal;
			}
		}

		// Clear out the currnet door because it has once again destroyed
		private void OnDoorDespawns(Entity target, EntityEvent entityEvent)
		{
			Door = null;
		}

		// GameObject helper
		private void SetActive(GameObject gameObject, bool active)
		{
			if (gameObject != null)
			{
				if (active)
				{
					gameObject.SetActive(true);
				}
				else
				{
					gameObject.SetActive(false);
				}
			}
		}
	}
}
