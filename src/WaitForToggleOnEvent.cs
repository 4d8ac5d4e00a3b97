/*
 * Toggle task whose Validate returns true only for events whose state is true; type selection and
 * output come from the parent.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
  public class WaitForToggleOnEvent : WaitForToggleEvent
  {
    protected override bool Validate(EntityEvent entityEvent)
    {
      var toggleEvent = entityEvent as EntityEvent.Toggle;

      return toggleEvent.ToggleState;
    }
  }
}
