/*
 * Plays one of three size variants of an effect and reports when a position tween ends. Awake
 * collects the S, M and B objects in that order, matching SizeType values 0 to 2. It also hooks
 * each variant's TweenPosition end to OnTweenFinisehd, which raises EventOnAnimationFinished.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Quaterex.ProjectM;
using Quaterex.ProjectM.Protocol;

public class YungongJuqiZhenqiAddAnimController : UIControllerBase {
    /// <summary>
    /// Values double as indexes into AnimObjectList: eSmall 0, eMedium 1, eBig 2.
    /// </summary>
    public enum SizeType
    {
        eSmall = 0,
        eMedium = 1,
        eBig = 2,
    }
    public event System.Action EventOnAnimationFinished;

    [AutoBind]
    public GameObject MianPianLiZiS;

    [AutoBind]
    public GameObject MianPianLiZiM;

    [AutoBind]
    public GameObject MianPianLiZiB;

    public List<GameObject> AnimObjectList = new List<GameObject>();

    public void Awake()
    {
        AnimObjectList.Add(MianPianLiZiS);
        AnimObjectList.Add(MianPianLiZiM);
        AnimObjectList.Add(MianPianLiZiB);
        
        var tween = MianPianLiZiS.GetComponent<TweenPosition>();
        // Clearing first drops any finish callbacks already on the tween, leaving OnTweenFinisehd
        // as its only one.
        tween.onFinished.Clear();
        tween.AddOnFinished(OnTweenFinisehd);

        var tweenM = MianPianLiZiM.GetComponent<TweenPosition>();
        tweenM.onFinished.Clear();
        tweenM.AddOnFinished(OnTweenFinisehd);

        var tweenB = MianPianLiZiB.GetComponent<TweenPosition>();
        tweenB.onFinished.Clear();
        tweenB.AddOnFinished(OnTweenFinisehd);
    }

    public override void ClearContext()
    {
        this.EventOnAnimationFinished = null;
    }

    /// <summary>
    /// Activates only the object at index (int)type and hides the other two, then replays position
    /// and alpha tweens on active children, so the hidden variants are not restarted.
    /// </summary>
    public void ShowAnimationWithType(SizeType type)
    {
        for (int i = 0; i < AnimObjectList.Count; i++)
        {
            if (i == (int)type)
            {
                NGUITools.SetActive(AnimObjectList[i], true);
            }
            else
            {
                NGUITools.SetActive(AnimObjectList[i], false);
            }
        }

        var comps = gameObject.GetComponentsInChildren<TweenPosition>(false);
        foreach (var tween in comps)
        {
            tween.ResetToBeginning();
            tween.enabled = true;
            tween.gameObject.transform.localPosition = tween.from;
        }

        var alpha = gameObject.GetComponentsInChildren<TweenAlpha>(false);
        foreach (var tween in alpha)
        {
            tween.ResetToBeginning();
            tween.enabled = true;
            tween.gameObject.GetComponent<UIWidget>().alpha = tween.from;
        }
    }

    public void OnTweenFinisehd()
    {
        if (EventOnAnimationFinished != null)
        {
            EventOnAnimationFinished();
        }
    }
}
