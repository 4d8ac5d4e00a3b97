/*
 * Stores named float and entity values that other code reads and changes at run time, seeded from
 * serialized lists. Initialize creates the runtime lists, and Setup then copies each serialized
 * entry into them, so Initialize must run first. Writes touch only the copies, which leaves
 * m_valueScratches holding the starting values that GetScratchDelta compares against.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Landetor
{
	public class ScratchPadExt : Extension
	{
		/// <summary>
		/// The copy constructor gives the runtime list its own entry objects, so changing a runtime
		/// value leaves the serialized entry as it was.
		/// </summary>
		[Serializable]
		public class ValueScratch
		{
			[Scratch]
			public string key;
			public float value;

			public ValueScratch(string key, float value)
			{
				this.key = key;
				this.value = value;
			}
			public ValueScratch(ValueScratch rhs)
			{
				key = rhs.key;
				value = rhs.value;
			}
		}

		[Serializable]
		public class EntityScratch
		{
			[Scratch]
			public string key;
			public Entity value;

			public EntityScratch(string key, Entity value)
			{
				this.key = key;
				this.value = value;
			}
			public EntityScratch(EntityScratch rhs)
			{
				key = rhs.key;
				value = rhs.value;
			}
		}

		// Serialzied
		[SerializeField]
		private List<ValueScratch> m_valueScratches = null;
		[SerializeField]
		private List<EntityScratch> m_entityScratches = null;

		public override void Initialize()
		{
			mValueScratches = new List<ValueScratch>();
			mEntityScratches = new List<EntityScratch>();
		}

		public override void Setup()
		{
			foreach(ValueScratch valueScratch in m_valueScratches)
			{
				mValueScratches.Add(new ValueScratch(valueScratch));
			}

			foreach(EntityScratch entityScratch in m_entityScratches)
			{
				mEntityScratches.Add(new EntityScratch(entityScratch));
			}
		}

		/// <summary>
		/// A missing key reads as 0 instead of failing.
		/// </summary>
		public float GetScratchValue(string key)
		{
			ValueScratch valueScratch = FindValueScratch(key);
			if (valueScratch == null)
			{
				return 0;
			}

			return valueScratch.value;
		}

		/// <summary>
		/// Flooring rounds toward negative infinity, so 2.7 gives 2 and -1.5 gives -2.
		/// </summary>
		public int GetScratchValueInt(string key)
		{
			ValueScratch valueScratch = FindValueScratch(key);
			return Mathf.FloorToInt(valueScratch != null ? valueScratch.value : 0);
		}

		/// <summary>
		/// The baseline is the first serialized entry with this key, or 0 if there is none. With a
		/// baseline of 3 and a current value of 7.5, floor(4.5) gives 4.
		/// </summary>
		public int GetScratchDelta(string key)
		{
			float valueInitial = 0;
			foreach (ValueScratch initial in m_valueScratches)
            {
				if (initial.key == key)
                {
					valueInitial = initial.value;
					break;
                }
            }

			ValueScratch valueScratch = FindValueScratch(key);
			return Mathf.FloorToInt((valueScratch != null ? valueScratch.value : 0) - valueInitial);
		}

		public Entity GetScratchEntity(string key)
		{
			EntityScratch entityScratch = FindEntityScratch(key);

			if (entityScratch == null)
			{
				return null;
			}

			return entityScratch.value;
		}

		/// <summary>
		/// Increment, Decrement and Set all create a missing key at 0 first, so decrementing an
		/// unknown key by 2 leaves it at -2.
		/// </summary>
		public void IncrementScratchValue(string key, float amount)
		{
			ValueScratch valueScratch = FindValueScratch(key);
			if (valueScratch == null)
			{
				valueScratch = new ValueScratch(key, 0);
				mValueScratches.Add(valueScratch);
			}

			valueScratch.value += amount;
		}

		public void DecrementScratchValue(string key, float amount)
		{
			ValueScratch valueScratch = FindValueScratch(key);
			if (valueScratch == null)
			{
				valueScratch = new ValueScratch(key, 0);
				mValueScratches.Add(valueScratch);
			}

			valueScratch.value -= amount;
		}

		public void SetScratchValue(string key, float value)
		{
			ValueScratch valueScratch = FindValueScratch(key);
			if (valueScratch == null)
			{
				valueScratch = new ValueScratch(key, 0);
				mValueScratches.Add(valueScratch);
			}

			valueScratch.value = value;
		}

		/// <summary>
		/// A new key is added with the given entity, and an existing key has its entity replaced.
		/// </summary>
		public void SetScratchEntity(string key, Entity value)
		{
			EntityScratch entityScratch = FindEntityScratch(key);
			if (entityScratch == null)
			{
				entityScratch = new EntityScratch(key, value);
				mEntityScratches.Add(entityScratch);
			}

			entityScratch.value = value;
		}

		/// <summary>
		/// Matches keys with string equality and returns the first hit, so if a key appears twice
		/// only the earlier entry is ever read or written. Returns null when no key matches.
		/// </summary>
		private ValueScratch FindValueScratch(string key)
		{
			foreach (ValueScratch valueScratch in mValueScratches)
			{
				if (valueScratch.key == key)
				{
					return valueScratch;
				}
			}
			return null;
		}

		private EntityScratch FindEntityScratch(string key)
		{
			foreach (EntityScratch entityScratch in mEntityScratches)
			{
				if (entityScratch.key == key)
				{
					return entityScratch;
				}
			}
			return null;
		}

		// Memory
		private List<ValueScratch> mValueScratches;
		private List<EntityScratch> mEntityScratches;
	}
}
