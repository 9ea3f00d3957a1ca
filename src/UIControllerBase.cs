using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the screens' controllers: the task clears a controller's context when it stops.
/// </summary>
public class UIControllerBase : MonoBehaviour
{
    public virtual void ClearContext()
    {
    }

    /// <summary>
    /// Runs the action after the given number of frames.
    /// </summary>
    protected void ExcuteNextUpdate(Action action, uint frames)
    {
        StartCoroutine(RunAfterFrames(action, frames));
    }

    private IEnumerator RunAfterFrames(Action action, uint frames)
    {
        for (uint i = 0; i < frames; i++)
        {
            yield return null;
        }
        action();
    }
}
