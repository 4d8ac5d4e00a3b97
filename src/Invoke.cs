/*
 * Behavior-tree action that asks the target entity's custom extension to run the named entry,
 * succeeding only when the extension exists and its Invoke call returns true.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class Invoke : Action
    {
        [RequiredField]
        [SerializeField] private SharedEntity m_target;
        [SerializeField] private SharedString m_name;

        public override TaskStatus OnUpdate()
        {
            var ext = m_target.Value.GetExtension<CustomExt>();
            if (ext != null && ext.Invoke(m_name.Value))
            {
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
