/*
 * Shows one potion slot, hiding it for None and otherwise passing the state to the Animator as the
 * integer parameter "state".
 */
using UnityEngine;

namespace Landetor
{
    public class PotionSlotListItem : MonoBehaviour
    {
        public enum PotionState
        {
            None,
            Empty,
            Full,
            Active
        }

        private Animator mAnimator;
        private Animator Animator
        {
            get { return mAnimator ?? (mAnimator = GetComponent<Animator>()); }
        }

        public void SetState(PotionState state)
        {
            gameObject.SetActive(state != PotionState.None);
            if (state != PotionState.None)
            {
                // The value is the enum's order (Empty 1, Full 2, Active 3), so reordering the
                // enum changes what the animator receives.
                Animator.SetInteger("state", (int)state);
            }
        }
    }
}
