/*
 * Waits for a Shield entity event. On advancing, it publishes the damage source, the shieldee and
 * the amount to shared outputs.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
	public class WaitForShieldEvent : WaitForEvent
  {
    [SharedRequired]
    [SerializeField]
    private SharedEntity m_damageSourceOutput = null;

    [SharedRequired]
    [SerializeField]
    private SharedEntity m_shielderOutput = null;

    [SharedRequired]
    [SerializeField]
    private SharedInt m_amountOutput = null;

    public override void OnAwake()
    {
      m_type = EntityEvent.EventType.Shield;
      base.OnAwake();
    }

    protected override void Advance()
    {
      var shieldEvent = m_events[m_index] as EntityEvent.Shield;

      m_damageSourceOutput.SetValue(shieldEvent.DamageSource);
      // The shieldee goes into the field named m_shielderOutput. Only the amount is
      // IsNone-guarded, so the other two outputs need bound variables.
      m_shielderOutput.SetValue(shieldEvent.Shieldee);
      if (m_amountOutput != null && !m_amountOutput.IsNone)
      {
        m_amountOutput.SetValue(shieldEvent.Amount);
      }
    }
  }
}
