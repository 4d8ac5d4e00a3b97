/*
 * Applies the configured status effect to whatever triggers this entity, provided it has a health
 * extension. This entity is named as the source, and fresh default effect data is passed.
 */
using UnityEngine;

namespace Landetor
{
    public class OilExt : Extension
    {
        [Restorable]
        [SerializeField]
        private StatusEffectExt m_statusEffect;

        public override void Initialize()
        {
            Entity.RegisterEvent(EntityEvent.EventType.Triggers, OnTriggers);
        }

        private void OnTriggers(Entity target, EntityEvent entityEvent)
        {
            EntityEvent.Triggers triggerEvent = entityEvent as EntityEvent.Triggers;

            HealthExt healthExt = triggerEvent.Trigger.GetExtension<HealthExt>();

            if (healthExt != null)
            {
                healthExt.AddStatusEffect(m_statusEffect, new StatusEffectExt.StatusEffectData(), Entity);
            }
        }
    }
}
