using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
	///
	/// class CollisionListenerSimple
	///
	/// Clean collision processing behavior. Every time a collision enters, it queues an event
	/// that will be sent out in the update. When a collision ends, immediately send an exit
	/// collision event (if nothing else is queued up for that entity). This class is effective
	/// for collisions that either enter or exit during the lifetime of the entity: small enemy
	/// attacks, swords, boulders, etc.
	///
	public class CollisionListenerSimple : CollisionListener
	{
		/// <summary>
		/// Counts contacts per entity so that overlapping colliders on one entity give only one
		/// enter and one exit event; a count of 0 means no live contact remains.
		/// </summary>
		private Dictionary<Entity, int> mCollisionMap = new Dictionary<Entity, int>();
		private Dictionary<Entity, int> mTriggerMap = new Dictionary<Entity, int>();
		/// <summary>
		/// Enter and exit events wait here until Process sends them, so listeners always receive
		/// them in the order the physics callbacks arrived.
		/// </summary>
		private List<EntityEvent> mEvents = new List<EntityEvent>();

		public override void Initialize(Entity entity, float collisionInteval)
		{
			base.Initialize(entity, collisionInteval);
			// Exit events fired on this entity, from here or from other code, remove the entry (a queued
			// exit keeps it if contact resumed before Process), so the count can be dropped
			// without waiting for the physics callbacks to balance out.
			mEntity.RegisterEvent(EntityEvent.EventType.ExitCollides, OnExitCollides);
			mEntity.RegisterEvent(EntityEvent.EventType.ExitTriggers, OnExitTriggers);
		}

		public override void Process()
		{
			base.Process();

			// Send out the queued events
			foreach (EntityEvent entityEvent in mEvents)
			{
				// FireEvent runs handlers synchronously; OnExitCollides and OnExitTriggers remove
				// map entries here, but mEvents itself is not changed during the loop.
				mEntity.FireEvent(entityEvent);
			}

			mEvents.Clear();
		}

		public override void Shutdown()
		{
			base.Shutdown();
			mEntity.UnregisterEvent(EntityEvent.EventType.ExitCollides, OnExitCollides);
			mEntity.UnregisterEvent(EntityEvent.EventType.ExitTriggers, OnExitTriggers);
		}

		// When the entity dies, trigger exit events in case others are listening for (an enemy dying might drop an
		// item that is awaiting an exit event or something)
		private void OnDisable()
		{
			// Each tracked entity receives an exit naming this entity, so its own listener drops
			// this entity from its maps.
			foreach (KeyValuePair<Entity, int> entry in mCollisionMap)
			{
				entry.Key.FireEvent(new EntityEvent.ExitCollides(mEntity.Position, mEntity));
			}

			foreach (KeyValuePair<Entity, int> entry in mTriggerMap)
			{
				entry.Key.FireEvent(new EntityEvent.ExitTriggers(mEntity.Position, mEntity));
			}

			mCollisionMap.Clear();
			mTriggerMap.Clear();
		}

		private void OnExitCollides(Entity target, EntityEvent entityEvent)
		{
			EntityEvent.ExitCollides exitEvent = entityEvent as EntityEvent.ExitCollides;
			int count;
			// A queued exit followed by a re-entry before Process leaves a live contact that keeps its entry.
			if (mEvents.Contains(entityEvent) && mCollisionMap.TryGetValue(exitEvent.Collider, out count) && count > 0)
			{
				return;
			}
			mCollisionMap.Remove(exitEvent.Collider);
		}

		private void OnExitTriggers(Entity target, EntityEvent entityEvent)
		{
			EntityEvent.ExitTriggers exitEvent = entityEvent as EntityEvent.ExitTriggers;
			int count;
			if (mEvents.Contains(entityEvent) && mTriggerMap.TryGetValue(exitEvent.Trigger, out count) && count > 0)
			{
				return;
			}
			mTriggerMap.Remove(exitEvent.Trigger);
		}

		// If the entity in the trigger map despawns, it might disable it in a way that doesn't call on trigger exit
		// so we need to listen for it, remove it from our list, and remove ourselves from its despawn event registration
		private void OnEntityDespawns(Entity target, EntityEvent entityEvent)
		{
			// Removing an entry that is not there does nothing, so this is harmless when the
			// despawned entity was only in one map.
			mCollisionMap.Remove(target);
			mTriggerMap.Remove(target);
			target.UnregisterEvent(EntityEvent.EventType.Despawns, OnEntityDespawns);
		}

		private void OnCollisionEnter(Collision collision)
		{
			Entity target = collision.collider.GetComponentInParent<Entity>();
			if (target != null)
			{
				int count;
				if (!mCollisionMap.TryGetValue(target, out count))
				{
					count = 0;
					// A new entry starts at 0 so that the check below queues exactly one enter
					// event for the first contact.
					mCollisionMap.Add(target, count);
				}

				if (count == 0)
				{
					// Only the first contact point is used as the event position; Unity reports at
					// least one contact for an enter.
					mEvents.Add(new EntityEvent.Collides(collision.contacts[0].point, target, collision));
				}

				mCollisionMap[target] = count + 1;
			}
		}

		private void OnCollisionExit(Collision collision)
		{
			Entity target = collision.collider.GetComponentInParent<Entity>();
			int count;
			if (target != null && mCollisionMap.TryGetValue(target, out count))
			{
				// Only the last remaining contact queues an exit; the entry stays at 0 and is
				// removed when the exit event reaches OnExitCollides.
				if (count == 1)
				{
					mEvents.Add(new EntityEvent.ExitCollides(mEntity.Position, target));
				}

				mCollisionMap[target] = count - 1;
			}
		}

		private void OnTriggerEnter(Collider other)
		{
			Entity target = other.GetComponentInParent<Entity>();
			if (target != null)
			{
				int count;
				if (!mTriggerMap.TryGetValue(target, out count))
				{
					count = 0;
					mTriggerMap.Add(target, count);
					// Registered only when the entry is first added, so OnEntityDespawns is never
					// subscribed twice for the same trigger entity.
					target.RegisterEvent(EntityEvent.EventType.Despawns, OnEntityDespawns);
				}

				if (count == 0)
				{
					mEvents.Add(new EntityEvent.Triggers(target.Position, target));
				}

				mTriggerMap[target] = count + 1;
			}
		}

		private void OnTriggerExit(Collider other)
		{
			Entity target = other.GetComponentInParent<Entity>();
			int count;
			if (target != null && mTriggerMap.TryGetValue(target, out count))
			{
				if (count == 1)
				{
					mEvents.Add(new EntityEvent.ExitTriggers(target.Position, target));
				}

				mTriggerMap[target] = count - 1;
			}
		}
	}
}
