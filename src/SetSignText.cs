/*
 * Behavior-tree action that writes the configured localization ID into the target's InfoContext
 * component, succeeding when the component exists and failing when it is absent.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class SetSignText : Action
    {
        [RequiredField]
        [SerializeField] private SharedEntity m_target;

        [SerializeField] private LocID m_locID;

        public override TaskStatus OnUpdate()
        {
            InfoContext info = m_target.Value.GetComponent<InfoContext>();
            if (info != null)
            {
                info.LocID = m_locID;
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
