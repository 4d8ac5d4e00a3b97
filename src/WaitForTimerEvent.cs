/*
 * Behavior-tree task that waits for timer entity events. It overrides neither Validate nor
 * Advance.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForTimerEvent : WaitForEvent
    {
        public override void OnAwake()
        {
            m_type = EntityEvent.EventType.Timer;
            base.OnAwake();
        }
    }
}
