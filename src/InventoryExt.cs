/*
 * Manages an entity's equipment slots and its numeric resources. Initialize must run first because
 * it creates the slot list and the "Equipment" child container that Setup and every slot method
 * use. Equipped items are spawned as entities under that container, and Process refills empty
 * slots that have a default. Resources are read from m_resources and clamped to modifier-adjusted
 * minimums and maximums. ChangeResource lets event listeners adjust an amount, applies the sorted
 * resource modifiers and then reports what actually changed. Static helpers merge HealthExt status
 * effects with equipment data into item lists.
 */
using FMODUnity;
using System.Collections.Generic;
using UnityEngine;

// Inventory is slot based.  As slots are discovered they are added to mEquipmentSlots.
// A slot may be empty.

namespace Landetor
{
    public class InventoryExt : Extension
    {
        #region Types

        [System.Serializable]
        public class EquipmentSlot
        {
            /// <summary>
            /// A slot is identified by the pair of this type name and groupIndex.
            /// </summary>
            [Slot] public string slot;
            public int groupIndex;                     // valid slot index
            /// <summary>
            /// When the slot is unequipped, a positive value is written to the dropped entity's
            /// HealthExt.
            /// </summary>
            public int currentHP;                      // for items with HP
            public EquipmentExt equipment;             // initial equipment (can be null)
            public EquipmentExt defaultEquipment;      // default equipment (spawned if equipment is null)
        }

        #endregion

        #region Constants

        public const string slot_none = "none";
        public const string slot_food = "food";
        public const string slot_item = "item";
        public const string slot_relic = "relic";
        public const string slot_gloves = "gloves";
        public const string slot_bomb = "bomb";
        public const string slot_boots = "boots";
        public const string slot_potion = "potion";
        public const string slot_canary = "canary";
        public const string slot_blessing = "blessing";
        public const string slot_curse = "curse";
        public const string slot_minor_curse = "minor_curse";
        public const string slot_upgrade = "upgrade";
        public const string slot_artifact = "artifact";
        public const string slot_hat = "hat";
        public const string slot_weapon = "weapon";
        public const string slot_sack = "sack";
        public const string slot_extra = "extra";

        #endregion

        #region Variables

        /// <summary>
        /// Every slot constant above, in declaration order, starting with none.
        /// </summary>
        public static readonly string[] SlotTypes = {
            slot_none,
            slot_food,
            slot_item,
            slot_relic,
            slot_gloves,
            slot_bomb,
            slot_boots,
            slot_potion,
            slot_canary,
            slot_blessing,
            slot_curse,
            slot_minor_curse,
            slot_upgrade,
            slot_artifact,
            slot_hat,
            slot_weapon,
            slot_sack,
            slot_extra
        };

        [SerializeField] List<EquipmentSlot> m_initialEquipmentSlots;     // setup
        /// <summary>
        /// Base lower bounds per resource; a resource not listed here has a base minimum of 0.
        /// </summary>
        [SerializeField] List<ResourceManager.Resource> m_minResources;   // setup
        /// <summary>
        /// Base upper bounds per resource; a resource not listed here has a base maximum of 0.
        /// </summary>
        [SerializeField] List<ResourceManager.Resource> m_maxResources;   // setup
        /// <summary>
        /// Current amounts. Only resources listed here can be read or set; any other resource reads
        /// as 0.
        /// </summary>
        [SerializeField] List<ResourceManager.Resource> m_resources;      // setup
        /// <summary>
        /// Applied in list order by GetModifiedResource; AddResourceModifier re-sorts it with
        /// ResourceManager.ModifierSort.
        /// </summary>
        [SerializeField] List<ResourceManager.ResourceModifier> m_resourceModifiers;
        [SerializeField, Restorable] int m_goldKeepPercent;
        /// <summary>
        /// Number of usable potion slots; Add and RemovePotionSlot keep its value between its min
        /// and max.
        /// </summary>
        [SerializeField] MinMaxInt m_potionSlotCount;

        Transform mEquipmentContainer;
        List<EquipmentSlot> mEquipmentSlots;

        #endregion

        #region Static

        /// <summary>
        /// Shared scratch list for HasItem and GetItemCount, overwritten on every call.
        /// </summary>
        static List<ItemData> sItems = new List<ItemData>();

        /// <summary>
        /// Clears the output, then appends status effects before equipment data; a null entity or
        /// one with neither extension yields false.
        /// </summary>
        public static bool GetItems(Entity entity, List<ItemData> items, bool includeSticky = true)
        {
            items.Clear();

            if (entity != null)
            {
                var health = entity.GetExtension<HealthExt>();
                var inventory = entity.GetExtension<InventoryExt>();

                if (health != null)
                {
                    // status effects
                    health.GetStatusEffectData(items, includeSticky);
                }

                if (inventory != null)
                {
                    // equipment effects
                    inventory.GetEquipmentData(items);
                }
            }

            return items.Count > 0;
        }

        public static bool HasItem(Entity entity, ItemData item)
        {
            if (!GetItems(entity, sItems))
                return false;

            return sItems.Contains(item);
        }

        /// <summary>
        /// Counts items whose Hint shares any flag with the query, so an item flagged A|B counts
        /// once for a query of A|C.
        /// </summary>
        public static int GetItemCount(Entity entity, ItemData.ItemHint hint)
        {
            int result = 0;

            if (GetItems(entity, sItems))
            {
                foreach (var item in sItems)
                    result += (item.Hint & hint) != 0 ? 1 : 0;
            }

            return result;
        }

        /// <summary>
        /// Status effects are searched before equipment, and the entity of the first match is
        /// returned.
        /// </summary>
        public static Entity GetItem(Entity entity, ItemData item)
        {
            HealthExt health = entity.GetExtension<HealthExt>();
            InventoryExt inventory = entity.GetExtension<InventoryExt>();

            if (health != null)
            {
                StatusEffectExt statusEffect = health.GetStatusEffect(item);
                if (statusEffect != null)
                    return statusEffect.Entity;
            }

            if (inventory != null)
            {
                EquipmentExt equipment = inventory.GetEquipment(item);
                if (equipment != null)
                    return equipment.Entity;
            }

            return null;
        }
        #endregion

        #region Properties

        public List<ResourceManager.ResourceModifier> ResourceModifiers => m_resourceModifiers;
        public int PotionSlotCount => m_potionSlotCount.value;

        /// <summary>
        /// Counts every filled potion slot, including slots whose groupIndex is at or above
        /// PotionSlotCount.
        /// </summary>
        [BehaviorProperty]
        public int PotionCount
        {
            get
            {
                int count = 0;

                foreach (var equipmentSlot in mEquipmentSlots)
                {
                    if (equipmentSlot.slot == slot_potion && equipmentSlot.equipment != null)
                        ++count;
                }

                return count;
            }
        }

        [ModifiableValue]
        public int GoldKeepPercent => Entity.GetModifiedValue(typeof(InventoryExt), "GoldKeepPercent", m_goldKeepPercent);
        /// <summary>
        /// These properties use the same min_ and max_ names that GetModifiedMinResource and
        /// GetModifiedMaxResource pass to GetModifiedValue.
        /// </summary>
        [ModifiableValue] int min_gold { get; set; }
        [ModifiableValue] int min_thorium { get; set; }
        [ModifiableValue] int min_key { get; set; }
        [ModifiableValue] int min_bomb { get; set; }
        [ModifiableValue] int max_gold { get; set; }
        [ModifiableValue] int max_thorium { get; set; }
        [ModifiableValue] int max_key { get; set; }
        [ModifiableValue] int max_bomb { get; set; }

        #endregion

        #region Public

        /// <summary>
        /// -1 means no potion is selected.
        /// </summary>
        public int ActivePotionIndex => mActivePotionIndex;
        /// <summary>
        /// Null when no potion slot has the active index, as with -1.
        /// </summary>
        public EquipmentExt ActivePotion => GetEquipment(slot_potion, mActivePotionIndex);
        public List<EquipmentSlot> EquipmentSlots => mEquipmentSlots;

        #endregion

        #region Extension

        /// <summary>
        /// Creates the container that parents spawned equipment, and starts with no slots.
        /// </summary>
        public override void Initialize()
        {
            mEquipmentContainer = new GameObject("Equipment").transform;
            mEquipmentContainer.SetParent(Entity.transform, false);
            mEquipmentSlots = new List<EquipmentSlot>();
        }

        /// <summary>
        /// Each initial slot becomes a new EquipmentSlot whose default is its initial equipment, so
        /// Process re-equips that item whenever the slot empties.
        /// </summary>
        public override void Setup()
        {
            // equip initial equipment
            foreach (var initialSlot in m_initialEquipmentSlots)
            {
                var equipmentSlot = new EquipmentSlot
                {
                    slot = initialSlot.slot,
                    groupIndex = initialSlot.groupIndex,
                    defaultEquipment = initialSlot.equipment
                };

                if (initialSlot.equipment != null)
                    EquipToSlot(equipmentSlot, initialSlot.equipment);

                mEquipmentSlots.Add(equipmentSlot);
            }
        }

        /// <summary>
        /// Runs each tick outside GameOver, so a slot that has a default never stays empty past the
        /// next Process.
        /// </summary>
        public override void Process()
        {
            if (Game.Instance.State != Game.GameState.GameOver)
            {
                // equip default equipment into empty slots
                foreach (var equipmentSlot in mEquipmentSlots)
                {
                    if (equipmentSlot.equipment == null && equipmentSlot.defaultEquipment != null)
                        EquipToSlot(equipmentSlot, equipmentSlot.defaultEquipment);
                }
            }
        }

        /// <summary>
        /// Destroys the spawned equipment entities and clears the slot references; the slots
        /// themselves stay.
        /// </summary>
        public override void Destroy()
        {
            foreach (var equipmentSlot in mEquipmentSlots)
            {
                if (equipmentSlot.equipment != null)
                {
                    Game.Instance.Simulation.DestroyEntity(equipmentSlot.equipment.Entity);
                    equipmentSlot.equipment = null;
                }
            }
        }

        /// <summary>
        /// The base comes from m_minResources and is passed through entity modifiers under the key
        /// "min_" plus the resource name.
        /// </summary>
        int GetModifiedMinResource(ResourceData data) => Entity.GetModifiedValue(typeof(InventoryExt), $"min_{data.Name}", GetMinResource(data));
        int GetMinResource(ResourceData data)
        {
            var resource = m_minResources.Find(element => element.Data == data);
            if (resource != null)
                return resource.Amount;
            return 0;
        }

        /// <summary>
        /// Same as the minimum, using m_maxResources and the key "max_" plus the resource name.
        /// </summary>
        int GetModifiedMaxResource(ResourceData data) => Entity.GetModifiedValue(typeof(InventoryExt), $"max_{data.Name}", GetMaxResource(data));
        int GetMaxResource(ResourceData data)
        {
            var resource = m_maxResources.Find(element => element.Data == data);
            if (resource != null)
                return resource.Amount;
            return 0;
        }

        //--- Private ---

        int mActivePotionIndex = -1;

        /// <summary>
        /// Spawns a new entity from the given equipment's entity at the container, owned by this
        /// entity's player and parented under the container. The slot stores the spawned
        /// EquipmentExt, not the one passed in, then equips it and fires GainsEquipment.
        /// </summary>
        void EquipToSlot(EquipmentSlot equipmentSlot, EquipmentExt equipment)
        {
            equipmentSlot.equipment = Game.Instance.Simulation.SpawnEntity<EquipmentExt>(equipment.Entity, mEquipmentContainer.position, Quaternion.identity, Entity.PlayerID, Entity, mEquipmentContainer);
            equipmentSlot.equipment.Equip(Entity, equipmentSlot.slot);
            Entity.FireEvent(new EntityEvent.GainsEquipment(transform.position, equipmentSlot.equipment.Entity, equipmentSlot.slot));
        }

        void LaunchDropped(Entity dropped)
        {
            if (dropped != null)
            {
                var dropMover = dropped.GetExtension<MoverExt>();
                if (dropMover != null)
                {
                    // Throws toward the centre: an entity at x = 3 aims 2 units left of its own
                    // transform, one at x <= 0 aims 2 units right, with a random depth offset
                    // between -1 and 1.
                    var targetPos = transform.position + (Entity.Position.x > 0f ? Vector3.left : Vector3.right) * 2f + Vector3.forward * Rand.Range(-1f, 1f);
                    targetPos = Simulation.GetNearestWalkablePosition(targetPos, dropped.AgentTypeID);
                    dropMover.Launch(targetPos, Rand.Range(4, 5), 80f, false);
                }

                // Drops fires even when the dropped entity has no mover and was not launched.
                Entity.FireEvent(new EntityEvent.Drops(transform.position, dropped));
            }
        }

        #endregion

        #region Resource

        /// <summary>
        /// Returns the first matching entry's amount, or 0 when the resource is not tracked.
        /// </summary>
        public int GetResource(ResourceData data)
        {
            foreach (var resource in m_resources)
            {
                if (resource.Data == data)
                    return resource.Amount;
            }

            return 0;
        }

        public void AddResourceModifier(ResourceManager.ResourceModifier modifier)
        {
            // Stores a new ResourceModifier built from the argument, then re-sorts, so application
            // order follows ModifierSort rather than insertion.
            m_resourceModifiers.Add(new ResourceManager.ResourceModifier(modifier));
            m_resourceModifiers.Sort(ResourceManager.ModifierSort);
        }

        public void RemoveResourceModifier(string id)
        {
            m_resourceModifiers.RemoveAll(element => element.id == id);
        }

        /// <summary>
        /// A modifier applies when its key is "*" or in keys and its resource matches. Both applies
        /// to any delta, Gain only to a positive original delta and Loss only to a negative one, so
        /// a zero delta is touched only by Both.
        /// </summary>
        public int GetModifiedResource(ResourceData resource, int delta, List<string> keys)
        {
            int output = delta;
            int carry = delta;

            foreach (var modifier in m_resourceModifiers)
            {
                if (modifier.key == "*" || keys.Contains(modifier.key))
                {
                    if (modifier.resource == resource)
                    {
                        if (modifier.type == ResourceManager.ResourceModifier.ModifierType.Both ||
                            (modifier.type == ResourceManager.ResourceModifier.ModifierType.Gain && delta > 0) ||
                            (modifier.type == ResourceManager.ResourceModifier.ModifierType.Loss && delta < 0))
                        {
                            if (modifier.operation.op == "=" || modifier.operation.op == "+=" || modifier.operation.op == "-=")
                            {
                                // Assignment-style operations replace both output and carry. For
                                // example, with delta 10, two multiply-style modifiers returning 5
                                // and 3 give output 18 with carry 10, then a "+=" returning 20
                                // sets both to 20.
                                output = carry = modifier.operation.GetModifiedAmount(output);
                            }
                            else if (modifier.operation.op == "*=" || modifier.operation.op == "∕=")
                            {
                                // Multiply and divide results are computed from carry and added to
                                // output, so several of them add up rather than compound. Other op
                                // strings leave output unchanged.
                                output += modifier.operation.GetModifiedAmount(carry);
                            }
                        }
                    }
                }
            }

            return output;
        }

        /// <summary>
        /// Clamps to the modified bounds and returns the stored value: with min 0 and max 99, 120
        /// stores 99. An untracked resource returns 0 and nothing changes.
        /// </summary>
        public int SetResource(ResourceData data, int amount)
        {
            foreach (var resource in m_resources)
            {
                if (resource.Data == data)
                {
                    var maxAmount = GetModifiedMaxResource(data);
                    var minAmount = GetModifiedMinResource(data);
                    resource.Amount = Mathf.Clamp(amount, minAmount, maxAmount);
                    return resource.Amount;
                }
            }

            return 0;
        }

        /// <summary>
        /// Applies resource modifiers but fires no TryLoses or TryGains event, so listener
        /// adjustments made in ChangeResource are not reflected here.
        /// </summary>
        public bool CanChangeResource(ResourceData data, int delta, List<string> modifierKeys)
        {
            var max = GetModifiedMaxResource(data);
            var min = GetModifiedMinResource(data);
            var value = GetResource(data);

            // apply modifiers to determine how much the resources will change
            delta = GetModifiedResource(data, delta, modifierKeys);

            var amount = value + delta;
            return amount >= min && amount <= max;
        }

        /// <summary>
        /// Returns the change actually applied after clamping. With value 5, min 0 and delta -8,
        /// SetResource stores 0 and -5 is returned, while the events carry delta -8 and change -5.
        /// A zero delta returns 0 with no events.
        /// </summary>
        public int ChangeResource(ResourceData data, int delta, List<string> modifierKeys = null, bool silent = false, Entity source = null)
        {
            // A null key list becomes ResourceManager.kEmpty so the Contains check in
            // GetModifiedResource can run.
            modifierKeys = modifierKeys ?? ResourceManager.kEmpty;

            var max = GetModifiedMaxResource(data);
            var value = GetResource(data);

            // loss
            if (delta < 0)
            {
                var evt = new EntityEvent.TryLosesResource(transform.position, data, delta, source);
                Entity.FireEvent(evt);
                // Listeners may rewrite the amount before modifiers run; if it ends at 0 the value
                // is re-set unchanged and no events fire.
                delta = evt.Amount;

                // apply modifiers to determine how much the resources will change
                delta = GetModifiedResource(data, delta, modifierKeys);

                var amount = SetResource(data, value + delta);

                if (delta != 0)
                {
                    // silent suppresses only LosesResource; ResourceChange always fires for a
                    // nonzero delta.
                    if (!silent) Entity.FireEvent(new EntityEvent.LosesResource(transform.position, data, delta, amount, amount - value, source));
                    Entity.FireEvent(new EntityEvent.ResourceChange(transform.position, data, delta, amount, amount - value, source));
                }

                return amount - value;
            }

            // gain
            if (delta > 0)
            {
                var evt = new EntityEvent.TryGainsResource(transform.position, data, delta, source);
                Entity.FireEvent(evt);
                delta = evt.Amount;

                // apply modifiers to determine how much the resources will change
                delta = GetModifiedResource(data, delta, modifierKeys);

                var amount = SetResource(data, value + delta);

                if (delta != 0)
                {
                    // silent suppresses only GainsResource; ResourceChange still fires.
                    if (!silent) Entity.FireEvent(new EntityEvent.GainsResource(transform.position, data, delta, amount, amount - value, source));
                    Entity.FireEvent(new EntityEvent.ResourceChange(transform.position, data, delta, amount, amount - value, source));
                }

                return amount - value;
            }

            return 0;
        }

        #endregion

        #region Equipment

        /// <summary>
        /// Rejects a duplicate slot and groupIndex pair. The slot is added as given, with nothing
        /// spawned here, so Process spawns its default later if it has one.
        /// </summary>
        public bool AddEquipmentSlot(EquipmentSlot slot)
        {
            foreach (var equipmentSlot in mEquipmentSlots)
            {
                if (equipmentSlot.slot == slot.slot && equipmentSlot.groupIndex == slot.groupIndex)
                    return false; // duplicate slot group index
            }

            mEquipmentSlots.Add(slot);
            return true;
        }

        /// <summary>
        /// Clears AutoDrop on each matching slot's equipment, calls Unequip and ignores the dropped
        /// entity; no LosesEquipment event fires on this path. Returns true when at least one slot
        /// was removed.
        /// </summary>
        public bool RemoveEquipmentSlot(string slot, int groupIndex)
        {
            foreach (var equipmentSlot in mEquipmentSlots)
            {
                if (equipmentSlot.slot == slot && equipmentSlot.groupIndex == groupIndex)
                {
                    if (equipmentSlot.equipment != null)
                    {
                        equipmentSlot.equipment.AutoDrop = false;
                        equipmentSlot.equipment.Unequip(Entity, out var dropped);
                    }
                }
            }

            var count = mEquipmentSlots.RemoveAll(element => element.slot == slot && element.groupIndex == groupIndex);
            return count > 0;
        }

        /// <summary>
        /// Returns null when equipment is null or no slot matches. If the slot already holds an
        /// entity with the same Guid, nothing changes and that equipment is returned.
        /// </summary>
        public EquipmentExt EquipEquipment(EquipmentExt equipment, string slot, int groupIndex = 0)
        {
            if (equipment != null)
            {
                foreach (var equipmentSlot in mEquipmentSlots)
                {
                    if (equipmentSlot.slot == slot && equipmentSlot.groupIndex == groupIndex)
                    {
                        if (equipmentSlot.equipment == null || equipmentSlot.equipment.Entity.Guid != equipment.Entity.Guid)
                        {
                            if (equipmentSlot.equipment != null)
                            {
                                // The previous item is unequipped and thrown out before the new
                                // one is spawned into the slot.
                                UnequipEquipment(slot, groupIndex, out var dropped);
                                LaunchDropped(dropped);
                            }

                            EquipToSlot(equipmentSlot, equipment);
                        }

                        return equipmentSlot.equipment;
                    }
                }
            }

            return null;
        }

        public void AddPotionSlot()
        {
            // Clamped, so adding at the maximum leaves the count unchanged.
            m_potionSlotCount.value = Mathf.Clamp(m_potionSlotCount.value + 1, m_potionSlotCount.min, m_potionSlotCount.max);
        }

        public void RemovePotionSlot()
        {
            m_potionSlotCount.value = Mathf.Clamp(m_potionSlotCount.value - 1, m_potionSlotCount.min, m_potionSlotCount.max);
            // After decrementing, the slot at index equal to the new count is the one just cut
            // off. Going from 3 to 2, slot 2 is unequipped and thrown.
            if (UnequipEquipment(slot_potion, PotionSlotCount, out var dropped))
                LaunchDropped(dropped);

            if (mActivePotionIndex == PotionSlotCount)
                CyclePotion(-1);
        }

        /// <summary>
        /// Steps up to PotionSlotCount times from the active index, wrapping with
        /// MathExtensions.Mod, and selects the first filled slot. With 3 slots, active 1 and
        /// direction +1, it checks 2, then 0, then 1. If none is filled or there are no slots, the
        /// index becomes 0.
        /// </summary>
        public void CyclePotion(int direction)
        {
            int potionIndex = mActivePotionIndex;
            for (int i = 0; i < PotionSlotCount; ++i)
            {
                potionIndex = MathExtensions.Mod(potionIndex + direction, PotionSlotCount);
                var potion = GetEquipment(slot_potion, potionIndex);
                if (potion != null)
                {
                    mActivePotionIndex = potionIndex;
                    return;
                }
            }

            mActivePotionIndex = 0;
        }

        public bool EquipPotion(EquipmentExt equipment, int currentHP)
        {
            bool result = false;

            if (PotionSlotCount > 0)
            {
                // find empty potion slot first.
                foreach (var equipmentSlot in mEquipmentSlots)
                {
                    // Only slots below PotionSlotCount count as usable, and the first empty one in
                    // list order is filled.
                    if (equipmentSlot.slot == slot_potion && equipmentSlot.groupIndex < PotionSlotCount && equipmentSlot.equipment == null)
                    {
                        EquipEquipment(equipment, equipmentSlot.slot, equipmentSlot.groupIndex);
                        equipmentSlot.currentHP = currentHP;
                        result = true;
                        // With AutoswapPotion on, the new potion becomes active; otherwise the
                        // selection stays.
                        if (!GameData.Instance.AutoswapPotion)
                            break;
                        mActivePotionIndex = equipmentSlot.groupIndex;
                        break;
                    }
                }


                // With no empty slot, the active potion is thrown out and replaced; if nothing is
                // active, false is returned.
                if (!result)
                {
                    // find active potion slot
                    foreach (var equipmentSlot in mEquipmentSlots)
                    {
                        if (equipmentSlot.equipment != null && equipmentSlot.equipment == ActivePotion)
                        {
                            UnequipEquipment(equipmentSlot.slot, equipmentSlot.groupIndex, out var dropped);
                            LaunchDropped(dropped);
                            EquipEquipment(equipment, equipmentSlot.slot, equipmentSlot.groupIndex);
                            equipmentSlot.currentHP = currentHP;
                            result = true;
                            break;
                        }
                    }
                }
                else if (mActivePotionIndex == -1)
                {
                    mActivePotionIndex = 0;
                }
            }

            return result;
        }

        public bool UnequipActivePotion()
        {
            bool result = false;

            foreach (var equipmentSlot in mEquipmentSlots)
            {
                if (equipmentSlot.equipment != null && equipmentSlot.equipment == ActivePotion)
                {
                    // AutoDrop is cleared before unequipping, and the dropped entity is ignored.
                    ActivePotion.AutoDrop = false;
                    result = UnequipEquipment(equipmentSlot.slot, equipmentSlot.groupIndex, out var dropped);
                    break;
                }
            }

            if (result)
            {
                // Selection moves to the first filled potion slot in list order, or stays -1 if
                // none is left.
                mActivePotionIndex = -1;
                foreach (var equipmentSlot in mEquipmentSlots)
                {
                    if (equipmentSlot.slot == slot_potion && equipmentSlot.equipment != null)
                    {
                        mActivePotionIndex = equipmentSlot.groupIndex;
                        break;
                    }
                }
            }

            return result;
        }

        public bool UnequipEquipment(string slot, int groupIndex, out Entity dropped)
        {
            foreach (var equipmentSlot in mEquipmentSlots)
            {
                // Only a filled slot matches, so an empty slot returns false with dropped null.
                if (equipmentSlot.slot == slot && equipmentSlot.groupIndex == groupIndex && equipmentSlot.equipment != null)
                {
                    equipmentSlot.equipment.Unequip(Entity, out dropped);
                    if (dropped != null && equipmentSlot.currentHP > 0)
                    {
                        var dropHealth = dropped.GetExtension<HealthExt>();
                        dropHealth.SetCurrentHP(equipmentSlot.currentHP);
                    }
                    var equipmentToLose = equipmentSlot.equipment;
                    equipmentSlot.equipment = null;
                    Entity.FireEvent(new EntityEvent.LosesEquipment(transform.position, equipmentToLose.Entity));
                    return true;
                }
            }

            dropped = null;
            return false;
        }

        /// <summary>
        /// Returns the first matching slot's equipment even when it is null; null also when no slot
        /// matches.
        /// </summary>
        public EquipmentExt GetEquipment(string slot, int groupIndex = 0)
        {
            foreach (var equipmentSlot in mEquipmentSlots)
            {
                if (equipmentSlot.slot == slot && equipmentSlot.groupIndex == groupIndex)
                    return equipmentSlot.equipment;
            }

            return null;
        }

        /// <summary>
        /// Returns the HP stored for the slot, or 0 when no slot matches.
        /// </summary>
        public int GetEquipmentHP(string slot, int groupIndex = 0)
        {
            foreach (var equipmentSlot in mEquipmentSlots)
            {
                if (equipmentSlot.slot == slot && equipmentSlot.groupIndex == groupIndex)
                    return equipmentSlot.currentHP;
            }

            return 0;
        }

        public EquipmentExt GetEquipment(ItemData data)
        {
            foreach (var equipmentSlot in mEquipmentSlots)
            {
                if (equipmentSlot.equipment != null && equipmentSlot.equipment.Entity.Data == data)
                    return equipmentSlot.equipment;
            }

            return null;
        }

        /// <summary>
        /// Unequips with AutoDrop off and discards whatever Unequip spawned. When drop is set, a
        /// new item with the same ItemData is scattered from the relic drop template at this
        /// entity's position. Returns false with dropped null if the entity is not equipped here.
        /// </summary>
        public bool RemoveEquipment(Entity entity, bool drop, out Entity dropped)
        {
            dropped = null;

            foreach (var equipmentSlot in mEquipmentSlots)
            {
                var equipment = equipmentSlot.equipment;
                if (equipment != null && equipment.Entity == entity)
                {
                    // unequip without dropping
                    equipment.AutoDrop = false;
                    equipment.Unequip(Entity, out var spawned);

                    if (drop)
                    {
                        var dataItem = equipment.Entity.Data as ItemData;
                        dropped = ItemExt.ScatterItem(GameData.Instance.DropRelicTemplate, dataItem, Entity.Position);
                    }

                    equipmentSlot.equipment = null;
                    Entity.FireEvent(new EntityEvent.LosesEquipment(transform.position, equipment.Entity));
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Appends without clearing, so GetItems keeps the status effects it added first.
        /// </summary>
        public void GetEquipmentData(List<ItemData> output)
        {
            foreach (var equipmentSlot in mEquipmentSlots)
            {
                if (equipmentSlot.equipment != null && equipmentSlot.equipment.Entity.Data != null)
                    output.Add(equipmentSlot.equipment.Entity.Data as ItemData);
            }
        }

        #endregion
    }
}
