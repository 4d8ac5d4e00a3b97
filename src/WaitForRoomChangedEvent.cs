/*
 * Simulation-event decorator that waits for room-changed events. The base class handles the
 * queuing and runs the child for each event.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForRoomChangedEvent : WaitForSimulationEvent
    {
        public override void OnAwake()
        {
            mType = SimulationEvent.EventType.RoomChanged;
            base.OnAwake();
        }
    }
}
