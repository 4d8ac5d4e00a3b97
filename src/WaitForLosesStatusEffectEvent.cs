/*
 * Waits for a LosesStatusEffect entity event and, on advancing, writes the event's status effect
 * to a shared output.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
  public class WaitForLosesStatusEffectEvent : WaitForEvent
  {
    [SharedRequired]
    [SerializeField]
    private SharedEntity m_statusEffectOutput = null;

    public override void OnAwake()
    {
      m_type = EntityEvent.EventType.LosesStatusEffect;
      base.OnAwake();
    }

    protected override void Advance()
    {
      var losesEvent = m_events[m_index] as EntityEvent.LosesStatusEffect;
      
      // No IsNone guard, so the output needs a variable assigned.
      m_statusEffectOutput.SetValue(losesEvent.StatusEffect);
    }
  }
}
