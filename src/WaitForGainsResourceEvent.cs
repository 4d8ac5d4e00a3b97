/*
 * Behavior-tree task that waits for gains-resource entity events for the single resource in
 * m_resource. Advance copies the amount and the source entity of the event at m_index into
 * whichever outputs are bound.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForGainsResourceEvent : WaitForEvent
    {
        /// <summary>
        /// This is the only resource this task reacts to. Events for any other ResourceData fail
        /// Validate.
        /// </summary>
        [ResourceRefKey]
        [SerializeField]
        ResourceData m_resource;

        [SharedRequired]
        [SerializeField]
        SharedInt m_amountOutput;

        [SharedRequired]
        [SerializeField]
        SharedEntity m_sourceOutput;

        public override void OnAwake()
        {
            m_type = EntityEvent.EventType.GainsResource;
            base.OnAwake();
        }

        protected override bool Validate(EntityEvent entityEvent)
        {
            var gainsResource = entityEvent as EntityEvent.GainsResource;
            // The event's ResourceData is compared with == against m_resource, so a different
            // resource asset returns false.
            return gainsResource.ResourceData == m_resource;
        }

        protected override void Advance()
        {
            var gainsResource = m_events[m_index] as EntityEvent.GainsResource;
            // If the stored event is not a GainsResource, the cast gives null and both outputs are
            // left as they were.
            if (gainsResource != null)
            {
                // Outputs set to None in the graph are skipped, so either value can be left
                // unused.
                if (m_amountOutput != null && !m_amountOutput.IsNone)
                {
                    m_amountOutput.SetValue(gainsResource.Amount);
                }

                if (m_sourceOutput != null && !m_sourceOutput.IsNone)
                {
                   m_sourceOutput.SetValue(gainsResource.Source);
                }
            }
        }
    }
}
