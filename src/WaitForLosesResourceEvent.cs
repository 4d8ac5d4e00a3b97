/*
 * Behavior-tree task that waits for loses-resource entity events for the single resource in
 * m_resource. Validate filters out other resources, and Advance copies the amount and the source
 * of the event at m_index into whichever outputs are bound.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForLosesResourceEvent : WaitForEvent
    {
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
            m_type = EntityEvent.EventType.LosesResource;
            base.OnAwake();
        }

        protected override bool Validate(EntityEvent entityEvent)
        {
            EntityEvent.LosesResource losesRes = entityEvent as EntityEvent.LosesResource;
            // For example, with m_resource set to one resource asset, an event carrying a
            // different ResourceData returns false and is not accepted.
            return losesRes.ResourceData == m_resource;
        }

        protected override void Advance()
        {
            var losesResource = m_events[m_index] as EntityEvent.LosesResource;

            // An output set to None in the graph is skipped, so either value can be left unused.
            if (m_amountOutput != null && !m_amountOutput.IsNone)
            {
                m_amountOutput.SetValue(losesResource.Amount);
            }

            if (m_sourceOutput != null && !m_sourceOutput.IsNone)
            {
                m_sourceOutput.SetValue(losesResource.Source);
            }
        }
    }
}
