/*
 * Waits for a TryLosesResource entity event on one configured resource. On advancing, it publishes
 * the amount and the source to shared outputs.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
  public class WaitForTryLosesResourceEvent : WaitForEvent
	{
    [SerializeField]
    [ResourceRefKey]
    private ResourceData m_resource = null;

    [SharedRequired]
    [SerializeField]
    private SharedInt m_amountOutput = null;

    [SharedRequired]
    [SerializeField]
    private SharedEntity m_sourceOutput = null;

    public override void OnAwake()
    {
      m_type = EntityEvent.EventType.TryLosesResource;
      base.OnAwake();
    }

    protected override bool Validate(EntityEvent entityEvent)
    {
      var tryLosesResourceEvent = entityEvent as EntityEvent.TryLosesResource;

      // Only events naming the same ResourceData as m_resource, compared with ==, return true.
      return tryLosesResourceEvent.ResourceData == m_resource;
    }

    protected override void Advance()
    {
      var tryLosesResourceEvent = m_events[m_index] as EntityEvent.TryLosesResource;

      // Each output is written only when bound and not None, so either can be left unassigned.
      if (m_amountOutput != null && !m_amountOutput.IsNone)
      {
        m_amountOutput.SetValue(tryLosesResourceEvent.Amount);
      }

      if (m_sourceOutput != null && !m_sourceOutput.IsNone)
      {
        m_sourceOutput.SetValue(tryLosesResourceEvent.Source);
      }
    }
  }
}
