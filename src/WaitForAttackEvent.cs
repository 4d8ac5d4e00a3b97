/*
 * Behavior tree task that waits for an Attack entity event. On advancing, it copies the attacked
 * entity from the current event (m_events[m_index]) into a shared output.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
	public class WaitForAttackEvent : WaitForEvent
	{
    [SharedRequired]
    [SerializeField]
    private SharedEntity m_attackeeOutput = null;

    public override void OnAwake()
    {
      m_type = EntityEvent.EventType.Attack;
      base.OnAwake();
    }

    protected override void Advance()
    {
      var attackEvent = m_events[m_index] as EntityEvent.Attack;

      m_attackeeOutput.SetValue(attackEvent.Attackee);
    }
	}
}
