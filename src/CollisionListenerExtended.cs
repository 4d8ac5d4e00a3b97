using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
	///
	/// class CollisionListenerExtended
	///
	/// Tracks collisions per-frame and polls for when a collision stops. This is necessary when we don't trust the
	/// exit trigger to have been called. If an entity is walking onto and off of a trigger, we may miss an exit
	/// trigger because the entity or floor disabled and the exit trigger was never called.
	///
	/// This class also contains optimizations to firing collision / trigger events. It keeps track of how much
	/// time has elapsed between events. It allows a client to set a min time between events, effectively pulsing
	/// the collision event if desired.
	///
	public class CollisionListenerExtended : CollisionListener
	{
		// Cached objects to minimize garbage generation
		private static List<Entity> kDeletedCollisions = new List<Entity>();
		/// <summary>
		/// These lists are static and shared by every instance; they are always emptied before
		/// Process returns, so sharing them is harmless.
		/// </summary>
		private static List<Entity> kDeletedTriggers = new List<Entity>();

		// Used to pole collision stays to see if we should generate an exit event
		private int mFrameCount;

		// Custom data object to track per-entity collision data
		private class CollisionData
		{
			/// <summary>
			/// Time since the last pulse. 0 means an event is due on this Process, so a new entry
			/// fires right away.
			/// </summary>
			public float time = 0f;
			/// <summary>
			/// The value of mFrameCount at the most recent stay callback; Process compares it
			/// against the current count to notice contacts that ended.
			/// </summary>
			public int frameCount = 0;
			public Collision collision;
		}

		// Custom per-entity collision data since we need to hold onto the collision information across frames
		private Dictionary<Entity, CollisionData> mCollisionMap = new Dictionary<Entity, CollisionData>();
		private Dictionary<Entity, CollisionData> mTriggerMap = new Dictionary<Entity, CollisionData>();

		// When this listener shuts down, it needs to send exit event out for any collisions that are ongoing
		// and would otherwise not be outputted (reason why this class is called extended)
		public override void Shutdown()
		{
			foreach (KeyValuePair<Entity, CollisionData> entry in mCollisionMap)
			{
				if (entry.Key != null)
				{
					// The key is already an Entity, so this looks up the Entity component on the
					// same GameObject.
					Entity entity = entry.Key.GetComponent<Entity>();
					mEntity.FireEvent(new EntityEvent.ExitCollides(entity.Position, entity));
				}
			}

			foreach (KeyValuePair<Entity, CollisionData> entry in mTriggerMap)
			{
				if (entry.Key != null)
				{
					Entity entity = entry.Key.GetComponent<Entity>();
					mEntity.FireEvent(new EntityEvent.ExitTriggers(entity.Position, entity));
				}
			}

			// Clear out the containers
			mCollisionMap.Clear();
			mTriggerMap.Clear();
		}

		public override void Process()
		{
			// Iterate over the collision map
			foreach (KeyValuePair<Entity, CollisionData> entry in mCollisionMap)
			{
				CollisionData value = entry.Value;

				// Some of the components may have been deleted from the scene (in chest destroy or particles)
				if (entry.Key != null)
				{
					// Trigger a collision event when the time builds to zero, ensuring that we only send out
					// one there per active collision time interval
					if (value.time == 0f)
					{
						// With a 0.5 interval and 0.2 s frames, time goes 0, 0.2, 0.4, 0.6 and
						// then resets to 0, so the event fires on every fourth Process.
						mEntity.FireEvent(new EntityEvent.Collides(entry.Key.Position, entry.Key, entry.Value.collision));
					}
		
					// The entity is no longer collding if there was no collision data in the last couple of frames.
					// The reason we use frames and not exit collision is that the exit trigger that a pickup listens to
					// doesn't fire when the pickup is disabled via sleep. This is how we capture that case.
					if (mFrameCount - value.frameCount > 2)
					{
						kDeletedCollisions.Add(entry.Key);
						mEntity.FireEvent(new EntityEvent.ExitCollides(entry.Key.Position, entry.Key));
					}
				}
				else
				{
					kDeletedCollisions.Add(entry.Key);
				}

				// Add to how long we've contiguously been in the collision and decrease the wait time
				value.time += Time.deltaTime;
				// A negative interval turns pulsing off: time never resets, so only the first
				// Collides is sent.
				if (mCollisionInterval >= 0 && value.time >= mCollisionInterval)
				{
					value.time = 0f;
				}
			}

			// Delete the collisions that need one
			foreach (Entity entry in kDeletedCollisions)
			{
				// Removal happens after the loop because changing a Dictionary while enumerating
				// it throws.
				mCollisionMap.Remove(entry);
			}
			kDeletedCollisions.Clear();

			// Iterate over the trigger map
			foreach (KeyValuePair<Entity, CollisionData> entry in mTriggerMap)
			{
				CollisionData value = entry.Value;

				// The component here may have been destroyed, so make sure we're dealing with a live one
				if (entry.Key != null)
				{
					// Trigger an event
					if (value.time == 0f)
					{
						mEntity.FireEvent(new EntityEvent.Triggers(entry.Key.Position, entry.Key));
					}

					// The entity is no longer collding if there was no collision data in the last couple of frames
					if (mFrameCount - value.frameCount > 2)
					{
						kDeletedTriggers.Add(entry.Key);
						mEntity.FireEvent(new EntityEvent.ExitTriggers(entry.Key.Position, entry.Key));
					}
				}
				else
				{
					kDeletedTriggers.Add(entry.Key);
				}

				// Step the time
				value.time += Time.deltaTime;
				if (mCollisionInterval >= 0 && value.time >= mCollisionInterval)
				{
					value.time = 0f;
				}
			}

			// Delete the gone triggers
			foreach (Entity entry in kDeletedTriggers)
			{
				mTriggerMap.Remove(entry);
			}
			kDeletedTriggers.Clear();

			// The increment comes after both loops, so stay callbacks made before the next Process
			// record the new frame number.
			mFrameCount++;
		}

		private void OnCollisionStay(Collision collision)
		{
			Entity target = collision.collider.GetComponentInParent<Entity>();
			if (target != null)
			{
				CollisionData data;
				if (!mCollisionMap.TryGetValue(target, out data))
				{
					data = new CollisionData();
					mCollisionMap.Add(target, data);
				}

				// Store off the frame we're colliding on, and the collision for use in collide events
				ContactPoint contact = collision.contacts[0];
				data.frameCount = mFrameCount;
				data.collision = collision;
			}
		}

		private void OnTriggerStay(Collider other)
		{
			Entity target = other.GetComponentInParent<Entity>();
			if (target != null)
			{
				CollisionData data;
				if (!mTriggerMap.TryGetValue(target, out data))
				{
					data = new CollisionData();
					mTriggerMap.Add(target, data);
				}

				// Store off the frame we're colliding on
				data.frameCount = mFrameCount;
			}
		}
	}
}
