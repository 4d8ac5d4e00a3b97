/*
 * Waits for a DoorOpening simulation event and, on advancing, stores the event's door in a shared
 * output.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
  public class WaitForDoorOpeningEvent : WaitForSimulationEvent
  {
    [SharedRequired]
    [UnityEngine.SerializeField]
    private SharedEntity m_doorOutput;

    public override void OnAwake()
    {
      mType = SimulationEvent.EventType.DoorOpening;
      base.OnAwake();
    }

    protected override void Advance()
    {
      var doorOpeningEvent = mEvents[mIndex] as SimulationEvent.DoorOpening;

      // The write happens only when an output is bound and not None, so leaving it unset is
      // allowed.
      if (m_doorOutput != null && !m_doorOutput.IsNone)
      {
        m_doorOutput.SetValue(doorOpeningEvent.Door);
      }
    }
  }
}
