/*
 * Behavior-tree action that passes the shared angles to the rotator entity's facing extension,
 * succeeding when the extension exists and failing with no rotation applied otherwise.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class SetRotation : Action
    {
        [RequiredField]
        [SerializeField] private SharedEntity m_rotator;
        [SerializeField] private SharedVector3 m_angles;

        public override TaskStatus OnUpdate()
        {
            var ext = m_rotator.Value.GetExtension<FacingExt>();
            if (ext != null)
            {
                ext.SetRotation(m_angles.Value);
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
