/*
 * Waits for a ResourceChange entity event on one configured resource. On advancing, it publishes
 * the change delta, the total and the source to shared outputs.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
  public class WaitForResourceChangeEvent : WaitForEvent
	{
    /// <summary>
    /// Resource the event must refer to; Validate compares it with the event's ResourceData using
    /// ==.
    /// </summary>
    [SerializeField]
    [ResourceRefKey]
    private ResourceData m_resource = null;

    [SharedRequired]
    [SerializeField]
    private SharedInt m_deltaOutput = null;

    [SharedRequired]
    [SerializeField]
    private SharedInt m_totalOutput = null;

    [SharedRequired]
    [SerializeField]
    private SharedEntity m_sourceOutput = null;

    public override void OnAwake()
    {
      m_type = EntityEvent.EventType.ResourceChange;
      base.OnAwake();
    }

    protected override bool Validate(EntityEvent entityEvent)
    {
      var resourceChangeEvent = entityEvent as EntityEvent.ResourceChange;

      // Events carrying any other ResourceData return false, so changes to other resources are
      // ignored by this task.
      return resourceChangeEvent.ResourceData == m_resource;
    }

    protected override void Advance()
    {
      var resourceChangeEvent = m_events[m_index] as EntityEvent.ResourceChange;

      // Each output is written only if bound and not None. For example, binding just the delta
      // leaves the total and source variables untouched.
      if (m_deltaOutput != null && !m_deltaOutput.IsNone)
      {
        m_deltaOutput.SetValue(resourceChangeEvent.Delta);
      }

      if (m_totalOutput != null && !m_totalOutput.IsNone)
      {
        m_totalOutput.SetValue(resourceChangeEvent.Total);
      }

      if (m_sourceOutput != null && !m_sourceOutput.IsNone)
      {
        m_sourceOutput.SetValue(resourceChangeEvent.Source);
      }
    }
  }
}
