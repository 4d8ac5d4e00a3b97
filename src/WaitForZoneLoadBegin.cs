/*
 * Waits for a ZoneLoadBegin simulation event; only the event type is configured here.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
  public class WaitForZoneLoadBegin : WaitForSimulationEvent
  {
    public override void OnAwake()
    {
      mType = SimulationEvent.EventType.ZoneLoadBegin;
      base.OnAwake();
    }
  }
}
