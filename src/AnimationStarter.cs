/*
 * Triggers the same animator trigger on a list of animators, one after another. Each animator
 * waits m_delay times its list index before its trigger fires.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimationStarter : MonoBehaviour
{
    [SerializeField]
    private float m_delay = 0.05f;

    [SerializeField]
    private List<Animator> m_animators;

    public void Play(string animName = "animate")
    {
        for (int i = 0; i < m_animators.Count; i++)
        {
            // Each animator gets its own coroutine and its own delay. With the default 0.05, the
            // animator at index 2 fires after 0.1 seconds, and index 0 fires on the coroutine's
            // first step.
            StartCoroutine(DelayedStartAnimator(m_animators[i], animName, m_delay * i));
        }
    }

    private IEnumerator DelayedStartAnimator(Animator animator, string animName, float delay)
    {
        yield return new WaitForSeconds(delay);
        animator.SetTrigger(animName);
    }
}
