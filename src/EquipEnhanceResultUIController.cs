/*
 * Shows a floating "+N" popup for one enhancement result. SetValue makes the object visible,
 * restarts every tween from the start, and hides the attack and HP rows when their increase is 0.
 * It then writes the texts and starts a coroutine that hides the object after 3 seconds. Calling
 * SetValue again before the 3 seconds are up cancels the pending hide and restarts the timer.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Quaterex.ProjectM.Core;

/// <summary>
/// 一个强化的结果反馈，要写成控制器的别名同名在Prefab中
/// 播放完成后自己隐藏掉
/// </summary>
public class EquipEnhanceResultUIController : UIControllerBase
{
    [AutoBind]
    public UILabel AttackValueLabel;
    [AutoBind]
    public UILabel HPValueLabel;
    [AutoBind]
    public UILabel LevelUpValueLabel;

    #region 过渡动画
    [AutoBind("Attack")]
    public TweenAlpha AttackTweenAlpha;
    [AutoBind("Attack")]
    public TweenPosition AttackTweenPostion;
    [AutoBind("Attack")]
    public TweenScale AttackTweenScale;

    [AutoBind("HP")]
    public TweenAlpha HPTweenAlpha;
    [AutoBind("HP")]
    public TweenPosition HPTweenPostion;
    [AutoBind("HP")]
    public TweenScale HPTweenScale;

    [AutoBind("LevelUp")]
    public TweenScale LevelUpTweenScale;

    [AutoBind("CritBg")]
    public TweenScale CriticalTweenScale;
    #endregion

    /// <summary>
    /// 根据数值播放结果动画
    /// 播放动画的同时会无条件显示此界面
    /// </summary>
    public void SetValue(int attack, int hp, int level)
    {
        // The object is activated first, because StartCoroutine below fails on an inactive
        // GameObject.
        gameObject.SetActive(true);

        ReSetTween(AttackTweenAlpha);
        ReSetTween(AttackTweenPostion);
        ReSetTween(AttackTweenScale);

        ReSetTween(HPTweenAlpha);
        ReSetTween(HPTweenPostion);
        ReSetTween(HPTweenScale);

        ReSetTween(LevelUpTweenScale);

        ReSetTween(CriticalTweenScale);

        // A zero increase hides the row's parent object; for example, attack 0 and hp 12 shows
        // only "+12" for HP.
        if(attack == 0)
        {
            AttackValueLabel.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            AttackValueLabel.transform.parent.gameObject.SetActive(true);
        }

        if (hp == 0)
        {
            HPValueLabel.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            HPValueLabel.transform.parent.gameObject.SetActive(true);
        }

        AttackValueLabel.text = string.Format("+{0}", attack);
        HPValueLabel.text = string.Format("+{0}", hp);
        // The level text is always shown, even for 0, which gives "+0".
        LevelUpValueLabel.text = string.Format("+{0}", level);

        // Stops an earlier DelayHide, so a popup from a previous call cannot hide this one partway
        // through.
        StopAllCoroutines();
        StartCoroutine(DelayHide(3.0f));
    }

    /// <summary>
    /// 分组中只有一个会显示，在没有动画信息的时候隐藏
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Unbound tween fields are skipped rather than throwing.
    /// </summary>
    void ReSetTween(UITweener tween)
    {
        if(tween == null)
        {
            return;
        }
        tween.ResetToBeginning();
        // Play(true) runs the tween forward from the beginning it was just reset to.
        tween.Play(true);
    }

    IEnumerator DelayHide(float time)
    {
        yield return new WaitForSeconds(time);
        // Deactivating the object also stops any coroutines Unity is still running on it.
        gameObject.SetActive(false);
    }
}
