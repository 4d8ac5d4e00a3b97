/*
 * Behavior tree task that waits for a Crit entity event. On advancing, it writes the critted
 * entity and the crit amount into two shared outputs.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
	public class WaitForCritEvent : WaitForEvent
  {
    [SharedRequired]
    [SerializeField]
    private SharedEntity m_crittedOutput = null;

    [SharedRequired]
    [SerializeField]
    private SharedInt m_amountOutput = null;

    public override void OnAwake()
    {
      // Set before the base OnAwake call, so that call already sees the Crit type.
      m_type = EntityEvent.EventType.Crit;
      base.OnAwake();
    }

    protected override void Advance()
    {
      var critEvent = m_events[m_index] as EntityEvent.Crit;

      m_crittedOutput.SetValue(critEvent.Critted);
      m_amountOutput.SetValue(critEvent.CritAmount);
    }
  }
}
