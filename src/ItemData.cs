/*
 * Describes an item asset and decides whether it may currently drop or be discovered. CanDrop and
 * CanDiscover run ordered checks and report the first failing reason through an out enum. They
 * read the runtime counters DropCount and DiscoverCount, unlock state from GameData, and
 * requirement lists through Requirement.CheckAll. GetCosts picks a cost list by cost type from the
 * serialized groups, and blessing, curse and minor tests are derived from the hint flags.
 */
using System;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

namespace Landetor
{
    public class ItemData : EntityData
    {
        
        /// <summary>
        /// Single-bit flags, so one item can carry several hints; None is zero and matches nothing
        /// in a bitwise test.
        /// </summary>
        [Flags]
        public enum ItemHint
        {
            None = 0,
            Technique = 1<<0,
            Schematic = 1<<1,
            Recipe = 1<<2,
            Egg = 1<<3,
            Resource = 1<<4,
            Key = 1<<5,
            Bomb = 1<<6,
            Potion = 1<<7,
            Item = 1<<8,
            Perk = 1<<9,
            Health = 1<<10,
            Weapon = 1<<11,
            Sack = 1<<12,
            Gloves = 1<<13,
            Boots = 1<<14,
            ArmorShard = 1 << 15,
            Talisman = 1<<16,
            Familiar = 1<<17,
            Prayer = 1<<18,
            Artifact = 1<<19,
            Basic = 1<<20,
            Relic = 1<<21,
            Upgrade = 1<<22,
            Curse = 1<<23,
            Blessing = 1<<24,
            Major = 1<<25,
            Misc = 1<<26,
            Minor = 1<<27,
            
        }
		
		public enum DropResult
		{
			Ok,
			Locked,
			LimitReached,
			RequirementsNotMet,
			Deprecated,
			Blacklisted,
		}
		
		public enum DiscoverResult
		{
			Ok,
			AlreadyDiscovered,
			LimitReached,
			RequirementsNotMet,
		}

		/// <summary>
		/// Pairs one cost type with its resource list; GetCosts returns the list of the first group
		/// whose type matches.
		/// </summary>
		[Serializable]
		public class CostGroup
		{
			public CostExt.CostType type;
			public List<ResourceManager.Resource> costs;
		}
        
        [EnumFlags][SerializeField] ItemHint m_hint;

		[Slot]
		[SerializeField] string m_slot;
        
        [EventRef]
        [SerializeField] string m_audio;
        
        [SerializeField] List<Tag>                m_tags;
        [SerializeField] List<CostGroup>          m_costGroups;
        /// <summary>
        /// Defaults to one drop; CanDrop treats -1 as no limit.
        /// </summary>
        [SerializeField] int                      m_maxDropCount = 1;
        [SerializeField] bool                     m_isDefault;
        [SerializeField] bool                     m_isDefaultDiscovered;
        [SerializeField] bool                     m_isDeprecated;
        [SerializeField] bool                     m_rerollable = true;
        [SerializeField] bool                     m_allowOnAltar = true;
        [Tooltip("Does this Item automatically unlock when it's discovered?")]
        [SerializeField] bool                     m_autoUnlock;
        
        [Header("Primary")]
        [SerializeField] ExtendedExternalBehaviorTree m_pickedUpBehavior;
        
        [Header("Secondary")]
        [SerializeField] ExtendedExternalBehaviorTree m_secondaryPickedUpBehavior;
        
        [Header("Validation")]
        [SerializeField] bool m_isSpecialDrop;
        [SerializeField] bool m_isSpecialDiscovery;
        
        [Header("Combo")]
        [SerializeField] ItemData m_comboPiece;
        [SerializeField] ItemData m_comboResult;

        [Header("Misc")] 
        [SerializeField] int m_userData;
        [SerializeField] Entity m_templateOverride;
        [SerializeField] List<Requirement> m_dropRequirements;
        [SerializeField] List<Requirement> m_discoverRequirements;
        
        /// <summary>
        /// Returned by GetCosts when no group matches; it is one static instance, so adding to it
        /// changes the result for every item.
        /// </summary>
        public static List<ResourceManager.Resource> kEmptyCosts = new List<ResourceManager.Resource>();
        
        public ItemHint Hint => m_hint;
		public string Slot => m_slot;
        public string Audio => m_audio;
        public List<Tag> Tags => m_tags;
        public List< CostGroup> CostGroups => m_costGroups;
        public int MaxDropCount => m_maxDropCount;
        /// <summary>
        /// Runtime counters, not serialized; DropCount is compared with MaxDropCount in CanDrop,
        /// and any nonzero DiscoverCount blocks CanDiscover.
        /// </summary>
        public int DropCount { get; set; }
        public int DiscoverCount { get; set; }
        public bool IsDefault => m_isDefault;
        public bool IsDefaultDiscovered => m_isDefaultDiscovered;
        public bool IsDeprecated => m_isDeprecated;
        public bool AutoUnlock => m_autoUnlock;
        public bool Rerollable => m_rerollable;
        public bool AllowOnAltar => m_allowOnAltar;

        public ExtendedExternalBehaviorTree PickedUpBehavior => m_pickedUpBehavior;
        public ExtendedExternalBehaviorTree SecondaryPickedUpBehavior => m_secondaryPickedUpBehavior;
        
        public bool IsSpecialDrop => m_isSpecialDrop;
        public bool IsSpecialDiscovery => m_isSpecialDiscovery;
        
        public ItemData ComboPiece => m_comboPiece;
        public ItemData ComboResult => m_comboResult;
        public int UserData => m_userData;
        public Entity  TemplateOverride => m_templateOverride;
        
        /// <summary>
        /// Unlock state is read from the GameData instance on each access rather than stored on the
        /// asset.
        /// </summary>
        public override bool IsUnlocked => GameData.Instance.IsUnlocked(this);
        
        public bool   IsBlessing => (Hint & ItemHint.Blessing) != 0;
        public bool   IsCurse    => (Hint & ItemHint.Curse) != 0;
        /// <summary>
        /// Minor means the Major bit is clear, so an item with neither Major nor Minor set counts
        /// as minor, and the Minor flag itself is not consulted.
        /// </summary>
        public bool   IsMinor    => (Hint & ItemHint.Major) == 0;

		/// <summary>
		/// Scans groups in list order, so with two groups of the same type the earlier one wins; no
		/// match yields kEmptyCosts rather than null.
		/// </summary>
		public List<ResourceManager.Resource> GetCosts(CostExt.CostType type)
		{
			foreach (var group in m_costGroups)
			{
				if (group.type == type)
				{
					return group.costs;
				}
			}
			
			return kEmptyCosts;
		}

		/// <summary>
		/// Checks run in order (already discovered, prior discovery count, discover requirements),
		/// and the first failure decides the result. An item that is already discovered and also
		/// fails its requirements reports AlreadyDiscovered.
		/// </summary>
		public bool CanDiscover(out DiscoverResult result)
		{
			if (IsDiscovered)
			{
				result = DiscoverResult.AlreadyDiscovered;
				return false;
			}
			
			// Any earlier discovery counts as reaching the limit, since no configurable maximum
			// applies here.
			if (DiscoverCount > 0)
			{
				result = DiscoverResult.LimitReached;
				return false;
			}

			if (Requirement.CheckAll(m_discoverRequirements) == false)
			{
				result = DiscoverResult.RequirementsNotMet;
				return false;
			}
			
			result = DiscoverResult.Ok;
			
			return true;
		}

		/// <summary>
		/// Checks run in order (deprecated, blacklisted, locked, drop limit, requirements), and the
		/// first match is reported; a deprecated, locked item reports Deprecated.
		/// </summary>
		public bool CanDrop(out DropResult result)
		{
			if (IsDeprecated)
			{
				result = DropResult.Deprecated;
				return false;
			}
			
			if (IsBlacklisted)
			{
				result = DropResult.Blacklisted;
				return false;
			}
			
			if (IsUnlocked == false)
			{
				result = DropResult.Locked;
				return false;
			}

			// A maximum of -1 disables the limit. Example: MaxDropCount 1 with DropCount 1 gives
			// LimitReached, while MaxDropCount -1 passes however high DropCount is.
			if (MaxDropCount != -1 && DropCount >= MaxDropCount)
			{
				result = DropResult.LimitReached;
				return false;
			}

			if (Requirement.CheckAll(m_dropRequirements) == false)
			{
				result = DropResult.RequirementsNotMet;
				return false;
			}
			
			result = DropResult.Ok;
			
			return true;
		}
    }
}
