/*
 * Waits for a ZoneLoadComplete simulation event; only the event type is configured here.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
	public class WaitForZoneLoadComplete : WaitForSimulationEvent
  {
    public override void OnAwake()
    {
      mType = SimulationEvent.EventType.ZoneLoadComplete;
      base.OnAwake();
    }
  }
}
