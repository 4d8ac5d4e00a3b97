/*
 * Waits for a Custom simulation event whose name matches the configured string. It then publishes
 * that event's source and data to two shared outputs.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
  public class WaitForCustomSimEvent : WaitForSimulationEvent
  {
    [SerializeField]
    private SharedString m_name = null;

    [SharedRequired]
    [SerializeField]
    private SharedEntity m_sourceOutput = null;

    [SharedRequired]
    [SerializeField]
    private SharedEntity m_dataOutput = null;

    public override void OnAwake()
    {
      mType = SimulationEvent.EventType.Custom;
      base.OnAwake();
    }

    protected override bool Validate(SimulationEvent simEvent)
    {
      var custom = simEvent as SimulationEvent.Custom;
      // String == is ordinal and case-sensitive, so a configured name of "Open" does not match an
      // event named "open".
      return custom.Name == m_name.Value;
    }

    protected override void Advance()
    {
      var customEvent = mEvents[mIndex] as SimulationEvent.Custom;
      
      m_sourceOutput.SetValue(customEvent.Source);
      m_dataOutput.SetValue(customEvent.Data);
    }
  }
}
