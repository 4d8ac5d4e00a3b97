/*
 * Runs callbacks later without the caller owning a MonoBehaviour. It can wait a number of seconds,
 * wait seconds and pass a Transform, or wait for an AsyncOperation to finish. Every entry point
 * first makes sure one shared hidden GameObject exists, then starts the waiting coroutine on that
 * object's component.
 */
using System.Collections;
using UnityEngine;

public class Delayed
{
    public delegate void DelayedCallback();
    public delegate void TargetedDelayedCallback(Transform target);

    /// <summary>
    /// This object is created on first use. Unity's overloaded null check also counts a destroyed
    /// object as null, so a destroyed caller is recreated on the next call, but coroutines already
    /// running on it stop with it.
    /// </summary>
    private static GameObject caller;

    public static void Call(float delay, DelayedCallback callback)
    {
        CreateCallerIfNull();
        // The only MonoBehaviour on the caller is DelayedCallerBehaviour, so GetComponent returns
        // it.
        caller.GetComponent<MonoBehaviour>().StartCoroutine(DelayedCallInternal(delay, callback));
    }

    public static void TargetedCall(float delay, TargetedDelayedCallback callback, Transform target)
    {
        CreateCallerIfNull();
        caller.GetComponent<MonoBehaviour>().StartCoroutine(TargetedDelayedCallInternal(delay, callback, target));
    }

    public static void AsyncCall(AsyncOperation asyncOperation, DelayedCallback callback)
    {
        CreateCallerIfNull();
        caller.GetComponent<MonoBehaviour>().StartCoroutine(AsyncCallInternal(asyncOperation, callback));
    }

    private static void CreateCallerIfNull()
    {
        if (caller == null)
        {
            caller = new GameObject("DelayedCaller");
            caller.AddComponent<DelayedCallerBehaviour>();
        }
    }

    private class DelayedCallerBehaviour : MonoBehaviour
    {
    }

    private static IEnumerator DelayedCallInternal(float delay, DelayedCallback callback)
    {
        yield return new WaitForSeconds(delay);
        callback();
    }

    private static IEnumerator TargetedDelayedCallInternal(float delay, TargetedDelayedCallback callback, Transform target)
    {
        yield return new WaitForSeconds(delay);
        callback(target);
    }

    private static IEnumerator AsyncCallInternal(AsyncOperation asyncOperation, DelayedCallback callback)
    {
        // Yielding an AsyncOperation resumes the coroutine only once the operation has completed.
        yield return asyncOperation;
        callback();
    }
}
