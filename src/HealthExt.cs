/*
 * Tracks an entity's hit points, a padding pool that soaks whole hits, armor entries that scale
 * damage or absorb status effects, a grace timer, and the status-effect child entities attached to
 * it. Initialize builds the status-effect container and hooks modifier events. Setup fills HP and
 * padding to their modified maxima. Process runs each frame to tick the grace timer and remove
 * completed effects, and Shutdown destroys every remaining effect entity. All damage and healing
 * pass through ChangeHP, which fires entity events at several stages so other code can alter or
 * react to the hit. Most tunable values are read through Entity.GetModifiedValue, so the
 * serialized fields are base values and the public properties are what the rules actually use.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Colorful;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Landetor
{
    public class HealthExt : Extension
    {
        /// <summary>
        /// Outcome of AddStatusEffect. The values are bit flags, but every return in this class
        /// yields exactly one of them.
        /// </summary>
        [Flags]
        public enum AddStatusEffectResult
        {
            Success = 1 << 0,
            Absorbed = 1 << 1,
            Blocked = 1 << 2,
            NonStacking = 1 << 3,
            Failure = 1 << 4
        }

        /// <summary>
        /// Outcome of ChangeHP, and again each return in this class is a single flag. Only Success
        /// can mean HP changed; Invulnerable, Absorbed, Blocked, Grace, Dead, Full and Inactive all
        /// leave m_currentHP as it was.
        /// </summary>
        [Flags]
        public enum ChangeHPResult
        {
            Success = 1 << 0,
            Invulnerable = 1 << 1,
            Absorbed = 1 << 2,
            Blocked = 1 << 3,
            Grace = 1 << 4,
            Dead = 1 << 5,
            Full = 1 << 6,
            Inactive = 1 << 7,
        }

        /// <summary>
        /// Chooses which loot table AddRandomCurse draws from and which item hint RemoveRandomCurse
        /// matches.
        /// </summary>
        public enum CurseType
        {
            Major,
            Minor
        }

        /// <summary>
        /// Direct is -1 and bypasses several steps in ChangeHP: the alive, active and invulnerable
        /// checks, the grace window, DamageAmp and padding. It has no case in the typed hit-event
        /// switch, so only TakesDamage is fired for it.
        /// </summary>
        public enum DamageType
        {
            Direct = -1,
            Physical,
            Fire,
            Ice,
            Lightning,
            Explosive
        }

        /// <summary>
        /// One armor entry. Depending on armorType, it matches a DamageType, a tag on the damage's
        /// origin or source, a tag on an incoming status effect, or a tag on that effect's source.
        /// </summary>
        [Serializable]
        public class Armor
        {
            public enum ArmorType
            {
                DamageType,
                DamageTag,
                StatusTag,
                StatusSourceTag,
            }

            /// <summary>
            /// Identity used by AddArmor to reject duplicates and by RemoveArmor to disable the
            /// entry.
            /// </summary>
            [GUID]
            public string id;
            public ArmorType armorType;

            [FormerlySerializedAs("type")]
            public DamageType damageType;

            public string tag;

            /// <summary>
            /// Fraction of matching damage removed. ChangeHP multiplies by (1 - percent), so 0.25
            /// cuts -10 to -7 after rounding toward zero, and a negative value increases damage.
            /// Status armor ignores this value and absorbs outright.
            /// </summary>
            [Range(-1, 1)]
            public float percent;
        }

        /// <summary>
        /// Per-position offset for spawned status-effect visuals. AddStatusEffect looks it up by
        /// the prefab's Position, and OnDrawGizmosSelected draws it.
        /// </summary>
        [Serializable]
        public class StatusEffectOffset
        {
            public StatusEffectExt.StatusEffectPosition position;
            public Vector3 offset;
        }

        /// <summary>
        /// Base seconds of grace; rules read it through GracePeriod.
        /// </summary>
        [Restorable] [SerializeField] private float m_gracePeriod = 0f;
        [Restorable] [SerializeField] private bool m_normalizeDamage = false;
        [Restorable] [SerializeField] private bool m_normalizeHealing = false;
        /// <summary>
        /// Each padding point cancels one whole non-Direct hit in ChangeHP, regardless of the hit's
        /// size.
        /// </summary>
        [Header("Padding")]
        [Restorable][SerializeField] private int m_padding = 0;
        [Restorable] [SerializeField] private int m_maxPadding = 0;
        /// <summary>
        /// Serialized armor list. Runtime checks iterate mArmor, which Setup fills from this list
        /// through CopyTo.
        /// </summary>
        [SerializeField] private List<Armor> m_armor;
        [Header("HP")]
        [Restorable] [SerializeField] private int m_maxHP = 1;
        /// <summary>
        /// Only ChangeHP can drive this to 0, because SetCurrentHP clamps to at least 1.
        /// </summary>
        [Restorable] [SerializeField] private int m_currentHP = 1;
        /// <summary>
        /// Each amp is clamped to its own min and max after modifiers are applied.
        /// </summary>
        [Header("Amp")]
        [Restorable][SerializeField] private MinMaxFloat m_damageAmp = new MinMaxFloat(1, 0, 5);
        [Restorable] [SerializeField] private MinMaxFloat m_healingAmp = new MinMaxFloat(1, 0, 5);
        [Restorable] [SerializeField] private bool m_showDamageKicker = true;
        [Restorable] [SerializeField] private bool m_showFullHealKicker = true;
        [Header("Misc")]
        [Restorable] [SerializeField] private bool m_showInUI = false;
        [Restorable] [SerializeField] private bool m_invulnerable = false;
        [Restorable] [SerializeField] private int m_regeneration = 0;
        [Restorable] [SerializeField] private ParticleSystem m_hitEmitter = null;
        [SerializeField] private List<StatusEffectOffset> m_statusEffectOffsets = new List<StatusEffectOffset>();
        [Restorable] [SerializeField] private bool m_fallFatal = true;

        /// <summary>
        /// Runtime armor. Entries whose id is in mRemovedArmor stay in the list but are skipped.
        /// </summary>
        private List<Armor> mArmor     = new List<Armor>();
        private HashSet<string> mRemovedArmor   = new HashSet<string>();
        /// <summary>
        /// Seconds left in the grace window. Grace() resets it to GracePeriod, and Process counts
        /// it down by Time.deltaTime, never below 0. While it is positive, non-Direct damage
        /// without ignoreGrace is refused.
        /// </summary>
        [Restorable]
        private float mGraceTimer      = 0f;
        /// <summary>
        /// MaxHP as of the last Process or rescale, so RescaleCurrentHP can keep the HP ratio when
        /// MaxHP changes.
        /// </summary>
        private float mPreviousMaxHP   = 0f;
        /// <summary>
        /// Created in Initialize; it is the parent of every spawned status-effect instance.
        /// </summary>
        private Transform mStatusEffectContainer = null;

        /// <summary>
        /// ModifiableValue properties pass their name string to GetModifiedValue. The MaxHP and
        /// MaxPadding names must match the memberName strings tested in OnGainsModifier and
        /// OnLosesModifier, or rescaling won't run.
        /// </summary>
        [ModifiableValue]
        [BehaviorProperty]
        public float GracePeriod { get { return Entity.GetModifiedValue(typeof(HealthExt), "GracePeriod", m_gracePeriod);      } }

        [ModifiableValue]
        [BehaviorProperty]
        public bool NormalizeDamage { get { return Entity.GetModifiedValue(typeof(HealthExt), "NormalizeDamage", m_normalizeDamage);      } }

        [ModifiableValue]
        [BehaviorProperty]
        public bool NormalizeHealing { get { return Entity.GetModifiedValue(typeof(HealthExt), "NormalizeHealing", m_normalizeHealing);      } }

        [BehaviorProperty]
        public bool ShowDamageKicker { get { return m_showDamageKicker; } set{ m_showDamageKicker = value; } }

        [ModifiableValue]
        [BehaviorProperty]
        public bool ShowFullHealKicker { get { return Entity.GetModifiedValue(typeof(HealthExt), "ShowFullHealKicker", m_showFullHealKicker);      } }

        /// <summary>
        /// Floored at 1, so HPRatio never divides by zero and SetCurrentHP's clamp range stays
        /// valid.
        /// </summary>
        [ModifiableValue]
        [BehaviorProperty]
        public int MaxHP { get { return Math.Max(1, Entity.GetModifiedValue(typeof(HealthExt), "MaxHP", m_maxHP)); } }

        [BehaviorProperty]
        public int CurrentHP    { get { return m_currentHP; } }

        [BehaviorProperty]
        public int Padding { get { return m_padding; } }
        
        /// <summary>
        /// Floored at 0. When it is 0, SetPadding clears padding and PaddingRatio reports 0.
        /// </summary>
        [ModifiableValue]
        [BehaviorProperty]
        public int MaxPadding { get { return Math.Max(0, Entity.GetModifiedValue(typeof(HealthExt), "MaxPadding", m_maxPadding)); } }

        /// <summary>
        /// Clamped to m_damageAmp's own min and max, so modifiers can't push it past them.
        /// </summary>
        [ModifiableValue]
        [BehaviorProperty]
        public float DamageAmp { get { return Mathf.Clamp(Entity.GetModifiedValue(typeof(HealthExt), "DamageAmp", m_damageAmp.value), m_damageAmp.min, m_damageAmp.max); } }

        [ModifiableValue]
        [BehaviorProperty]
        public float HealingAmp { get { return Mathf.Clamp(Entity.GetModifiedValue(typeof(HealthExt), "HealingAmp", m_healingAmp.value), m_healingAmp.min, m_healingAmp.max); } }

        [BehaviorProperty]
        public float HPRatio { get { return Mathf.Clamp01((float) CurrentHP / MaxHP); } }

        /// <summary>
        /// Returns 0 instead of dividing when MaxPadding is 0.
        /// </summary>
        [BehaviorProperty]
        public float PaddingRatio { get { return MaxPadding > 0 ? Mathf.Clamp01((float) Padding / MaxPadding) : 0f; } }

        [BehaviorProperty]
        public bool CanHeal     { get { return CurrentHP < MaxHP;       } }

        [BehaviorProperty]
        public bool CanHealPadding     { get { return Padding < MaxPadding;       } }

        [BehaviorProperty]
        public int MissingHP { get { return MaxHP - CurrentHP; } }

        [BehaviorProperty]
        public int MissingPadding { get { return MaxPadding - Padding; } }

        [BehaviorProperty]
        public bool ShowInUI    { get { return m_showInUI;  } set{ m_showInUI = value; } }

        [BehaviorProperty]
        public bool FallFatal { get { return m_fallFatal; } set { m_fallFatal = value; } }

        [BehaviorProperty]
        public bool Invulnerable    {
            get { return m_invulnerable;    }
            set
            {
                m_invulnerable  = value;
            }
        }

        [ModifiableValue]
        [BehaviorProperty]
        public int Regeneration { get { return Entity.GetModifiedValue(typeof(HealthExt), "Regeneration", m_regeneration);      } }

        /// <summary>
        /// Scans StatusEffects, which still holds completed effects until Process removes them.
        /// </summary>
        [BehaviorProperty]
        public bool IsBlessed { get { return StatusEffects.Find(element => element.IsBlessing) != null; } }

        [BehaviorProperty]
        public bool IsCursed { get { return StatusEffects.Find(element => element.IsCurse) != null; } }

        /// <summary>
        /// Counts curse instances that are not Sticky.
        /// </summary>
        [BehaviorProperty]
        public int RemovableCurseCount
        {
            get
            {
                int result = 0;
                foreach (var item in StatusEffects)
                {
                    if (item.IsCurse && item.Sticky == false)
                        result++;
                }
                return result;
            }
        }

        /// <summary>
        /// Unlike the curse counts, this sums Level across blessings, so one blessing at level 3
        /// adds 3.
        /// </summary>
        [BehaviorProperty]
        public int BlessingCount
        {
            get
            {
                int result = 0;
                foreach (var item in StatusEffects)
                {
                    result += item.IsBlessing == true ? item.Level : 0;
                }
                return result;
            }
        }

        /// <summary>
        /// Counts each curse instance once, regardless of its level.
        /// </summary>
        [BehaviorProperty]
        public int CurseCount
        {
            get
            {
                int result = 0;
                foreach (var item in StatusEffects)
                {
                    result += item.IsCurse == true ? 1 : 0;
                }
                return result;
            }
        }

        [BehaviorProperty]
        public int MinorCurseCount
        {
            get
            {
                int result = 0;
                foreach (var item in StatusEffects)
                {
                    result += item.IsCurse == true && item.IsMinor == true ? 1 : 0;
                }
                return result;
            }
        }

        [BehaviorProperty]
        public int MajorCurseCount
        {
            get
            {
                int result = 0;
                foreach (var item in StatusEffects)
                {
                    result += item.IsCurse == true && item.IsMajor == true ? 1 : 0;
                }
                return result;
            }
        }

        /// <summary>
        /// True only when NormalizeDamage is off, since normalized damage always lands as exactly
        /// 1.
        /// </summary>
        [BehaviorProperty]
        public bool Crittable
        {
            get { return NormalizeDamage == false; }
        }

        /// <summary>
        /// Status-effect instances owned by this entity. AddStatusEffect appends to it, Process
        /// removes completed ones, and Shutdown destroys all of them.
        /// </summary>
        public List<StatusEffectExt> StatusEffects { get; private set; } = new List<StatusEffectExt>();

        /// <summary>
        /// Must run before Process uses mStatusEffectContainer. The container is parented without
        /// keeping its world position, so it sits at this transform's origin, and it is
        /// counter-rotated once right away.
        /// </summary>
        public override void Initialize()
        {
            mStatusEffectContainer = new GameObject("Status Effects").transform;
            mStatusEffectContainer.SetParent(transform, false);
            CounterRotateStatusEffects();

            Entity.RegisterEvent(EntityEvent.EventType.GainsModifier, OnGainsModifier);
            Entity.RegisterEvent(EntityEvent.EventType.LosesModifier, OnLosesModifier);
        }

        /// <summary>
        /// HP and padding go through their setters, so both are clamped against the modified maxima
        /// as they stand at this moment.
        /// </summary>
        public override void Setup()
        {
            m_armor.CopyTo(mArmor);
            SetCurrentHP(MaxHP);
            SetPadding(MaxPadding);
        }

        /// <summary>
        /// Destroys each effect entity without firing LosesStatusEffect, then empties the list.
        /// </summary>
        public override void Shutdown()
        {
            foreach (var item in StatusEffects)
            {
                Game.Instance.Simulation.DestroyEntity(item.Entity);
            }
            StatusEffects.Clear();
        }

        /// <summary>
        /// Restarts the window from the full modified GracePeriod rather than adding to the time
        /// left.
        /// </summary>
        public void Grace()
        {
            mGraceTimer = GracePeriod;
        }

        /// <summary>
        /// Clearing the id from mRemovedArmor re-enables any earlier entry with that id. In that
        /// case the earlier object stays and the new one is discarded, because an id already in
        /// mArmor causes an early return.
        /// </summary>
        public void AddArmor(Armor armor)
        {
            mRemovedArmor.Remove(armor.id);
            foreach (var item in mArmor)
            {
                if (item.id == armor.id)
                    return;
            }
            mArmor.Add(armor);
        }

        /// <summary>
        /// Only marks the id. The entry stays in mArmor, and ChangeHP and AddStatusEffect skip it
        /// until AddArmor re-enables it.
        /// </summary>
        public void RemoveArmor(string id)
        {
            mRemovedArmor.Add(id);
        }

        /// <summary>
        /// Draws from the Blessing loot table, skipping items already tried or whose CanDrop fails,
        /// and runs each pick's PickedUpBehavior with source and this entity. The first pick that
        /// returns Success is discovered and true is returned. Returns false if the table is
        /// missing or every candidate fails.
        /// </summary>
        public bool AddRandomBlessing(Entity source)
        {
            var lootTable = GameData.Instance.GetLootTable(ItemData.ItemHint.Blessing);
            if (lootTable != null)
            {
                ItemData itemData = null;
                var tried = new HashSet<ItemData>();
                // Keeps drawing until a pick-up behavior succeeds or the table returns null; an
                // item whose pick-up fails is not drawn again.
                do
                {
                    itemData = lootTable.GetItem(delegate (ItemData item)
                    {
                        ItemData.DropResult ignore;
                        return tried.Contains(item) == false && item.CanDrop(out ignore);
                    });
                    if (itemData != null)
                    {
                        tried.Add(itemData);
                        var result = Game.Instance.BehaviorTreeRunner.Run(itemData.PickedUpBehavior, source, Entity);
                        if (result == TaskStatus.Success)
                        {
                            GameData.Instance.Discover(itemData);
                            return true;
                        }
                    }
                } while (itemData != null);
            }
            return false;
        }

        /// <summary>
        /// Uses the same draw loop as AddRandomBlessing, on the Minor or Major table. A success
        /// also increments the item's DropCount, which RemoveStatusEffect decrements when it drops
        /// a curse.
        /// </summary>
        public bool AddRandomCurse(CurseType curseType, Entity source)
        {
            LootTableData lootTable = null;
            if (curseType == CurseType.Minor)
            {
                lootTable = GameData.Instance.GetLootTable(ItemData.ItemHint.Minor);
            }
            else if (curseType == CurseType.Major)
            {
                lootTable = GameData.Instance.GetLootTable(ItemData.ItemHint.Major);
            }
            if (lootTable != null)
            {
                ItemData itemData = null;
                var tried = new HashSet<ItemData>();
                do
                {
                    itemData = lootTable.GetItem(delegate (ItemData item)
                    {
                        ItemData.DropResult ignore;
                        return tried.Contains(item) == false && item.CanDrop(out ignore);
                    });
                    if (itemData != null)
                    {
                        tried.Add(itemData);
                        var result = Game.Instance.BehaviorTreeRunner.Run(itemData.PickedUpBehavior, source, Entity);
                        if (result == TaskStatus.Success)
                        {
                            GameData.Instance.Discover(itemData);
                            itemData.DropCount++;
                            return true;
                        }
                    }
                } while (itemData != null);
            }
            return false;
        }

        /// <summary>
        /// Static scratch buffers shared by all instances. sCurses is cleared and refilled by each
        /// RemoveRandomCurse call.
        /// </summary>
        private static List<StatusEffectExt> sCurses = new List<StatusEffectExt>(20);
        /// <summary>
        /// Picks the next free list in sTempStatusEffects. RemoveStatusEffect and
        /// RemoveAllStatusEffects take a list on entry and release it on exit, so calls nested
        /// through Cancel each get their own list, up to three deep.
        /// </summary>
        private static int sStatusEffectIndex = 0;
        private static List<List<StatusEffectExt>> sTempStatusEffects = new List<List<StatusEffectExt>>()
        {
            new List<StatusEffectExt>(),
            new List<StatusEffectExt>(),
            new List<StatusEffectExt>()
        };

        /// <summary>
        /// Picks a random entry among effects whose ItemData hint matches the requested curse kind
        /// and whose RemainingDuration is not 0, then removes it with force off and drop on. The
        /// out value is the scattered drop from RemoveStatusEffect, not the effect itself. It can
        /// be null even when true is returned, if no drop template applies.
        /// </summary>
        public bool RemoveRandomCurse(CurseType curseType, out Entity curse)
        {
            sCurses.Clear();
            // Covers both kinds by default; a Major or Minor request narrows it.
            var lookups = ItemData.ItemHint.Major | ItemData.ItemHint.Minor;
            if (curseType == CurseType.Major)
            {
                lookups = ItemData.ItemHint.Major;
            }
            else if (curseType == CurseType.Minor)
            {
                lookups = ItemData.ItemHint.Minor;
            }
            foreach (var item in StatusEffects)
            {
                if (item.RemainingDuration == 0) continue;
                var data = item.Entity.Data as ItemData;
                if (data != null && (data.Hint & lookups) != 0)
                {
                    sCurses.Add(item);
                }
            }
            if (sCurses.Count > 0)
            {
                var index = Rand.Range(0, sCurses.Count);
                // With force false, the effect's Cancel may refuse; on refusal the method falls
                // through and reports false.
                if (RemoveStatusEffect(sCurses[index].Entity, false, true, out curse))
                {
                    return true;
                }
            }
            curse = null;
            return false;
        }

        /// <summary>
        /// Resolves the modified level and duration, then lets the source and this entity veto or
        /// alter the data through Try events. Next it checks status armor, then either spawns a new
        /// instance or folds the data into the existing one according to the prefab's StackPolicy,
        /// and finally calls Apply. Returns Failure for a null prefab, a shut-down entity, or an
        /// Apply that returns false.
        /// </summary>
        public AddStatusEffectResult AddStatusEffect(StatusEffectExt statusEffectPrefab, StatusEffectExt.StatusEffectData data, Entity source)
        {
            if (statusEffectPrefab != null && Entity.IsShutdown == false)
            {
                data.modifiedLevel = data.level.Value;
                // A duration of 0 means the prefab's DefaultDuration is used.
                data.modifiedDuration = data.duration.Value == 0 ? statusEffectPrefab.DefaultDuration : data.duration.Value;
                if (source != null)
                {
                    // Listeners receive data itself and can change it or set blocked before
                    // anything is spawned.
                    source.FireEvent(new EntityEvent.TryAppliesStatusEffect(transform.position, Entity, statusEffectPrefab.Entity, data));
                }
                Entity.FireEvent(new EntityEvent.TryGainsStatusEffect(transform.position, source, statusEffectPrefab.Entity, data));
                if (data.blocked == true)
                {
                    return AddStatusEffectResult.Blocked;
                }
                // An active StatusTag entry matching a tag on the effect, or a StatusSourceTag
                // entry matching a tag on the source, absorbs the whole effect; percent plays no
                // part here.
                foreach (var item in mArmor)
                {
                    if (mRemovedArmor.Contains(item.id))
                        continue;
                    if (item.armorType == Armor.ArmorType.StatusTag && statusEffectPrefab.Entity.HasTag(item.tag))
                    {
                        return AddStatusEffectResult.Absorbed;
                    }
                    else if (item.armorType == Armor.ArmorType.StatusSourceTag && source != null && source.HasTag(item.tag))
                    {
                        return AddStatusEffectResult.Absorbed;
                    }
                }
                // Instances carry the prefab's Guid, so this finds a copy of the same effect that
                // is still running.
                var instance = StatusEffects.Find(element => element.Entity.Guid == statusEffectPrefab.Entity.Guid && element.Complete == false);
                // Stack always spawns a separate instance; under any other policy a new instance
                // is spawned only when no running copy exists.
                if (instance == null || statusEffectPrefab.StackPolicy == StatusEffectExt.StackPolicyType.Stack)
                {
                    var statusEffectOffsets = m_statusEffectOffsets.Find(element => element.position == statusEffectPrefab.Position);
                    var offset = statusEffectOffsets != null ? statusEffectOffsets.offset : Vector3.zero;
                    instance = Game.Instance.Simulation.SpawnEntity<StatusEffectExt>(statusEffectPrefab.Entity, Vector3.zero, Quaternion.identity, Entity.PlayerID, Entity, mStatusEffectContainer);
                    // The configured offset's y and z swap places in the container's local space,
                    // so (0, 0.5, 0.2) becomes local (0, 0.2, 0.5).
                    instance.transform.localPosition = new Vector3(offset.x, offset.z, offset.y);

                    // The effect takes the source's team when there is a source, and this entity's
                    // team otherwise.
                    instance.Entity.Team = source != null ? source.Team : Entity.Team;
                    instance.name = statusEffectPrefab.name;
                    StatusEffects.Add(instance);
                }
                else if (instance != null)
                {
                    // Increase: an existing level 2 plus an incoming level 1 is applied to the
                    // same instance as level 3.
                    if (statusEffectPrefab.StackPolicy == StatusEffectExt.StackPolicyType.Increase)
                    {
                        data.modifiedLevel += instance.Level;
                    }
                    else if (statusEffectPrefab.StackPolicy == StatusEffectExt.StackPolicyType.Extend)
                    {
                        // Extend: -1 on either side yields -1. Otherwise the durations add, so 5
                        // incoming with 3 remaining becomes 8.
                        if (instance.RemainingDuration == -1)
                        {
                            data.modifiedDuration = -1;
                        }
                        if (data.modifiedDuration != -1)
                        {
                            data.modifiedDuration += instance.RemainingDuration;
                        }
                    }
                    else if (statusEffectPrefab.StackPolicy == StatusEffectExt.StackPolicyType.None)
                    {
                        // None: a running copy makes the new application return NonStacking
                        // without touching that copy.
                        return AddStatusEffectResult.NonStacking;
                    }
                }

                if (source != null)
                {
                    // Every source tag is added to the instance, including a reused instance.
                    foreach (var tag in source.Tags)
                    {
                        instance.Entity.AddTag(tag);
                    }
                }
                if (instance.Apply(data, source) == true)
                {
                    Entity.FireEvent(new EntityEvent.GainsStatusEffect(transform.position, source, instance.Entity, statusEffectPrefab.Entity));
                    return AddStatusEffectResult.Success;
                }
            }
            return AddStatusEffectResult.Failure;
        }

        /// <summary>
        /// Cancels every instance whose Guid matches effect, so stacked copies all go; force is
        /// passed to Cancel, which may refuse. With drop set, each cancelled instance whose data is
        /// ItemData scatters a drop at this entity's position. dropped holds the last scatter
        /// result. Nothing is removed from StatusEffects here; only Process removes entries, once
        /// they are Complete.
        /// </summary>
        public bool RemoveStatusEffect(Entity effect, bool force, bool drop, out Entity dropped)
        {
            dropped = null;
            var changed = false;
            // Iterates a scratch list filled from StatusEffects rather than StatusEffects itself.
            var results = sTempStatusEffects[sStatusEffectIndex++];
            StatusEffects.CopyTo(results);
            foreach (var item in results)
            {
                if (item.Entity.Guid == effect.Guid && item.Cancel(force) == true)
                {
                    changed = true;
                    if (drop == true)
                    {
                        var effectiveCopy = item.Entity.Data as ItemData;
                        if (effectiveCopy != null)
                        {
                            Entity entity = null;
                            // Hints are tested in the order Curse, Blessing, Relic, so an item
                            // with several hints takes the first matching template.
                            if ((effectiveCopy.Hint & ItemData.ItemHint.Curse) != 0)
                            {
                                effectiveCopy.DropCount--;
                                entity = GameData.Instance.DropCurseTemplate;
                            }
                            else if ((effectiveCopy.Hint & ItemData.ItemHint.Blessing) != 0)
                            {
                                entity = GameData.Instance.DropBlessingTemplate;
                            }
                            else if ((effectiveCopy.Hint & ItemData.ItemHint.Relic) != 0)
                            {
                                entity = GameData.Instance.DropRelicTemplate;
                            }
                            if (entity != null)
                            {
                                dropped = ItemExt.ScatterItem(entity, effectiveCopy, Entity.Position);
                            }
                        }
                    }
                }
            }
            // Releases the scratch slot; this must pair with the increment above.
            --sStatusEffectIndex;
            return changed;
        }

        /// <summary>
        /// Force-cancels every instance and returns true if any Cancel reported a change.
        /// </summary>
        public bool RemoveAllStatusEffects()
        {
            var results = sTempStatusEffects[sStatusEffectIndex++];
            StatusEffects.CopyTo(results);
            bool changed = false;
            foreach (var item in results)
            {
                if (item.Cancel(true) == true)
                {
                    changed = true;
                }
            }
            --sStatusEffectIndex;
            return changed;
        }

        /// <summary>
        /// Ignores disabled instances but, unlike GetStatusEffectData, does not skip completed
        /// ones.
        /// </summary>
        public bool HasStatusEffect(Entity effect)
        {
            foreach (var item in StatusEffects)
            {
                if (item.Entity.Guid == effect.Guid && !item.Entity.IsDisabled)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches by reference to the ItemData and can return a completed instance that Process
        /// has not yet removed.
        /// </summary>
        public StatusEffectExt GetStatusEffect(ItemData data)
        {
            foreach (var item in StatusEffects)
            {
                if (item.Entity.Data == data)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Appends to output without clearing it. Completed effects, effects without data and,
        /// unless includeSticky is set, sticky effects are skipped.
        /// </summary>
        public void GetStatusEffectData(List<ItemData> output, bool includeSticky)
        {
            foreach (var item in StatusEffects)
            {
                if (item.Complete == false && item.Entity.Data != null && (item.Sticky == false || includeSticky == true))
                {
                    output.Add(item.Entity.Data as ItemData);
                }
            }
        }

        /// <summary>
        /// Clamps to at least 1, so this cannot kill; only ChangeHP can reach 0.
        /// </summary>
        public void SetCurrentHP(int currentHP)
        {
            m_currentHP = Mathf.Clamp(currentHP, 1, MaxHP);
        }

        /// <summary>
        /// Clamps into 0..MaxPadding; RescalePadding relies on this clamp alone.
        /// </summary>
        public void SetPadding(int padding)
        {
            m_padding = Mathf.Clamp(padding, 0, MaxPadding);
        }

        /// <summary>
        /// Applies a signed HP change: negative deltas are damage and positive deltas are healing.
        /// result mirrors delta after each adjustment, so callers see the final amount even on
        /// early returns. Damage passes, in order, through the Hit event, the
        /// alive/active/invulnerable checks, a zero check, armor, the grace window, DamageAmp, the
        /// source's DamageExt amp, normalization, and then padding or HP. A delta of 0 skips both
        /// branches.
        /// </summary>
        public ChangeHPResult ChangeHP(Entity origin, Entity source, DamageType damageType, bool ignoreGrace, int delta, out int result)
        {
            var previousHP = m_currentHP;
            result = delta;
            if (delta < 0)
            {
                // Listeners can change DamageAmount on this event, and the rest of the method uses
                // the edited value; an amount of 0 ends as Blocked.
                var hitCheck = new EntityEvent.Hit(transform.position, origin, source, -delta, damageType);
                Entity.FireEvent(hitCheck);
                result = delta = -hitCheck.DamageAmount;
                if (damageType != DamageType.Direct)
                {
                    if (Entity.Alive == false)
                    {
                        return ChangeHPResult.Dead;
                    }
                    if (Entity.Active == false)
                    {
                        return ChangeHPResult.Inactive;
                    }
                    if (Invulnerable == true)
                    {
                        Entity.SetAnimationTrigger("hit");
                        Entity.FireEvent(new EntityEvent.HitInvulnerable(transform.position, origin, source));
                        return ChangeHPResult.Invulnerable;
                    }
                }
                // Even a fully blocked hit starts grace unless ignoreGrace is set.
                if (delta == 0)
                {
                    if (ignoreGrace == false)
                    {
                        Grace();
                    }
                    Entity.SetAnimationTrigger("glanced");
                    Entity.FireEvent(new EntityEvent.HitBlocked(transform.position, origin, source));
                    return ChangeHPResult.Blocked;
                }
                foreach (var item in mArmor)
                {
                    if (mRemovedArmor.Contains(item.id))
                        continue;
                    // Each active matching entry multiplies in turn, so two 50% entries turn -10
                    // into -5 and then -2 (CeilToInt rounds negatives toward zero).
                    if ((item.armorType == Armor.ArmorType.DamageType && item.damageType == damageType) ||
                        (item.armorType == Armor.ArmorType.DamageTag && ((origin != null && origin.HasTag(item.tag) == true) || (source != null && source.HasTag(item.tag) == true)))
                    )
                    {
                        result = delta = Mathf.CeilToInt(delta * (1 - item.percent));
                    }
                }
                // Reached when armor percentages reduce the hit to 0, for example a single
                // matching entry at 1.
                if (delta == 0)
                {
                    Entity.FireEvent(new EntityEvent.HitAbsorbed(transform.position, origin, source));
                    return ChangeHPResult.Absorbed;
                }
            }
            if (delta < 0)
            {
                // Checked after armor, so a hit that armor absorbs reports Absorbed even during
                // grace.
                if (ignoreGrace == false && mGraceTimer > 0 && damageType != DamageType.Direct)
                {
                    return ChangeHPResult.Grace;
                }
                if (damageType != DamageType.Direct)
                {
                    result = delta = Mathf.CeilToInt(delta * DamageAmp);
                }
                if (source != null)
                {
                    var damageExt = source.GetExtension<DamageExt>();
                    if (damageExt != null)
                    {
                        var mod = damageExt.GetDamageAmpAmount(damageType);
                        // The source's amp for this damage type multiplies after this entity's
                        // DamageAmp; both round toward zero.
                        result = delta = Mathf.CeilToInt(delta * mod);
                    }
                }
                // NormalizeDamage replaces everything computed above with exactly 1 damage.
                result = delta = NormalizeDamage == true ? -1 : delta;
                // One padding point cancels the whole hit, whatever its size; Direct damage
                // ignores padding.
                if (damageType != DamageType.Direct && m_padding > 0)
                {
                    --m_padding;
                    result = delta = 0;
                    Entity.FireEvent(new EntityEvent.LosesPadding(transform.position, source));
                    Entity.SetAnimationTrigger("hit_padding");
                    Entity.SetAnimationTrigger("glanced");
                }
                else
                {
                    m_currentHP = Mathf.Clamp(m_currentHP + delta, 0, MaxHP);
                    Entity.SetAnimationTrigger("hit");
                }
                // Grace restarts after both padded hits and HP hits.
                if (ignoreGrace == false)
                {
                    Grace();
                }
                // Typed hit events and TakesDamage fire only when HP actually changed, so a padded
                // hit fires neither. DealsDamage below still fires to the source, with amount 0.
                if (m_currentHP != previousHP)
                {
                    switch (damageType)
                    {
                        case DamageType.Physical:
                            Entity.FireEvent(new EntityEvent.HitPhysical(transform.position, origin, source, -delta));
                            break;
                        case DamageType.Fire:
                            Entity.FireEvent(new EntityEvent.HitFire(transform.position, origin, source, -delta));
                            break;
                        case DamageType.Ice:
                            Entity.FireEvent(new EntityEvent.HitIce(transform.position, origin, source, -delta));
                            break;
                        case DamageType.Lightning:
                            Entity.FireEvent(new EntityEvent.HitLightning(transform.position, origin, source, -delta));
                            break;
                        case DamageType.Explosive:
                            Entity.FireEvent(new EntityEvent.HitExplosive(transform.position, origin, source, -delta));
                            break;
                    }
                    // The last argument is the smaller of the damage and the HP before the
                    // hit.
                    Entity.FireEvent(new EntityEvent.TakesDamage(transform.position, source, -delta, Mathf.Min(-delta, previousHP), damageType));
                }
                if (source != null)
                {
                    source.FireEvent(new EntityEvent.DealsDamage(transform.position, Entity, -delta, damageType));
                }
                if (m_hitEmitter != null)
                {
                    if (source != null)
                    {
                        // Aims the emitter at the point mirrored through this entity from the
                        // source, facing away from the attacker. With the source at (0,0,0) and
                        // the entity at (1,0,0), that point is (2,0,0).
                        m_hitEmitter.transform.LookAt(2 * Entity.Position - source.Position);
                    }
                    m_hitEmitter.Play();
                }
            }
            else if (delta > 0)
            {
                // The heal trigger is set before the dead check, so it plays even when the heal is
                // refused.
                Entity.SetAnimationTrigger("heal");
                if (damageType != DamageType.Direct && Entity.Alive == false)
                {
                    return ChangeHPResult.Dead;
                }
                // Healing rounds to the nearest value, whereas damage rounds toward zero. For
                // example, 3 at 1.5 gives 4.5, which RoundToInt turns into 4 because ties go to
                // the even number.
                result = delta = Mathf.RoundToInt(delta * HealingAmp);
                result = delta = NormalizeHealing == true ? 1 : delta;
                // Healed fires before the full check and carries the capped amount, which is 0 at
                // full HP.
                Entity.FireEvent(new EntityEvent.Healed(transform.position, origin, source, delta, Mathf.Min(delta, MaxHP - m_currentHP), damageType));
                // Healing at full HP returns Full and changes nothing.
                if (m_currentHP < MaxHP)
                {
                    m_currentHP = Mathf.Clamp(m_currentHP + delta, 0, MaxHP);
                }
                else if (m_currentHP == MaxHP)
                {
                    return ChangeHPResult.Full;
                }
            }
            // Any path that ends here with HP at 0 marks the entity dead and records the killer's
            // source and origin.
            if (m_currentHP == 0)
            {
                Entity.KillerSource = source;
                Entity.KillerOrigin = origin;
                Entity.Alive = false;
            }
            return ChangeHPResult.Success;
        }

        /// <summary>
        /// GainsPadding fires only for a positive delta when there is room to grow. SetPadding
        /// clamps the result into 0..MaxPadding, so a negative delta larger than the current
        /// padding just empties it.
        /// </summary>
        public void ChangePadding(int delta, Entity source)
        {
            if (delta > 0 && m_padding < MaxPadding)
            {
                Entity.FireEvent(new EntityEvent.GainsPadding(transform.position, source));
            }
            SetPadding(m_padding + delta);
        }

        /// <summary>
        /// Runs each frame: keeps effect visuals counter-rotated, mirrors invulnerability and grace
        /// into animation states, records MaxHP for the next rescale, ticks grace, and destroys
        /// completed effects.
        /// </summary>
        public override void Process()
        {
            CounterRotateStatusEffects();

            Entity.SetAnimationState("invulnerable", Invulnerable);
            Entity.SetAnimationState("grace", mGraceTimer > 0);

            // Stored every frame, so RescaleCurrentHP scales from the last maximum it saw.
            mPreviousMaxHP  = MaxHP;
            mGraceTimer     = Mathf.Max(0, mGraceTimer - Time.deltaTime);

            if (StatusEffects.Count > 0)
            {
                foreach (var statusEffect in StatusEffects)
                {
                    // LosesStatusEffect fires before the entity is destroyed, and list removal
                    // waits until after the loop.
                    if (statusEffect.Complete == true)
                    {
                        Entity.FireEvent(new EntityEvent.LosesStatusEffect(transform.position, statusEffect.Entity));
                        Game.Instance.Simulation.DestroyEntity(statusEffect.Entity);
                    }
                }
                StatusEffects.RemoveAll(element => element.Complete == true);
            }
        }

        /// <summary>
        /// Cancels this transform's rotation for the container, then turns the container to look at
        /// a point at height -100 directly under it. This keeps status visuals at a fixed
        /// orientation whichever way the entity faces.
        /// </summary>
        private void CounterRotateStatusEffects()
        {
            mStatusEffectContainer.rotation = Quaternion.Inverse(transform.rotation);
            mStatusEffectContainer.LookAt(new Vector3(mStatusEffectContainer.position.x, -100, mStatusEffectContainer.position.z));
        }

        /// <summary>
        /// Only MaxHP and MaxPadding modifiers trigger rescaling; other member names are ignored.
        /// </summary>
        private void OnGainsModifier(Entity target, EntityEvent entityEvent)
        {
            var gainsModifier = (EntityEvent.GainsModifier)entityEvent;
            if (gainsModifier.Modifier.memberName == "MaxHP")
            {
                RescaleCurrentHP();
            }
            if (gainsModifier.Modifier.memberName == "MaxPadding")
            {
                RescalePadding();
            }
        }

        private void OnLosesModifier(Entity target, EntityEvent entityEvent)
        {
            var losesModifier = (EntityEvent.LosesModifier)entityEvent;
            if (losesModifier.Modifier.memberName == "MaxHP")
            {
                RescaleCurrentHP();
            }
            if (losesModifier.Modifier.memberName == "MaxPadding")
            {
                RescalePadding();
            }
        }

        /// <summary>
        /// Keeps the HP fraction when MaxHP changes: 30 of a previous 40, with a new MaxHP of 60,
        /// gives ceil(0.75 * 60) = 45. An entity at 0 stays at 0, and SetCurrentHP clamps the
        /// result.
        /// </summary>
        private void RescaleCurrentHP()
        {
            var maxHP = MaxHP;
            var ratio = Mathf.Clamp01(m_currentHP / mPreviousMaxHP);
            if (m_currentHP > 0)
            {
                SetCurrentHP(Mathf.CeilToInt(ratio * maxHP));
            }
            mPreviousMaxHP = maxHP;
        }

        /// <summary>
        /// Padding keeps its absolute value and is only re-clamped to the new MaxPadding.
        /// </summary>
        private void RescalePadding()
        {
            SetPadding(m_padding);
        }

        /// <summary>
        /// Editor gizmos draw green, yellow and red spheres for Low, Mid and High offsets, at world
        /// position plus the raw offset; other positions draw nothing.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            foreach (var item in m_statusEffectOffsets)
            {
                if (item.position == StatusEffectExt.StatusEffectPosition.Low)
                {
                    Gizmos.color = UnityEngine.Color.green;
                    Gizmos.DrawSphere(transform.position + item.offset, .05f);
                }
                if (item.position == StatusEffectExt.StatusEffectPosition.Mid)
                {
                    Gizmos.color = UnityEngine.Color.yellow;
                    Gizmos.DrawSphere(transform.position + item.offset, .05f);
                }
                if (item.position == StatusEffectExt.StatusEffectPosition.High)
                {
                    Gizmos.color = UnityEngine.Color.red;
                    Gizmos.DrawSphere(transform.position + item.offset, .05f);
                }
            }
        }
    }
}
