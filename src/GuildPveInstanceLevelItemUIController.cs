/*
 * Shows one level row of a guild instance and reports a click anywhere on the row with the row
 * itself, so the listener can read its index and level data. SetLevelInfo stores the client level
 * info. The config and progress properties read through that info, so they are usable only after
 * that call.
 */
using System;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;
using UnityEngine;

/// <summary>
/// One level of a guild instance: its name, progress and lock, and the selected mark.
/// </summary>
public class GuildPveInstanceLevelItemUIController : UIControllerBase
{
    [AutoBind] public UILabel NameLabel;
    [AutoBind] public UILabel ProgressLabel;
    [AutoBind] public GameObject LockSprite;
    [AutoBind] public GameObject SelectedSprite;

    public int mIndex { get; private set; }
    public ClientGuildInstanceLevelInfo mClientGuildInstanceLevelInfo { get; private set; }
    public ConfPveLevelInfo mConfPveLevelInfo { get { return mClientGuildInstanceLevelInfo.mConfPveLevelInfo; } }
    public ProGuildInstanceLevelInfo mProGuildInstanceLevelInfo { get { return mClientGuildInstanceLevelInfo.mProGuildInstanceLevelInfo; } }

    public event Action<GuildPveInstanceLevelItemUIController> EventOnItemClick;

    private void Awake()
    {
        UIEventListener.Get(gameObject).onClick += go => EventOnItemClick?.Invoke(this);
    }

    public override void ClearContext()
    {
        EventOnItemClick = null;
    }

    public void SetLevelInfo(int index, ClientGuildInstanceLevelInfo info)
    {
        mIndex = index;
        mClientGuildInstanceLevelInfo = info;
        // A missing config leaves the name blank.
        NameLabel.text = info.mConfPveLevelInfo == null ? string.Empty : info.mConfPveLevelInfo.Name;
        // Without progress data the label is blank. Otherwise the stored value is divided by 100
        // before the percent sign, so 4500 shows as "45%".
        ProgressLabel.text = info.mProGuildInstanceLevelInfo == null ? string.Empty : info.mProGuildInstanceLevelInfo.ProgressPercent / 100 + "%";
        LockSprite.SetActive(info.isLock);
    }

    public void SetSelected(bool selected) { SelectedSprite.SetActive(selected); }
}
