/*
 * Waits for a Hit entity event. On advancing, it publishes the hitter, the source, the damage
 * amount and the damage type to shared outputs.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
  [TaskCategory("Landetor/Events")]
  public class WaitForHitEvent : WaitForEvent
  {
    [SharedRequired]
    [SerializeField]
    private SharedEntity m_hitterOutput = null;

    [SharedRequired]
    [SerializeField]
    private SharedEntity m_sourceOutput = null;

    [SharedRequired]
    [SerializeField]
    private SharedInt m_amountOutput = null;

    [SharedRequired]
    [SerializeField]
    private SharedDamageType m_typeOutput = null;

    public override void OnAwake()
    {
      m_type = EntityEvent.EventType.Hit;
      base.OnAwake();
    }

    protected override void Advance()
    {
      var hitEvent = m_events[m_index] as EntityEvent.Hit;
      
      m_hitterOutput.SetValue(hitEvent.Hitter);
      m_sourceOutput.SetValue(hitEvent.Source);
      // Only the amount is guarded by IsNone. Hitter, source and type are written unconditionally,
      // so those three need bound variables while the amount may be left unset.
      if (m_amountOutput != null && !m_amountOutput.IsNone)
      {
        m_amountOutput.SetValue(hitEvent.DamageAmount);
      }
      m_typeOutput.SetValue(hitEvent.DamageType);
    }
  }
}
