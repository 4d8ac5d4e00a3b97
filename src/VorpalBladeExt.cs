/*
 * A weapon whose use on stage 1 or 3 fires the entity's primary ability. It fires only while the
 * owner's gloves have mana and neither the gloves' secondary ability nor the primary is active.
 * Before firing, it scales the slash particles to the owner's current attack range. The particles
 * play when the primary ability enters its channeling stage, mirrored by the owner's facing.
 */
using UnityEngine;

namespace Landetor
{
    public class VorpalBladeExt : WeaponExt
    {
        [SerializeField]
        private float m_slashRatio = 40f;

        [SerializeField]
        private ParticleSystem m_slashEmitter;

        private AbilityExt mPrimary;

        private float mBaseAttackRange;

        public override void Setup()
        {
            base.Setup();
            CasterExt casterExt = Entity.GetExtension<CasterExt>();
            mPrimary = casterExt.GetAbility("primary");
            mPrimary.Entity.RegisterEvent(EntityEvent.EventType.AbilityStageChanged, OnAbilityStageChanged);
            // The range captured at setup is the baseline; later ranges above it turn on
            // playOnAwake.
            mBaseAttackRange = mOwnerDamageExt.AttackRange;
        }

        public override void Use(string slot, ActivationStage activationStage, TargetData targetData)
        {
            if(activationStage == ActivationStage.Stage1 || activationStage == ActivationStage.Stage3)
            {
                EquipmentExt gauntlet = mOwnerInventoryExt.GetEquipment("gloves", 0);
                if (gauntlet != null)
                {
                    CasterExt gauntletCasterExt = gauntlet.Entity.GetExtension<CasterExt>();
                    AbilityExt secondary = gauntletCasterExt.GetAbility("secondary");
                    if (secondary != null && gauntletCasterExt.CurrentMana > 0 && secondary.AbilityState == AbilityState.Inactive && mPrimary.AbilityState == AbilityState.Inactive)
                    {
                        float range = mOwnerDamageExt.AttackRange;
                        var main = m_slashEmitter.main;
                        // For example, a range of 80 with the default ratio of 40 gives a start
                        // size of 2.
                        main.startSize = range / m_slashRatio;
                        main.playOnAwake = range > mBaseAttackRange;

                        mPrimary.Use(ActivationStage.Stage1, targetData);
                    }
                }
            }
        }

        public override void Stop(string slot)
        {
            mPrimary.Stop();

            m_slashEmitter.Stop();
            m_slashEmitter.Clear();
        }

        private void OnAbilityStageChanged(Entity target, EntityEvent entityEvent)
        {
            var e = entityEvent as EntityEvent.AbilityStageChanged;
            if(e.Stage == AbilityStage.Channeling)
            {
                // Facing angles 0 and 270 make the X scale negative, which mirrors the slash.
                m_slashEmitter.transform.localScale = (mOwnerFacingExt.FacingAngle == 0f || mOwnerFacingExt.FacingAngle == 270f) ? new Vector3(-1.4f, 2f, 2f) : new Vector3(1.4f, 2f, 2f);
                m_slashEmitter.Play();
            }
        }
    }
}
