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

    /// <summary>
    /// A click on the button raises the event that the getter reads at click time, so later subscribers are reached.
    /// </summary>
    protected void OnClick(UIButton button, Func<Action> handler)
    {
        UIEventListener.Get(button.gameObject).onClick += go =>
        {
            Action a = handler();
            if (a != null)
            {
                a();
            }
        };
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
