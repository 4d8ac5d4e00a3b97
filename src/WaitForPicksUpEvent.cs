/*
 * Behavior-tree task that waits for picks-up entity events, optionally limited to picked-up
 * entities with a tag. Advance copies the picked-up entity and its Data object of the event at
 * m_index into shared variables.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForPicksUpEvent : WaitForEvent
    {
        [SharedRequired]
        [SerializeField]
        SharedEntity m_pickeeOutput;

        [SharedRequired]
        [SerializeField]
        SharedDataObject m_dataOutput;

        /// <summary>
        /// This field is optional. When it is left empty, every pick-up passes the filter.
        /// </summary>
        [SerializeField]
        SharedString m_tag;

        public override void OnAwake()
        {
            m_type = EntityEvent.EventType.PicksUp;
            base.OnAwake();
        }

        protected override bool Validate(EntityEvent entityEvent)
        {
            var picksUp = entityEvent as EntityEvent.PicksUp;
            // For example, with m_tag empty any event returns true, and with m_tag set to "Key"
            // only a Pickee for which HasTag("Key") holds returns true.
            return string.IsNullOrEmpty(m_tag.Value) || picksUp.Pickee.HasTag(m_tag.Value);
        }

        protected override void Advance()
        {
            var picksUp = m_events[m_index] as EntityEvent.PicksUp;
            m_pickeeOutput.SetValue(picksUp.Pickee);
            m_dataOutput.SetValue(picksUp.Data);
        }
    }
}
