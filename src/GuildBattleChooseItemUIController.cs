/*
 * Draws one guild instance row from its server record and the instance config it names. Each of
 * its four buttons is reported with the row itself, so a listener reads the instance from the
 * row's properties. Which picture and which buttons show depends on the status and the progress.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using UnityEngine;

/// <summary>
/// One guild instance in the battle choice list: its name, picture and progress, and the go,
/// prize, reset and unlock buttons by its status (0 locked by guild level, 1 to open, 2 opened).
/// </summary>
public class GuildBattleChooseItemUIController : UIControllerBase
{
    [AutoBind] public UILabel NameLabel;
    [AutoBind] public UISprite PictureSprite;
    [AutoBind] public UILabel ProgressLabel;
    [AutoBind] public UILabel ChallengeCountLabel;
    [AutoBind] public UIButton GotoButton;
    [AutoBind] public UIButton PrizeItemButton;
    [AutoBind] public UIButton ResetButton;
    [AutoBind] public UIButton UnlockButton;

    /// <summary>
    /// Kept for the click listeners; set on each SetGuildInstanceInfo call, together with the
    /// config-based info below.
    /// </summary>
    public ProGuildInstanceInfo mProGuildInstanceInfo { get; private set; }
    public ClientPveInstanceInfo mClientPveInstanceInfo { get; private set; }

    public event Action<GuildBattleChooseItemUIController> EventOnGotoButtonClick;
    public event Action<GuildBattleChooseItemUIController> EventOnPrizeItemButtonClick;
    public event Action<GuildBattleChooseItemUIController> EventOnResetButtonClick;
    public event Action<GuildBattleChooseItemUIController> EventOnUnlockButtonClick;

    private void Awake()
    {
        UIEventListener.Get(GotoButton.gameObject).onClick += go => EventOnGotoButtonClick?.Invoke(this);
        UIEventListener.Get(PrizeItemButton.gameObject).onClick += go => EventOnPrizeItemButtonClick?.Invoke(this);
        UIEventListener.Get(ResetButton.gameObject).onClick += go => EventOnResetButtonClick?.Invoke(this);
        UIEventListener.Get(UnlockButton.gameObject).onClick += go => EventOnUnlockButtonClick?.Invoke(this);
    }

    public override void ClearContext()
    {
        EventOnGotoButtonClick = null;
        EventOnPrizeItemButtonClick = null;
        EventOnResetButtonClick = null;
        EventOnUnlockButtonClick = null;
    }

    public void SetGuildInstanceInfo(ProGuildInstanceInfo info, Dictionary<string, SpriteInfo> sprites)
    {
        mProGuildInstanceInfo = info;
        // Built from the config entry for the instance id, and supplies the name and both picture
        // paths.
        mClientPveInstanceInfo = new ClientPveInstanceInfo(LogicDataHelper.ConfigDataLoader.GetPveInstanceInfo(info.InstanceId));
        NameLabel.text = mClientPveInstanceInfo.InstanceName;
        // Only an opened instance shows its real picture; statuses 0 and 1 use the lock picture.
        string picture = info.Status == 2 ? mClientPveInstanceInfo.PicturePath : mClientPveInstanceInfo.LockPicturePath;
        SpriteInfo icon = null;
        if (!string.IsNullOrEmpty(picture))
        {
            sprites.TryGetValue(picture, out icon);
        }
        UIViewHelper.SetSprite(PictureSprite, icon);
        PictureSprite.gameObject.SetActive(true);
        // Progress is counted so that 10000 is full; dividing by 100 gives the percent shown, e.g.
        // 4500 shows "45%".
        ProgressLabel.text = info.ProgressPercent / 100 + "%";
        ChallengeCountLabel.text = info.ChallengeCountLeft.ToString();
        GotoButton.gameObject.SetActive(info.Status == 2);
        // The prize button shows whenever the pass reward list has entries, whatever the status.
        PrizeItemButton.gameObject.SetActive(info.PassRewardList.Count > 0);
        // Reset appears only on an opened instance that has reached full progress (10000 or more).
        ResetButton.gameObject.SetActive(info.Status == 2 && info.ProgressPercent >= 10000);
        UnlockButton.gameObject.SetActive(info.Status != 2);
    }
}
