/*
 * Drives a two-step melee combo. Use alternates between the light and medium primary abilities and
 * queues presses that arrive while either is still active. Each ability's End event then fires the
 * next queued press. Process resets the combo when the timeout lapses, scales both cooldowns by
 * the owner's attack speed and sizes the slash particles to the attack range. Setup must run
 * first, since it looks up both abilities and records the base values that scaling is measured
 * against.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Landetor
{
public class PickaxeExt : WeaponExt
{
    [SerializeField] ParticleSystem m_slashEmitter;
    /// <summary>
    /// Seconds after the last started attack before the combo returns to the light attack.
    /// </summary>
    [SerializeField] float m_comboTimeout = 1f;
    [SerializeField] int m_attackCount = 2;
    /// <summary>
    /// Maximum number of buffered presses. Further presses are dropped.
    /// </summary>
    [SerializeField] int m_maxQueueSize = 2;
    /// <summary>
    /// Divisor that turns attack range into particle start size, e.g. range 2 gives 0.05.
    /// </summary>
    [SerializeField] float m_slashRatio = 40f;

    /// <summary>
    /// Buffered presses, each pairing the ability to fire with the target data captured at the time
    /// of the press.
    /// </summary>
    Queue<KeyValuePair<AbilityExt, TargetData>> mAttackQueue = new Queue<KeyValuePair<AbilityExt, TargetData>>();

    AbilityExt mLight;
    AbilityExt mMedium;
    /// <summary>
    /// Combo step for the next press: 0 means light, 1 means medium.
    /// </summary>
    int mIndex = 0;
    float mPrimaryTimer;
    float mBaseAttackSpeed;
    float mBaseAttackRange;
    float mBaseLightCooldown;
    float mBaseMediumCooldown;

    public override void Setup()
    {
        base.Setup();

        CasterExt casterExt = Entity.GetExtension<CasterExt>();
        mLight = casterExt.GetAbility("primary_light");
        mLight.Entity.RegisterEvent(EntityEvent.EventType.Begin, OnLightAttackBegin);
        mLight.Entity.RegisterEvent(EntityEvent.EventType.End, OnAttackEnd);

        mMedium = casterExt.GetAbility("primary_medium");
        mMedium.Entity.RegisterEvent(EntityEvent.EventType.Begin, OnMediumAttackBegin);
        mMedium.Entity.RegisterEvent(EntityEvent.EventType.End, OnAttackEnd);

        // Baselines are captured once here, and later changes to the owner's stats are measured
        // against them.
        mBaseAttackSpeed = mOwnerDamageExt.BaseAttackSpeed;
        mBaseAttackRange = mOwnerDamageExt.BaseAttackRange;
        mBaseLightCooldown = mLight.CooldownDuration;
        mBaseMediumCooldown = mMedium.CooldownDuration;
    }

    public override void Process()
    {
        base.Process();

        mPrimaryTimer -= Time.deltaTime;
        if (mPrimaryTimer <= 0f)
        {
            mIndex = 0;
        }

        // An attack speed double the base halves both cooldowns, e.g. a base of 0.4 becomes 0.2.
        float cooldownScale = mBaseAttackSpeed / mOwnerDamageExt.AttackSpeed;
        mLight.CooldownDuration = mBaseLightCooldown * cooldownScale;
        mMedium.CooldownDuration = mBaseMediumCooldown * cooldownScale;

        float attackRange = mOwnerDamageExt.AttackRange;

        var mainModule = m_slashEmitter.main;
        mainModule.startSize = attackRange / m_slashRatio;
        // The emitter plays on awake only while range exceeds its base, the same condition the
        // Begin handlers use.
        mainModule.playOnAwake = attackRange > mBaseAttackRange;
    }

    public override void Use(string slot, ActivationStage activationStage, TargetData targetData)
    {
        // Use the pickaxe when gloves are equipped.
        EquipmentExt glovesEquipmentExt = mOwnerInventoryExt.GetEquipment("gloves", 0);
        if (glovesEquipmentExt != null)
        {
            CasterExt glovesCasterExt = glovesEquipmentExt.Entity.GetExtension<CasterExt>();

            AbilityExt secondaryAbility = glovesCasterExt.GetAbility("secondary");
            // A press counts only if the gloves have a secondary ability that is inactive, glove
            // mana is above zero, and the activation stage is the first one.
            if (secondaryAbility != null && glovesCasterExt.CurrentMana > 0 && activationStage == ActivationStage.Stage1 && secondaryAbility.AbilityState == AbilityState.Inactive)
            {
                // If both abilities are idle the step fires at once. Otherwise it is buffered, as
                // long as the queue has room.
                if (mLight.AbilityState == AbilityState.Inactive && mMedium.AbilityState == AbilityState.Inactive)
                {
                    if (mIndex == 0)
                    {
                        mLight.Use(ActivationStage.Stage1, targetData);
                    }
                    else if (mIndex == 1)
                    {
                        mMedium.Use(ActivationStage.Stage1, targetData);
                    }

                    mPrimaryTimer = m_comboTimeout;
                    // With two attacks the index runs 0, 1, 0. Queuing advances it the same way,
                    // so buffered presses keep alternating.
                    mIndex = ++mIndex % m_attackCount;
                }
                else if (mAttackQueue.Count < m_maxQueueSize)
                {
                    if (mIndex == 0)
                    {
                        mAttackQueue.Enqueue(new KeyValuePair<AbilityExt, TargetData>(mLight, targetData));
                    }
                    else if (mIndex == 1)
                    {
                        mAttackQueue.Enqueue(new KeyValuePair<AbilityExt, TargetData>(mMedium, targetData));
                    }
                    
                    mIndex = ++mIndex % m_attackCount;
                }
            }
        }
    }

    public override void Stop(string slot)
    {
        // Zeroing the timer makes the next Process reset the combo to the light attack. Clearing
        // the queue drops buffered presses before both abilities stop.
        mPrimaryTimer = 0f;
        mAttackQueue.Clear();

        mLight.Stop();
        mMedium.Stop();
    }

    void OnLightAttackBegin(Entity target, EntityEvent entityEvent)
    {
        // Slashes appear only while grounded with range above its base. The emitter is mirrored on
        // x for facing 0 or 270 here, and for 90 or 180 in the medium handler.
        if (mOwnerColliderExt.IsGrounded && mOwnerDamageExt.AttackRange > mBaseAttackRange)
        {
            // In a certain situation, scale the slash ext
            m_slashEmitter.transform.localScale = (mOwnerFacingExt.FacingAngle == 0f || mOwnerFacingExt.FacingAngle == 270f) ? new Vector3(-1f, 1f, 1f) : Vector3.one;
            m_slashEmitter.Emit(1);
        }
    }

    void OnMediumAttackBegin(Entity target, EntityEvent entityEvent)
    {
        if (mOwnerColliderExt.IsGrounded && mOwnerDamageExt.AttackRange > mBaseAttackRange)
        {
            // In a certain situation, scale the slash ext
            m_slashEmitter.transform.localScale = (mOwnerFacingExt.FacingAngle == 90f || mOwnerFacingExt.FacingAngle == 180f) ? new Vector3(-1f, 1f, 1f) : Vector3.one;
            m_slashEmitter.Emit(1);
        }
    }

    void OnAttackEnd(Entity target, EntityEvent entityEvent)
    {
        if (mAttackQueue.Count > 0)
        {
            // Firing a buffered press refreshes the combo timeout. Both abilities share this
            // handler, so the queue drains one entry per finished attack.
            mPrimaryTimer = m_comboTimeout;

            var pair = mAttackQueue.Dequeue();
            pair.Key.Use(ActivationStage.Stage1, pair.Value);
        }
    }
}
}
