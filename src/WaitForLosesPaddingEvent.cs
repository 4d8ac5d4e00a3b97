/*
 * Waits for a LosesPadding entity event; it configures only the event type and outputs nothing.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
	public class WaitForLosesPaddingEvent : WaitForEvent
	{
    public override void OnAwake()
    {
      m_type = EntityEvent.EventType.LosesPadding;
      base.OnAwake();
    }
	}
}
