/*
 * Waits for a HitAbsorbed entity event. On advancing, it writes the hitter of the event at m_index
 * to a shared output, with no IsNone guard.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
  public class WaitForHitAbsorbedEvent : WaitForEvent
  {
    [SharedRequired]
    [SerializeField]
    private SharedEntity m_hitterOutput = null;

    public override void OnAwake()
    {
      m_type = EntityEvent.EventType.HitAbsorbed;
      base.OnAwake();
    }

    protected override void Advance()
    {
      var hitEvent = m_events[m_index] as EntityEvent.HitAbsorbed;
      
      m_hitterOutput.SetValue(hitEvent.Hitter);
    }
  }
}
