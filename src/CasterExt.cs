using System;
using System.Collections.Generic;
using UnityEngine;


namespace Landetor
{
    /// <summary>
    ///      Caster ability system Extension.
    /// </summary>
    public class CasterExt : Extension
    {
        #region Fields
        [SerializeField]
        private List<AbilitySlot> m_initialAbilitySlots;
        [Header("Mana")]
        [Restorable]
        [SerializeField]
        private int m_maxMana;
        [Restorable]
        [SerializeField]
        private int m_currentMana;
        [Restorable]
        [SerializeField]
        private float m_manaRegenRate;
        [Restorable]
        [SerializeField]
        private float m_manaRegenDelay;
        [Restorable]
        [SerializeField]
        private bool m_unlimitedMana;

        private float mPartialMana;
        private float mManaRegenTimer;

        [Header("Stamina")]
        [Restorable]
        [SerializeField]
        private int m_maxStamina;
        [Restorable]
        [SerializeField]
        private int m_currentStamina;
        [Restorable]
        [SerializeField]
        private float m_staminaRegenRate;
        [Restorable]
        [SerializeField]
        private float m_staminaRegenDelay;
        [Restorable]
        [SerializeField]
        private bool m_unlimitedStamina;

        private float mPartialStamina;
        private float mStaminaRegenTimer;

        private Transform mAbilityContainer;
        [Header("Decorators")]
        [Restorable]
        [SerializeField]
        private Decorator m_manaDecoratorPrefab;
        private Decorator mManaDecorator;
        [Restorable]
        [SerializeField]
        private Decorator m_staminaDecoratorPrefab;
        private Decorator mStaminaDecorator;
        [Restorable]
        [SerializeField]
        private Decorator m_abilityDecoratorPrefab;
        private Decorator mAbilityDecorator;

        #endregion

        #region Properties and Events

        // Properties
        /// <summary>
        /// Gets the maximum mana this pool can hold.
        /// </summary>
        [ModifiableValue]
        [BehaviorProperty]
        public int MaxMana { get { return Entity.GetModifiedValue(typeof(CasterExt), "MaxMana", m_maxMana); } }
        /// <summary>
        /// Gets the amount of mana in this pool.
        /// </summary>
        [BehaviorProperty]
        public int CurrentMana { get { return m_currentMana; } }
        /// <summary>
        /// Gets the amount of mana this pool will gain per second.
        /// </summary>
        [BehaviorProperty]
        public float ManaRegenRate
        {
            get
            {
                return m_manaRegenRate;
            }
        }

        /// <summary>
        /// Gets the maximum stamina this pool can hold.
        /// </summary>
        [ModifiableValue]
        [BehaviorProperty]
        public int MaxStamina { get { return Entity.GetModifiedValue(typeof(CasterExt), "MaxStamina", m_maxStamina); } }
        /// <summary>
        /// Gets the amount of stamina in this pool.
        /// </summary>
        [BehaviorProperty]
        public int CurrentStamina { get { return m_currentStamina; } }
        /// <summary>
        /// Gets the amount of stamina this pool will gain per second.
        /// </summary>
        [ModifiableValue]
        [BehaviorProperty]
        public float StaminaRegenRate
        {
            get
            {
                return Entity.GetModifiedValue(typeof(CasterExt), "StaminaRegenRate", m_staminaRegenRate);
            }
        }
        [BehaviorProperty]
        public float StaminaRatio
        {
            get
            {
                // A zero MaxStamina gives division by zero. Clamp01 bounds the result to the range
                // 0 to 1, and NaN falls back to 0.
                return Mathf.Clamp01(CurrentStamina / (float)MaxStamina);

            }
        }

        /// <summary>
        /// Gets the ability slots.
        /// </summary>
        public List<AbilitySlot> AbilitySlots
        {
            get { return mAbilitySlots; }
        }
        private List<AbilitySlot> mAbilitySlots;

        #endregion
        #region Initialization -------------------------------------------------

        void InitializeAbilities()
        {
            // Deserialize ability slots
            foreach (AbilitySlot slot in m_initialAbilitySlots)
            {
                // Copy it
                AbilitySlot copy = new AbilitySlot { slot = slot.slot };

                // Try to spawn the initial ability
                if (slot.ability != null)
                {
                    // Each ability is spawned under mAbilityContainer and owned by this entity and
                    // its player. This must run after Initialize has created the container and
                    // list.
                    copy.ability = Game.Instance.Simulation.SpawnEntity<AbilityExt>(slot.ability.Entity, mAbilityContainer.position, Quaternion.identity, Entity.PlayerID, Entity, mAbilityContainer);
                }

                // Add copy to list
                AbilitySlots.Add(copy);
            }
        }
        void DestroyAbilities()
        {
            // Destroy current abilities in slots
            foreach (var slot in mAbilitySlots)
            {
                if (slot.ability != null)
                {
                    slot.ability.Stop();
                    Game.Instance.Simulation.DestroyEntity(slot.ability.Entity);
                }
            }
            // The list is cleared so that a later PreSetup does not append duplicates of the
            // slots.
            mAbilitySlots.Clear();
        }

        #endregion

        #region Methods
        // Monobehavior
        #region Update -------------------------------------------------------

        public override void Initialize()
        {
            // Create an ability container
            mAbilityContainer = new GameObject("Abilities").transform;
            // worldPositionStays is false, so the container sits at the entity's origin.
            mAbilityContainer.SetParent(transform, false);

            // Create slot list
            mAbilitySlots = new List<AbilitySlot>();
        }

        public override void PreSetup()
        {
            InitializeAbilities();

        }

        /// <summary>
        /// Assemble Entity's feature
        /// </summary>
        public override void Setup()
        {
            // Create Decorators
            if (m_manaDecoratorPrefab != null)
            {
                mManaDecorator = Game.Instance.DecoratorManager.CreateDecorator(Entity, m_manaDecoratorPrefab);
            }
            if (m_staminaDecoratorPrefab != null)
            {
                mStaminaDecorator = Game.Instance.DecoratorManager.CreateDecorator(Entity, m_staminaDecoratorPrefab);
            }
            if (m_abilityDecoratorPrefab != null)
            {
                mAbilityDecorator = Game.Instance.DecoratorManager.CreateDecorator(Entity, m_abilityDecoratorPrefab);
            }
        }


        /// <summary>
        /// The per-Entity logic loop
        /// </summary>
        public override void Process()
        {
            // Mana
            mManaRegenTimer -= Time.deltaTime;
            if (mManaRegenTimer <= 0f)
            {
                // Fractional regeneration builds up across frames. For example, a rate of 2.5 at
                // 0.1 s per frame adds 0.25 per frame, so about every fourth frame yields 1 whole
                // point.
                mPartialMana += Time.deltaTime * m_manaRegenRate;
                // A value of exactly 1.0 is not applied until it rises above 1.
                if (mPartialMana > 1f)
                {
                    // ChangeMana resets mManaRegenTimer to the delay, so each regenerated point
                    // restarts the delay before the next one accrues.
                    ChangeMana(Mathf.FloorToInt(mPartialMana));
                    mPartialMana %= 1f;
                }

                // Keeping the timer at zero stops it from drifting more negative while
                // regeneration is ongoing.
                mManaRegenTimer = 0f;
            }

            // Stamina
            mStaminaRegenTimer -= Time.deltaTime;
            if (mStaminaRegenTimer <= 0f)
            {
                // StaminaRegenRate goes through modifiers and may be negative. In that case
                // mPartialStamina goes below zero and drains stamina instead.
                mPartialStamina += Time.deltaTime * StaminaRegenRate;
                if (mPartialStamina > 1f)
                {
                    ChangeStamina(Mathf.FloorToInt(mPartialStamina));
                    mPartialStamina %= 1f;
                }

                // Stamina drain
                if (mPartialStamina < -1f)
                {
                    // CeilToInt on a negative value rounds toward zero, so -1.7 drains 1 and the %
                    // keeps the remainder -0.7.
                    ChangeStamina(Mathf.CeilToInt(mPartialStamina));
                    mPartialStamina %= 1f;
                }
                mStaminaRegenTimer = 0f;
            }

            // Abilities
            mAbilityContainer.transform.localEulerAngles = -transform.eulerAngles;

        }
        public override void Shutdown()
        {
            // Decorators are destroyed before the abilities. Both belong to this entity and are
            // created in Setup and PreSetup.
            Game.Instance.DecoratorManager.DestroyDecorators(Entity);
            mManaDecorator = null;
            mStaminaDecorator = null;
            mAbilityDecorator = null;
            DestroyAbilities();
        }

        #endregion

        // AbilityUser
        #region Ability Methods ----------------------------------------------
        /// <summary>
        /// Gets the ability in the specified slot.
        /// </summary>
        /// <param name="slot">Name of the slot.</param>
        public AbilityExt GetAbility(string slot)
        {
            foreach (AbilitySlot s in mAbilitySlots)
            {
                if (s.slot == slot)
                    return s.ability;
            }

            return null;
        }
        /// <summary>
        /// Adds the ability to the specified slot.
        /// </summary>
        /// <param name="abilityPrefab">The ability prefab to spawn.</param>
        /// <param name="slot">Name of the slot.</param>
        public AbilityExt AddAbility(AbilityExt abilityPrefab, string slot)
        {
            // Check if we have that slot already
            AbilitySlot asl = mAbilitySlots.Find(element => element.slot == slot);

            // If we have that slot already, remove its ability first
            if (asl != null)
            {
                // The existing slot is reused, so its position in the list is kept and no
                // duplicate name is added.
                RemoveAbility(slot);
            }

            // Otherwise, create a new slot
            else
            {
                // Slot names are matched with string equality, and the first match wins.
                asl = new AbilitySlot() { slot = slot };
                mAbilitySlots.Add(asl);
            }

            // Create the ability
            asl.ability = Game.Instance.Simulation.SpawnEntity<AbilityExt>(abilityPrefab.Entity,
                                   mAbilityContainer.position, Quaternion.identity, Entity.PlayerID, Entity, mAbilityContainer);

            // Notify its arrival
            Entity.FireEvent(new EntityEvent.GainsAbility(Vector3.zero, asl.ability.Entity, slot));
            return asl.ability;
        }
        /// <summary>
        /// Removes the ability at the specified slot.
        /// </summary>
        /// <param name="slot">Name of the slot.</param>
        public bool RemoveAbility(string slot)
        {
            foreach (AbilitySlot asl in mAbilitySlots)
            {
                if (asl.slot == slot && asl.ability != null)
                {
                    Entity.FireEvent(new EntityEvent.LosesAbility(Vector3.zero, asl.ability.Entity, slot));
                    Game.Instance.Simulation.DestroyEntity(asl.ability.Entity);
                    asl.ability = null;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Gets the ability whose entity carries this item data.
        /// </summary>
        public AbilityExt GetAbility(ItemData data)
        {
            foreach (AbilitySlot asl in mAbilitySlots)
            {
                if (asl.ability != null && asl.ability.Entity.Data == data)
                    return asl.ability;
            }

            return null;
        }
        /// <summary>
        /// Removes the ability whose entity this is, as RemoveAbility(slot) does. When drop is
        /// true, a relic scatter is made from its item data, as InventoryExt.RemoveEquipment does.
        /// </summary>
        public bool RemoveAbility(Entity entity, bool drop, out Entity dropped)
        {
            dropped = null;

            foreach (AbilitySlot asl in mAbilitySlots)
            {
                if (asl.ability != null && asl.ability.Entity == entity)
                {
                    var dataItem = entity.Data as ItemData;
                    if (drop && dataItem != null)
                    {
                        dropped = ItemExt.ScatterItem(GameData.Instance.DropRelicTemplate, dataItem, Entity.Position);
                    }

                    Entity.FireEvent(new EntityEvent.LosesAbility(Vector3.zero, asl.ability.Entity, asl.slot));
                    Game.Instance.Simulation.DestroyEntity(asl.ability.Entity);
                    asl.ability = null;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Adds the item data of every slotted ability; data that isn't ItemData is added as null.
        /// </summary>
        public void GetAbilityData(List<ItemData> output)
        {
            foreach (AbilitySlot asl in mAbilitySlots)
            {
                if (asl.ability != null && asl.ability.Entity.Data != null)
                    output.Add(asl.ability.Entity.Data as ItemData);
            }
        }
        /// <summary>
        /// Uses the ability in the specified slot.
        /// </summary>
        /// <param name="slot">Name of the slot.</param>
        public bool UseAbility(string slot, ActivationStage activationStage, TargetData targetData)
        {
            foreach (AbilitySlot asl in mAbilitySlots)
            {
                if (asl.slot == slot)
                {
                    if (asl.ability != null)
                    {
                        // targetData.position must hold a value, because .Value throws when it is
                        // empty.
                        Entity.FireEvent(new EntityEvent.UsesAbility(targetData.position.Value, asl.ability.Entity, activationStage));
                        // Only the first matching slot is used, and an empty slot logs an error
                        // and keeps searching later entries with the same name.
                        return asl.ability.Use(activationStage, targetData);
                    }
                    else
                    {
                        Debug.LogErrorFormat("Unable to use  Ability in slot [{0}], slot is empty!", slot);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Stops the ability in the specified slot.
        /// </summary>
        /// <param name="slot"></param>
        /// <returns></returns>
        public bool StopAbility(string slot)
        {
            foreach (AbilitySlot asl in mAbilitySlots)
            {
                if (asl.slot == slot)
                {
                    if (asl.ability != null)
                    {
                        asl.ability.Stop();
                    }
                    // This returns true whenever the slot exists, even if it is empty.
                    return true;
                }
            }
            return false;
        }
        #endregion


        #region ResourceMethods ----------------------------------------------

        /// <summary>
        /// Modifies the amount of mana this pool currently holds.
        /// </summary>
        /// <returns>The amount of resource actually added; zero if it fails.</returns>
        /// <param name="delta">The amount to modify this pool by.</param>
        public int ChangeMana(int delta)
        {
            if (delta == 0)
                return 0;

            // With unlimited mana, any nonzero change refills to MaxMana, so spending never lowers
            // the pool.
            int target = m_unlimitedMana ? MaxMana : Mathf.Clamp(m_currentMana + delta, 0, MaxMana);
            // delta2 is the change actually applied after clamping. For example, with current 8,
            // max 10 and delta 5, it is 2.
            int delta2 = target - m_currentMana;
            m_currentMana = target;
            // Any change, even a gain, restarts the regeneration delay.
            mManaRegenTimer = m_manaRegenDelay;

            // Fire mana event
            if (delta2 > 0)
            {
                Entity.FireEvent(new EntityEvent.GainsMana(Entity.Position, delta2));

            }
            else if (delta2 < 0)
            {
                // LosesMana carries the negative delta as is.
                Entity.FireEvent(new EntityEvent.LosesMana(Entity.Position, delta2));
            }
            return delta2;
        }

        /// <summary>
        /// Modifies the amount of stamina this pool currently holds.
        /// </summary>
        /// <returns>The amount of resource actually added; zero if it fails.</returns>
        /// <param name="delta">The amount to modify this pool by.</param>
        public int ChangeStamina(int delta)
        {
            if (delta == 0)
                return 0;

            int target = m_unlimitedStamina ? MaxStamina : Mathf.Clamp(m_currentStamina + delta, 0, MaxStamina);
            int delta2 = target - m_currentStamina;
            m_currentStamina = target;
            // Stamina changes fire no events, unlike mana, but they also restart the regeneration
            // delay.
            mStaminaRegenTimer = m_staminaRegenDelay;
            return delta2;
        }

        #endregion

        #endregion

        [Serializable]
        public class AbilitySlot
        {

            public string slot;
            public AbilityExt ability;
        }

    }
}
