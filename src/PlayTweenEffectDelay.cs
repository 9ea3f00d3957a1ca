using System.Collections;
using UnityEngine;

/// <summary>
/// A tween effect that starts playing the given seconds after RePlay.
/// </summary>
public class PlayTweenEffectDelay : PlayTweenEffect
{
    public float delay = 0.5f;

    public override void RePlay()
    {
        gameObject.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(PlayAfterDelay());
    }

    private IEnumerator PlayAfterDelay()
    {
        yield return new WaitForSeconds(delay);
        base.RePlay();
    }
}
