/*
 * Waits for one of three toggle entity event types chosen in the inspector, and publishes the
 * event's toggle state to a shared bool.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
  public class WaitForToggleEvent : WaitForEvent
  {
    /// <summary>
    /// Inspector choice that OnAwake maps to Toggle, Toggle2 or Toggle3.
    /// </summary>
    private enum ToggleType
    {
      Toggle1,
      Toggle2,
      Toggle3
    }

    [SerializeField]
    private ToggleType m_toggleType = ToggleType.Toggle1;

    [SharedRequired]
    [SerializeField]
    private SharedBool m_stateOutput = null;

    public override void OnAwake()
    {
      // Mapped before base.OnAwake so m_type is final when that call runs; the default Toggle1
      // selects EventType.Toggle.
      switch (m_toggleType)
      {
        case ToggleType.Toggle1:
          m_type = EntityEvent.EventType.Toggle;
          break;
        case ToggleType.Toggle2:
          m_type = EntityEvent.EventType.Toggle2;
          break;
        case ToggleType.Toggle3:
          m_type = EntityEvent.EventType.Toggle3;
          break;
      }

      base.OnAwake();
    }

    protected override void Advance()
    {
      var toggleEvent = m_events[m_index] as EntityEvent.Toggle;

      m_stateOutput.SetValue(toggleEvent.ToggleState);
    }
  }
}
