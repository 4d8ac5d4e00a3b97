/*
 * An action that passes the target entity's Data to GameData.Instance.Discover and succeeds, or
 * fails without the call when that Data is null.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class DiscoverEntity : Action
    {
        [RequiredField]
        [SerializeField]
        private SharedEntity m_target;

        public override TaskStatus OnUpdate()
        {
            // Reads as Data != null.
            if(m_target.Value.Data == null == false)
            {
                GameData.Instance.Discover(m_target.Value.Data);
                return TaskStatus.Success;
            }
            else
            {
                return TaskStatus.Failure;
            }
        }
    }
}
