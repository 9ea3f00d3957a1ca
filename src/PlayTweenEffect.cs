using UnityEngine;

/// <summary>
/// An effect made of the tweens under this object: RePlay shows it and plays them from the start,
/// Reset rewinds them and hides it.
/// </summary>
public class PlayTweenEffect : MonoBehaviour
{
    public virtual void RePlay()
    {
        gameObject.SetActive(true);
        foreach (var tween in GetComponentsInChildren<UITweener>(true))
        {
            tween.ResetToBeginning();
            tween.PlayForward();
        }
    }

    public void Reset()
    {
        StopAllCoroutines();
        foreach (var tween in GetComponentsInChildren<UITweener>(true))
        {
            tween.ResetToBeginning();
            tween.enabled = false;
        }
        gameObject.SetActive(false);
    }
}
