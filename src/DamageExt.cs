/*
 * Holds an entity's combat stats: attack and throw speed, range and size, bomb size, crit chance
 * and multiplier, and damage and damage amp per category. Each stat property passes its serialized
 * base value to Entity.GetModifiedValue under a string key and clamps most results to fixed
 * ranges. Damage amounts and amps are looked up in serialized lists by category or damage type,
 * then passed through per-category modifiable values. CheckCrit uses the crit stats to scale
 * outgoing damage against a target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
	public class DamageExt : Extension
	{
		// Types

		public enum DamageCategory
		{
			/// <summary>
			/// The five numbered categories each have a matching modifiable field. Custom has none
			/// and gets no modifier.
			/// </summary>
			Category1,
			Category2,
			Category3,
			Category4,
			Category5,
			Custom,
		}

		[Serializable]
		public class DamageData
		{
			public DamageCategory		category;
			public HealthExt.DamageType	type;
			public int					amount;
			public string				comment;
		}

		[Serializable]
		public class DamageAmpData
		{
			public DamageCategory   	category;
			public HealthExt.DamageType	type;
			public float				amount = 1.0f;
		}

		// Members

		[Restorable][SerializeField][Range(0.1f, 10)]
		private float					m_attackSpeed = 1f;
		[Restorable][SerializeField][Range(1, 10)]
		private float					m_attackRange = 1f;
		[Restorable][SerializeField][Range(1, 50)]
		private float					m_throwSpeed = 1f;
		[Restorable][SerializeField][Range(1, 50)]
		private float					m_throwRange = 1f;
		[Restorable][SerializeField][Range(1,  3)]
		private float					m_throwSize = 1f;
		[Restorable][SerializeField]
		private bool					m_throwPierces;
		/// <summary>
		/// Holds the base bomb size together with the bounds that BombSize clamps to.
		/// </summary>
		[Restorable][SerializeField]
		private MinMaxFloat				m_bombSize = new MinMaxFloat(1f, 0f, 5f);
		[Restorable][SerializeField][Range(0f, 1.0f)]
		private float					m_critChance;
		[Restorable][SerializeField]
		private float					m_critMultiplier = 1f;
		[Restorable][SerializeField]
		private float					m_damageMultiplier = 1f;
		[SerializeField]
		private List<DamageData>		m_damage;
		/// <summary>
		/// GetDamageAmount and GetDamageAmpAmount pass these field names as string keys, so a
		/// rename must be mirrored in those strings.
		/// </summary>
		[Restorable][ModifiableValue]
		private int						damageCategory1;
		[Restorable][ModifiableValue]
		private int						damageCategory2;
		[Restorable][ModifiableValue]
		private int						damageCategory3;
		[Restorable][ModifiableValue]
		private int						damageCategory4;
		[Restorable][ModifiableValue]
		private int						damageCategory5;
		[Restorable][ModifiableValue]
		private float					damageAmpCategory1;
		[Restorable][ModifiableValue]
		private float					damageAmpCategory2;
		[Restorable][ModifiableValue]
		private float					damageAmpCategory3;
		[Restorable][ModifiableValue]
		private float					damageAmpCategory4;
		[Restorable][ModifiableValue]
		private float					damageAmpCategory5;
		[SerializeField]
		private List<DamageAmpData>		m_damageAmp;

		// Properties

		[ModifiableValue][BehaviorProperty]
		public float					AttackSpeed { get { return Mathf.Clamp(Entity.GetModifiedValue<float>(typeof(DamageExt), "AttackSpeed", m_attackSpeed), 0.1f, 10.0f); } }
		public float					BaseAttackSpeed { get { return m_attackSpeed; } }
		[ModifiableValue][BehaviorProperty]
		public float					AttackRange { get { return Mathf.Clamp(Entity.GetModifiedValue<float>(typeof(DamageExt), "AttackRange", m_attackRange), 1.0f, 10.0f); } }
		public float					BaseAttackRange { get { return m_attackRange; } }
		[ModifiableValue][BehaviorProperty]
		public float					ThrowSpeed { get { return Mathf.Clamp(Entity.GetModifiedValue<float>(typeof(DamageExt), "ThrowSpeed", m_throwSpeed), 1.0f, 50.0f); } }
		public float					BaseThrowSpeed { get { return m_throwSpeed; } }
		[ModifiableValue][BehaviorProperty]
		public float					ThrowRange { get { return Mathf.Clamp(Entity.GetModifiedValue<float>(typeof(DamageExt), "ThrowRange", m_throwRange), 1.0f, 50.0f); } }
		public float					BaseThrowRange { get { return m_throwRange; } }
		[ModifiableValue][BehaviorProperty]
		public float					ThrowSize { get { return Mathf.Clamp(Entity.GetModifiedValue<float>(typeof(DamageExt), "ThrowSize", m_throwSize), 1.0f, 3.0f); } }
		public float					BaseThrowSize { get { return m_throwSize; } }
		[ModifiableValue][BehaviorProperty]
		public bool						ThrowPierces { get { return Entity.GetModifiedValue<bool>(typeof(DamageExt), "ThrowPierces", m_throwPierces); } }
		[ModifiableValue][BehaviorProperty]
		public float					BombSize { get { return Mathf.Clamp(Entity.GetModifiedValue<float>(typeof(DamageExt), "BombSize", m_bombSize.value), m_bombSize.min, m_bombSize.max); } }
		[BehaviorProperty]
		public Vector3					BombScale { get { return Vector3.one * BombSize; } }
		[ModifiableValue][BehaviorProperty]
		public float					CritChance { get { return Entity.GetModifiedValue<float>(typeof(DamageExt), "CritChance", m_critChance); } }
		public float					BaseCritChance { get { return m_critChance; } }
		[ModifiableValue][BehaviorProperty]
		public float					CritMultiplier { get { return Entity.GetModifiedValue<float>(typeof(DamageExt), "CritMultiplier", m_critMultiplier); } }
		public float					BaseCritMultiplier { get { return m_critMultiplier; } }
		[ModifiableValue][BehaviorProperty]
		public float					DamageMultiplier { get { return Entity.GetModifiedValue<float>(typeof(DamageExt), "DamageMultiplier", m_damageMultiplier); } }
		
		/// <summary>
		/// Shared list without a copy. Callers that edit it change the lookups of every category.
		/// </summary>
		public List<DamageData>			Damage { get { return m_damage; } }
		[BehaviorProperty]
		public int						DamageCategory1 { get { return GetDamageAmount(DamageCategory.Category1); } }
		[BehaviorProperty]
		public HealthExt.DamageType		DamageType1 { get { return GetDamageType(DamageCategory.Category1); } }
		[BehaviorProperty]
		public int						DamageCategory2 { get { return GetDamageAmount(DamageCategory.Category2); } }
		[BehaviorProperty]
		public HealthExt.DamageType		DamageType2 { get { return GetDamageType(DamageCategory.Category2); } }
		[BehaviorProperty]
		public int						DamageCategory3 { get { return GetDamageAmount(DamageCategory.Category3); } }
		[BehaviorProperty]
		public HealthExt.DamageType		DamageType3 { get { return GetDamageType(DamageCategory.Category3); } }
		[BehaviorProperty]
		public int						DamageCategory4 { get { return GetDamageAmount(DamageCategory.Category4); } }
		[BehaviorProperty]
		public HealthExt.DamageType		DamageType4 { get { return GetDamageType(DamageCategory.Category4); } }
		[BehaviorProperty]
		public int						DamageCategory5 { get { return GetDamageAmount(DamageCategory.Category5); } }
		[BehaviorProperty]
		public HealthExt.DamageType		DamageType5 { get { return GetDamageType(DamageCategory.Category5); } }

		// Methods

		public HealthExt.DamageType			GetDamageType(DamageCategory category)
		{
			// Uses the first entry for the category. A category with no entry is treated as
			// Physical.
			DamageData data = m_damage.Find(element => element.category == category);
			if (data != null)
				return data.type;

			return HealthExt.DamageType.Physical;
		}

		/// <summary>
		/// Takes the first entry for the category and applies its category's modifier. The result
		/// keeps the sign of the base amount and a magnitude of at least 1. For example, base 4
		/// modified to 0 returns 1, and base -3 modified to 2 returns -1. A missing category
		/// returns 0, while a Custom entry skips modifiers and returns 1 or -1.
		/// </summary>
		public int							GetDamageAmount(DamageCategory category)
		{
			DamageData data = m_damage.Find(element => element.category == category);
			if (data != null)
			{
				int amount = 0;

				if (category == DamageCategory.Category1)
					amount = Entity.GetModifiedValue<int>(typeof(DamageExt), "damageCategory1", data.amount);
				else if (category == DamageCategory.Category2)
					amount = Entity.GetModifiedValue<int>(typeof(DamageExt), "damageCategory2", data.amount);
				else if (category == DamageCategory.Category3)
					amount = Entity.GetModifiedValue<int>(typeof(DamageExt), "damageCategory3", data.amount);
				else if (category == DamageCategory.Category4)
					amount = Entity.GetModifiedValue<int>(typeof(DamageExt), "damageCategory4", data.amount);
				else if (category == DamageCategory.Category5)
					amount = Entity.GetModifiedValue<int>(typeof(DamageExt), "damageCategory5", data.amount);

				// The sign test uses the unmodified base amount, not the modified one.
				if (data.amount >= 0)
					return Math.Max(1, amount);
				else
					return Math.Min(-1, amount);
			}

			return 0;
		}

		/// <summary>
		/// Returns the modified amount of the first entry whose type matches. An entry with the
		/// Custom category yields 0. If no entry matches, it returns 1, which leaves the damage
		/// unscaled.
		/// </summary>
		public float						GetDamageAmpAmount(HealthExt.DamageType damageType)
		{
			foreach (DamageAmpData ampData in m_damageAmp)
			{
				if (damageType == ampData.type)
				{
					float ampAmount = 0.0f;

					if (ampData.category == DamageCategory.Category1)
						ampAmount = Entity.GetModifiedValue<float>(typeof(DamageExt), "damageAmpCategory1", ampData.amount);
					else if (ampData.category == DamageCategory.Category2)
						ampAmount = Entity.GetModifiedValue<float>(typeof(DamageExt), "damageAmpCategory2", ampData.amount);
					else if (ampData.category == DamageCategory.Category3)
						ampAmount = Entity.GetModifiedValue<float>(typeof(DamageExt), "damageAmpCategory3", ampData.amount);
					else if (ampData.category == DamageCategory.Category4)
						ampAmount = Entity.GetModifiedValue<float>(typeof(DamageExt), "damageAmpCategory4", ampData.amount);
					else if (ampData.category == DamageCategory.Category5)
						ampAmount = Entity.GetModifiedValue<float>(typeof(DamageExt), "damageAmpCategory5", ampData.amount);

					return ampAmount;
				}
			}

			return 1.0f;
		}

		/// <summary>
		/// Crits only against a target with a crittable HealthExt, only for positive damage, and
		/// only when the CritChance roll succeeds. Then result is floor(delta × CritMultiplier), so
		/// 7 damage at ×1.5 gives floor(10.5) = 10. Otherwise result is the unchanged delta.
		/// </summary>
		public bool							CheckCrit(Entity critTarget, int delta, out int result)
		{
			HealthExt critHealth = critTarget.GetExtension<HealthExt>();
			if ((critHealth != null) && critHealth.Crittable && (delta > 0) && Rand.Chance(CritChance))
			{
				float critDamage = delta;
				result = Mathf.FloorToInt(critDamage * CritMultiplier);

				return true;
			}

			result = delta;
			return false;
		}
	}
}
