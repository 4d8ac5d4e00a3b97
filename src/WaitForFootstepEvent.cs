/*
 * A WaitForEvent whose m_type is set to Footstep before the base OnAwake runs.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForFootstepEvent : WaitForEvent
    {
        public override void OnAwake()
        {
            m_type = EntityEvent.EventType.Footstep;
            base.OnAwake();
        }
    }
}
