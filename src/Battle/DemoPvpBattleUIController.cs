/*
 * Runs the masks of the first-run fight's ending. Each Show call turns its mask on, waits one
 * second at the current time scale and then raises its event; the black mask also shows the hint
 * words first.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The first-run fight's screen; its ending fades to white, then to black with the hint words.
/// </summary>
public class DemoPvpBattleUIController : BattleUIControllerBase
{
    private const float FadeTime = 1.0f;

    public GameObject WhiteMask;
    public GameObject BlackMask;
    public UILabel HintWords;

    public event Action EventOnWhiteMaskFadeInFinised;
    public event Action EventOnLastHintWordTweenFinished;

    void Awake()
    {
        // All three start hidden so that only the ending reveals them.
        WhiteMask.SetActive(false);
        BlackMask.SetActive(false);
        HintWords.gameObject.SetActive(false);
    }

    public void ShowWhiteMask()
    {
        StartCoroutine(ShowMask(WhiteMask, () => { if (EventOnWhiteMaskFadeInFinised != null) EventOnWhiteMaskFadeInFinised(); }));
    }

    public void ShowBlackMask()
    {
        StartCoroutine(ShowMask(BlackMask, () =>
        {
            HintWords.gameObject.SetActive(true);
            if (EventOnLastHintWordTweenFinished != null)
            {
                EventOnLastHintWordTweenFinished();
            }
        }));
    }

    public override void ClearContext()
    {
        // The base stops the mask coroutines, so no ending event fires after clearing.
        base.ClearContext();
        EventOnWhiteMaskFadeInFinised = null;
        EventOnLastHintWordTweenFinished = null;
    }

    private IEnumerator ShowMask(GameObject mask, Action onShown)
    {
        mask.SetActive(true);
        // WaitForSeconds runs on scaled time, so FadeTime times the scale lasts one real second:
        // at scale 2 it waits 2 scaled seconds.
        yield return new WaitForSeconds(FadeTime * Time.timeScale);
        onShown();
    }
}
