/*
 * Mirrors animation changes from another entity onto this extension's Entity. Setup subscribes
 * three handlers on either the Owner or the Root, chosen by m_syncTarget. Destroy unsubscribes the
 * same three from the entity chosen the same way. Each handler casts the event to its matching
 * type and replays the value, state or trigger by name, unless that name is in m_blacklist.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
    public class AnimationSyncExt : Extension
    {
        public enum SyncTargetType
        {
            Owner,
            Root
        }

        [SerializeField]
        SyncTargetType m_syncTarget = SyncTargetType.Owner;
        [SerializeField]
        List<string> m_blacklist;

        public override void Setup()
        {
            var target = m_syncTarget == SyncTargetType.Owner ? Owner : Root;

            target.RegisterEvent(EntityEvent.EventType.AnimationValueChange, OnAnimationValueChange);
            target.RegisterEvent(EntityEvent.EventType.AnimationStateChange, OnAnimationStateChange);
            target.RegisterEvent(EntityEvent.EventType.AnimationTriggerChange, OnAnimationTriggerChange);
        }

        public override void Destroy()
        {
            var target = m_syncTarget == SyncTargetType.Owner ? Owner : Root;

            target.UnregisterEvent(EntityEvent.EventType.AnimationValueChange, OnAnimationValueChange);
            target.UnregisterEvent(EntityEvent.EventType.AnimationStateChange, OnAnimationStateChange);
            target.UnregisterEvent(EntityEvent.EventType.AnimationTriggerChange, OnAnimationTriggerChange);
        }

        /// <summary>
        /// The sender passed as target is not used; the change is always applied to this
        /// extension's own Entity.
        /// </summary>
        void OnAnimationValueChange(Entity target, EntityEvent entityEvent)
        {
            var e = (EntityEvent.AnimationValueChange)entityEvent;
            if (!m_blacklist.Contains(e.Name))
            {
                Entity.SetAnimationValue(e.Name, e.Value);
            }
        }

        void OnAnimationStateChange(Entity target, EntityEvent entityEvent)
        {
            var e = (EntityEvent.AnimationStateChange)entityEvent;
            if (!m_blacklist.Contains(e.Name))
            {
                Entity.SetAnimationState(e.Name, e.Value);
            }
        }

        void OnAnimationTriggerChange(Entity target, EntityEvent entityEvent)
        {
            var e = (EntityEvent.AnimationTriggerChange)entityEvent;
            if (!m_blacklist.Contains(e.Name))
            {
                Entity.SetAnimationTrigger(e.Name);
            }
        }
    }
}
