/*
 * Waits for an Interact entity event in a configured interaction state and publishes the
 * interacting entity.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
	public class WaitForInteractEvent : WaitForEvent
  {
    /// <summary>
    /// State an Interact event must carry for Validate to return true.
    /// </summary>
    [SerializeField]
    private InteractableExt.InteractionState m_state;

    [SharedRequired]
    [SerializeField]
    private SharedEntity m_interactorOutput = null;

    public override void OnAwake()
    {
      m_type = EntityEvent.EventType.Interact;
      base.OnAwake();
    }

    protected override bool Validate(EntityEvent entityEvent)
    {
      var interactEvent = entityEvent as EntityEvent.Interact;

      // Plain enum equality, so an event in any other state is rejected.
      return interactEvent.State == m_state;
    }

    protected override void Advance()
    {
      var interactEvent = m_events[m_index] as EntityEvent.Interact;

      if (m_interactorOutput != null && !m_interactorOutput.IsNone)
      {
        m_interactorOutput.SetValue(interactEvent.Interactor);
      }
    }
  }
}
