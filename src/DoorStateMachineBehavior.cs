/*
 * Whenever an animator state using this behaviour exits, tells the DoorExt on the same object, if
 * any, its animation completed.
 */
namespace Landetor
{
    using UnityEngine;

    public class DoorStateMachineBehavior : StateMachineBehaviour
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            DoorExt door = animator.GetComponent<DoorExt>();
            if (door != null)
            {
                door.AnimationComplete();
            }
        }
    }
}
