/*
 * Shows the VIP profit offer and its daily gifts, and turns button presses into events for the
 * owning logic. The owner fills the panel through the setters and UpdateProfitItemList. The buy,
 * recharge and message-confirm buttons only raise events, so the message is closed by the owner
 * calling HideGItemMsg. A gift click either asks for the reward through the callback passed in, or
 * picks a reason from the player's current state and shows it in the shared message box.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using UnityEngine;

/// <summary>
/// The VIP profit panel: the gold owned, the stage's explanation and price, the buy and recharge
/// buttons, and one row per remaining daily gift. Clicking a gift that can't be taken yet shows a
/// message saying why until it is confirmed; the message starts hidden.
/// </summary>
public class GameActivityVIPProfitGiftUIController : UIControllerBase
{
    [AutoBind] public UILabel CurrMoneyLabel;
    [AutoBind] public UILabel TitleExplainLabel;
    [AutoBind] public UILabel NeedVIPLevelLabel;
    [AutoBind("BuyButton/BuyPriceLabel")] public UILabel BuyPriceLabel;
    [AutoBind] public UIButton BuyButton;
    [AutoBind] public UIButton RechargeButton;
    [AutoBind] public GameObject GItemMsg;
    [AutoBind("GItemMsg/MsgLabel")] public UILabel GItemMsgLabel;
    [AutoBind("GItemMsg/GItemMsgConfirmButton")] public UIButton GItemMsgConfirmButton;
    [AutoBind] public GetItemUIItemController GiftTemplate;

    public event Action eventOnVIPProfitFunctionBuyButtonClick;
    public event Action eventOnGItemMsgConfirmButtonClick;
    public event Action eventOnRechargeButtonClick;

    /// <summary>
    /// Row controllers cloned from GiftTemplate and reused between calls; the loop below indexes
    /// them, so after Fill there must be at least as many rows as gifts.
    /// </summary>
    private List<GetItemUIItemController> _gifts = new List<GetItemUIItemController>();

    private void Awake()
    {
        UIEventListener.Get(BuyButton.gameObject).onClick += go => eventOnVIPProfitFunctionBuyButtonClick?.Invoke();
        UIEventListener.Get(GItemMsgConfirmButton.gameObject).onClick += go => eventOnGItemMsgConfirmButtonClick?.Invoke();
        UIEventListener.Get(RechargeButton.gameObject).onClick += go => eventOnRechargeButtonClick?.Invoke();
        GItemMsg.SetActive(false);
    }

    /// <summary>
    /// Drops every subscriber so a reused panel no longer calls the handlers of its last owner.
    /// </summary>
    public override void ClearContext()
    {
        eventOnVIPProfitFunctionBuyButtonClick = null;
        eventOnGItemMsgConfirmButtonClick = null;
        eventOnRechargeButtonClick = null;
    }

    public void SetCurrMoney(int gold) { CurrMoneyLabel.text = gold.ToString(); }
    public void SetTitleExplainInfo(string text) { TitleExplainLabel.text = text; }
    public void SetNeedVIPLevelInfo(string text) { NeedVIPLevelLabel.text = text; }
    public void SetNeedVIPLevelLabelValid(bool valid) { NeedVIPLevelLabel.gameObject.SetActive(valid); }
    public void SetBuyButtonValid(bool valid) { BuyButton.gameObject.SetActive(valid); }
    public void SetBuyPriceNumber(int price) { BuyPriceLabel.text = price.ToString(); }
    /// <summary>Shown once the first stage's last gift is taken: the next gift needs the second stage.</summary>
    public void ShowGItemMsg() { ShowGItemMsg(StringTableKeyId.GameActivityUI_VIPProfitNeedBuySecondStage); }
    public void HideGItemMsg() { GItemMsg.SetActive(false); }

    /// <summary>
    /// A receivable gift's click asks for it through onGet.
    /// </summary>
    public void UpdateProfitItemList(List<PlayerContext.VIPProfitGiftInfo> gifts, Dictionary<string, SpriteInfo> sprites, Action onGet)
    {
        UIViewHelper.Fill(GiftTemplate, _gifts, gifts.Count);
        for (int i = 0; i < gifts.Count; i++)
        {
            // Copied into a local on each pass so each row's click closure keeps its own gift.
            PlayerContext.VIPProfitGiftInfo gift = gifts[i];
            _gifts[i].SetDropItem(gift.GiftContent, sprites, true);
            _gifts[i].NameLabel.text = gift.GetGiftIndexDayInfo();
            // The click action is set, not added, so a redraw replaces the old closure instead of
            // stacking another one on each call.
            _gifts[i].SetIconSpriteClickAction((type, id) =>
            {
                if (gift.IsReceivable)
                {
                    onGet?.Invoke();
                }
                else
                {
                    // The state is read at click time, not when the rows were drawn. A reward
                    // already taken today wins; otherwise a stage the player lacks asks them to
                    // buy that gift's stage; otherwise the general tips text shows. E.g. a
                    // second-stage gift, second stage not owned and nothing taken today shows the
                    // need-second-stage message.
                    PlayerContext ctx = GameClient.instance.playerContext;
                    bool stageOwned = gift.IsFirstStageGift ? ctx.FirstStageVIP : ctx.SecondStageVIP;
                    ShowGItemMsg(ctx.HasTakeTodayVIPProfitReward ? StringTableKeyId.GameActivityUI_VIPProfitGetRewardTwice
                        : !stageOwned ? (gift.IsFirstStageGift ? StringTableKeyId.GameActivityUI_VIPProfitNeedBuyFirstStage : StringTableKeyId.GameActivityUI_VIPProfitNeedBuySecondStage)
                        : StringTableKeyId.GameActivityUI_VIPProfitTitleTipsInfo);
                }
            });
        }
    }

    private void ShowGItemMsg(string key)
    {
        // The key names a string table entry, and that entry's value becomes the message text.
        GItemMsgLabel.text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo(key, key).Value;
        GItemMsg.SetActive(true);
    }
}
