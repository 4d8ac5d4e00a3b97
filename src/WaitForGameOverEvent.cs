/*
 * Simulation-event decorator that waits for game-over events. The base class does the subscribing,
 * queuing and child runs.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForGameOverEvent : WaitForSimulationEvent
    {
        public override void OnAwake()
        {
            mType = SimulationEvent.EventType.GameOver;
            base.OnAwake();
        }
    }
}
