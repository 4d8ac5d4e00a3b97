/*
 * Describes one enemy type: its spawn rules, journal details such as HP, tiers, animation frames
 * and attacks, and a separate difficulty used in rogue mode. Nested serializable classes pair tier
 * enums with numbers or damage categories. The lookup methods read these fields to pick a damage
 * tier per category, a difficulty per game mode and a random death line.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
	public class EnemyData : EntityData
	{
		/// <summary>
		/// Flag values combine bitwise, so an enemy that is both TieUp and Urgent stores 1 | 4 = 5.
		/// </summary>
		[System.Flags]
		public enum EnemyType
		{
			TieUp		= 1 << 0,
			Disturb		= 1 << 1,
			Urgent		= 1 << 2
		}
		public enum HPTierType
		{
			Tiny,
			Small,
			Average,
			Large,
			Huge,
			Boss,
			Miniboss
		}
		public enum DamageTierType
		{
			VeryWeak,
			Weak,
			Average,
			Strong,
			VeryStrong,
			Boss,
			Miniboss
		}

		[System.Serializable]
		public class HPTierData
		{
			public HPTierType hpTier;
			public int hp;
		}

		[System.Serializable]
		public class DamageTierData
		{
			public DamageTierType damageTier;
			public int damage;
		}

		[System.Serializable]
		public class DamageCategoryPair
		{
			public DamageExt.DamageCategory damageCategory;
			public DamageTierType tier;
		}

		[System.Serializable]
		public class AttackData
		{
			public LocID displayName;
			public LocID damageType;
			public int amount;
		}

		[SerializeField]
		private List<LocID> m_deathFlavor;

		[Header("Spawn Rules")]
		[SerializeField, EnumFlags]
		private EnemyType m_type;
		[SerializeField]
		private float m_difficulty;
		[SerializeField]
		private int m_maxPerEncounter;
		[SerializeField]
		private bool m_canBeSolo = true;

		[Header("Journal")]
		[SerializeField]
		private int m_hp;
		[SerializeField]
		private LocID m_strength;
		[SerializeField]
		private LocID m_weakness;
		/// <summary>
		/// Playback rate for the journal animation frames, 12 by default.
		/// </summary>
		[SerializeField]
		private float m_fps = 12.0f;
		[SerializeField]
		private HPTierType m_hpTier;
		[SerializeField]
		private List<DamageCategoryPair> m_damageCategories;	
		[SerializeField]
		private List<Sprite> m_animation;
		[SerializeField]
		private List<AttackData> m_attacks;

		[Header("Rogue Mode")]
		[SerializeField]
		private float m_rogueDifficulty = 1.0f;

		public List<LocID> DeathFlavor				{ get { return m_deathFlavor; } }
		public EnemyType Type						{ get { return m_type; } }
		public int MaxPerEncounter					{ get { return m_maxPerEncounter; } }
		public bool CanBeSolo						{ get { return m_canBeSolo; } }
		public int HP								{ get { return m_hp; } }
		public LocID Strength						{ get { return m_strength; } }
		public LocID Weakness						{ get { return m_weakness; } }
        public float FPS							{ get { return m_fps; } }		
		public HPTierType HPTier					{ get { return m_hpTier; } }
		public List<DamageCategoryPair> DamageCategories { get { return m_damageCategories; } }
		public List<Sprite> Animation				{ get { return m_animation; } }
		public List<AttackData> Attacks				{ get { return m_attacks; } }

		/// <summary>
		/// Scans the pairs in order and returns the tier of the first entry for the category, so
		/// later duplicates are ignored; a category with no entry yields Weak.
		/// </summary>
		public DamageTierType GetDamageTier(DamageExt.DamageCategory damageCategory)
		{
			foreach(DamageCategoryPair pair in m_damageCategories)
			{
				if(pair.damageCategory == damageCategory)
				{
					return pair.tier;
				}
			}

			return DamageTierType.Weak;
		}

		/// <summary>
		/// Only Story uses m_difficulty; Rogue and any other mode fall through to
		/// m_rogueDifficulty.
		/// </summary>
		public float GetDifficulty(Game.GameMode mode)
		{
			switch(mode)
			{
				case Game.GameMode.Story:
				{
					return m_difficulty;
				}
				default:
				case Game.GameMode.Rogue:
				{
					return m_rogueDifficulty;
				}
			}
		}

		/// <summary>
		/// With no death lines it returns Localizer.InvalidLocID without drawing a random number;
		/// otherwise Rand.Range over the list count chooses the index.
		/// </summary>
		public LocID GetRandomDeathFlavor()
        {
            LocID id = Localizer.InvalidLocID;			
						
            if (m_deathFlavor.Count > 0)
            {
                id = m_deathFlavor[Rand.Range(0, m_deathFlavor.Count)];
            }

            return id;
        }
	}
}
