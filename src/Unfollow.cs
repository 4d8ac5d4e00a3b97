/*
 * Action that stops an entity from following by clearing its MoverExt follow target. It fails
 * without a MoverExt.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class Unfollow : Action
    {
        [SerializeField, RequiredField]
        private SharedEntity m_follower = default;

        public override TaskStatus OnUpdate()
        {
            var mover = m_follower.Value.GetExtension<MoverExt>();
            if (mover != null)
            {
                // A null FollowTarget leaves the mover with nothing to follow.
                mover.FollowTarget = null;
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
