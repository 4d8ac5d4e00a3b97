/*
 * Behavior-tree task that waits for gains-equipment entity events in one slot. Validate rejects
 * events for any other slot. Advance copies the Equipment of the event at m_index into
 * m_equipmentOutput.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForGainsEquipmentEvent : WaitForEvent
    {
        [SlotKey]
        [SerializeField]
        SharedString m_slot;

        [SharedRequired]
        [SerializeField]
        SharedEntity m_equipmentOutput;

        public override void OnAwake()
        {
            m_type = EntityEvent.EventType.GainsEquipment;
            base.OnAwake();
        }

        protected override bool Validate(EntityEvent entityEvent)
        {
            var gainsEquipment = entityEvent as EntityEvent.GainsEquipment;
            // The check is plain string equality. For example, with m_slot set to "Head", an event
            // for "head" or "Body" returns false.
            return gainsEquipment.Slot == m_slot.Value;
        }

        protected override void Advance()
        {
            var gainsEquipment = m_events[m_index] as EntityEvent.GainsEquipment;
            m_equipmentOutput.SetValue(gainsEquipment.Equipment);
        }
    }
}
