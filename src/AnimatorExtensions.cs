/*
 * Adds an Animator extension that reports whether any of its parameters has exactly the given
 * name, found by a linear scan.
 */
using UnityEngine;

public static class AnimatorExtensions
{
    public static bool HasParameter(this Animator animator, string name)
    {
        foreach (var param in animator.parameters)
            if (param.name == name)
                return true;

        return false;
    }
}
