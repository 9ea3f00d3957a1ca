/*
 * One level slot of the selection screen. It stores the level data its parent pushes in, shows the
 * name, lock icon and selection highlight, and reports clicks on itself to a single registered
 * handler, passing itself so that one handler can serve all slots.
 */
using System;
using Quaterex;
using Quaterex.ProjectM;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using UnityEngine;

public class ChuangWangBaoZangLevelItemController : UIControllerBase
{
    /// <summary>
    /// Holds at most one handler when it is set through SetChuangWangBaoZangItemClickEvent.
    /// </summary>
    [HideInInspector]
    public event Action<ChuangWangBaoZangLevelItemController> eventOnChuangWangBaoZangItemClick;

    /// <summary>
    /// PVE关卡信息
    /// </summary>
    [HideInInspector]
    public ConfPveLevelInfo LevelInfo { get; private set; }

    /// <summary>
    /// 关卡是否锁定
    /// </summary>
    [HideInInspector]
    public bool IsLocked { get; private set; }

    /// <summary>
    /// 开启关卡需要同步的战队等级
    /// </summary>
    [HideInInspector]
    public int NeedBjLevel { get; private set; }

    /// <summary>
    /// 该关卡是否有效
    /// </summary>
    [HideInInspector]
    public bool IsValid { get; private set; }

    [AutoBindAttribute("Label")]
    public UILabel nameLabel;
    [AutoBindAttribute("Selected")]
    public GameObject selected;
    [AutoBindAttribute("Lock")]
    public UISprite lockSprite;
    [AutoBindAttribute("LevelBG")]
    public UISprite levelBG;

    void Awake()
    {
        // The listener sits on the slot's own GameObject, so a click anywhere on the slot is
        // reported.
        UIEventListener.Get(gameObject).onClick += OnChuangWangBaoZangItemClick;
    }

    public void SetChuangWangBaoZangItemClickEvent(Action<ChuangWangBaoZangLevelItemController> action)
    {
        // Clearing first makes this a replace rather than an add.
        eventOnChuangWangBaoZangItemClick = null;
        eventOnChuangWangBaoZangItemClick += action;
    }

    public void SetValid(bool isValid)
    {
        // An inactive slot receives no clicks. IsValid mirrors the active state so
        // GetDefaultSelectedLevel can skip hidden slots.
        gameObject.SetActive(isValid);
        IsValid = isValid;
    }

    public override void ClearContext()
    {
         eventOnChuangWangBaoZangItemClick = null;
    }

    public void SetPveLevelInfo(ConfPveLevelInfo info)
    {
        // LevelInfo and NeedBjLevel are only stored for whoever handles the click; nothing in this
        // class displays them.
        LevelInfo = info;
    }

    public void SetNeedLevel(int needLevel)
    {
        NeedBjLevel = needLevel;
    }

    public void SetLockState(bool isLocked)
    {
        lockSprite.gameObject.SetActive(isLocked);
        IsLocked = isLocked;
    }

    public void SetLevelName(string name)
    {
        nameLabel.text = name;
    }

    public void SetSelectedState(bool isSelected)
    {
        selected.SetActive(isSelected);
    }

    void OnChuangWangBaoZangItemClick(GameObject go)
    {
        if (null != eventOnChuangWangBaoZangItemClick)
        {
            eventOnChuangWangBaoZangItemClick(this);
        }
    }
}
