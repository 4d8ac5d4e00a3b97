/*
 * Waits for an EncounterEnd simulation event; only the event type is configured here.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
  public class WaitForEncounterEnd : WaitForSimulationEvent
	{
    public override void OnAwake()
    {
      mType = SimulationEvent.EventType.EncounterEnd;
      base.OnAwake();
    }
	}
}
