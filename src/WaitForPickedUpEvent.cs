/*
 * Behavior-tree task that waits for picked-up entity events and copies the entity that picked it
 * up, the slot name and the position of the event at m_index into shared variables.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForPickedUpEvent : WaitForEvent
    {
        [SharedRequired]
        [SerializeField]
        SharedEntity m_pickerOutput;

        [SharedRequired]
        [SerializeField]
        SharedString m_slotOutput;

        [SharedRequired]
        [SerializeField]
        SharedVector3 m_positionOutput;

        public override void OnAwake()
        {
            m_type = EntityEvent.EventType.PickedUp;
            base.OnAwake();
        }

        protected override void Advance()
        {
            var pickedUp = m_events[m_index] as EntityEvent.PickedUp;
            // All three outputs are written with no None check, so each of them must be bound in
            // the graph.
            m_pickerOutput.SetValue(pickedUp.Picker);
            m_slotOutput.SetValue(pickedUp.Slot);
            m_positionOutput.SetValue(pickedUp.Position);
        }
    }
}
