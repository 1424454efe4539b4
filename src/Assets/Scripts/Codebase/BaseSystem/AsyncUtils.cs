/*
 * Runs an action later through coroutines started on this component. DelayedAction waits delay
 * seconds, in real time when unscaled is true so that a zero time scale does not stall it, and
 * DoNextFrame waits one frame. Deactivating or destroying this GameObject stops any pending
 * actions.
 */
using System;
using System.Collections;
using UnityEngine;

public class AsyncUtils : MonoBehaviour
{
    public void DelayedAction(Action action, float delay, bool unscaled = false)
    {
        StartCoroutine(DelayedActionCoroutine(action, delay, unscaled));
    }

    public void DoNextFrame(Action action)
    {
        StartCoroutine(NextFrameCoroutine(action));
    }

    IEnumerator DelayedActionCoroutine(Action action, float delay, bool unscaled)
    {
        if (unscaled)
        {
            yield return new WaitForSecondsRealtime(delay);
        }
        else
        {
            yield return new WaitForSeconds(delay);
        }
        action();
    }

    IEnumerator NextFrameCoroutine(Action action)
    {
        yield return null;
        action();
    }
}
