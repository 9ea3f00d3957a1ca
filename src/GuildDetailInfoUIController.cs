/*
 * Presents the guild screen to a member and relays each of its buttons as an event for the owning
 * logic, which answers by calling the Show and Hide methods. HideAndClean is the shared reset:
 * Awake, UpdateGuildDetailInfo and HideAllModeAndShowMemberInfo all call it first, so they start
 * with every pop-up closed. Member rows come from a template and are kept between redraws, and
 * each new row's detail button is relayed once, with the row. The nested classes handle the
 * explanation and notice-editor pop-ups.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using UnityEngine;

/// <summary>
/// The guild screen: the guild's level, notice and members, the player's contribution, the tabs,
/// and the pop-ups over it (member detail, promotion tip, log, notice change, explanation, token
/// hand-in, instance choice, reward choice, unlock tip) and the way to the prayer hall.
/// </summary>
public class GuildDetailInfoUIController : UIControllerBase
{
    [AutoBind] public UILabel LevelLabel;
    [AutoBind] public UILabel NoticeLabel;
    [AutoBind] public UILabel TotalGITokenLabel;
    [AutoBind] public UILabel ContributeLabel;
    /// <summary>
    /// Cloned into _members by UIViewHelper.Fill; the rows are reused across redraws.
    /// </summary>
    [AutoBind("MemberInfoRoot/MemberItemTemplate")] public GuildMemberInfoUIController MemberItemTemplate;
    [AutoBind] public GameObject MemberInfoRoot;
    [AutoBind] public GameObject TipsHandinFlagWin;
    [AutoBind("TipsHandinFlagWin/HandinFlagLabel")] public UILabel HandinFlagLabel;

    [AutoBind] public UIButton MainUIButton;
    [AutoBind] public UIButton ExplainButton;
    [AutoBind("TipsHandinFlagWin/ConfirmButton")] public UIButton TipsHandinFlagConfirmButton;
    [AutoBind] public UIButton AnnouncementButton;
    [AutoBind] public UIButton DismissButton;
    [AutoBind] public UIButton LogButton;
    [AutoBind] public UIButton ResignButton;
    [AutoBind] public UIButton GuildTabItem;
    [AutoBind] public UIButton ShopTabItem;
    [AutoBind] public UIButton GuilPveBattleTableItem;
    [AutoBind] public UIButton PrayButton;

    [AutoBind] public GuildExplainUI GuildExplainRoot;
    [AutoBind] public GuildAnnouncementChangerUI GuildAnnouncementChangerUIRoot;
    [AutoBind] public GuildLogUIController GuildLogRoot;
    [AutoBind] public GuildMemberDetailInfoUIController GuildMemberDetailInfoRoot;
    [AutoBind] public GuildTipUIController GuildMemberPromotionTipRoot;
    [AutoBind] public GuildPveBattleChooseUIController GuilPveBattleUIRoot;
    [AutoBind] public GuildSelectRewardUIController GuildSelectRewardUIRoot;
    [AutoBind] public GuilldUnlockTipUIController TipsUnlockBattleOrNot;

    public event Action EventOnMainUIButtonClick;
    public event Action EventOnGuildDetailExplainButtonClick;
    public event Action EventOnTipsHandinFlagConfirmButtonClick;
    public event Action EventOnGuildAnnouncementButtonClick;
    public event Action EventOnGuildDismissButtonClick;
    public event Action EventOnGuildLogButtonClick;
    public event Action EventOnGuildResignButtonClick;
    public event Action EventOnGuildTabItemClick;
    public event Action EventOnShopTabItemClick;
    public event Action EventOnGuilPveBattleTableItemClick;
    public event Action EventOnPrayButtonClick;
    public event Action<GuildMemberInfoUIController> EventOnGuildMemberInfoUIButtonClick;

    /// <summary>
    /// Row controllers kept across redraws; a row's relay is subscribed once, when the row first
    /// appears.
    /// </summary>
    private List<GuildMemberInfoUIController> _members = new List<GuildMemberInfoUIController>();

    private void Awake()
    {
        UIEventListener.Get(MainUIButton.gameObject).onClick += go => EventOnMainUIButtonClick?.Invoke();
        UIEventListener.Get(ExplainButton.gameObject).onClick += go => EventOnGuildDetailExplainButtonClick?.Invoke();
        UIEventListener.Get(TipsHandinFlagConfirmButton.gameObject).onClick += go => EventOnTipsHandinFlagConfirmButtonClick?.Invoke();
        UIEventListener.Get(AnnouncementButton.gameObject).onClick += go => EventOnGuildAnnouncementButtonClick?.Invoke();
        UIEventListener.Get(DismissButton.gameObject).onClick += go => EventOnGuildDismissButtonClick?.Invoke();
        UIEventListener.Get(LogButton.gameObject).onClick += go => EventOnGuildLogButtonClick?.Invoke();
        UIEventListener.Get(ResignButton.gameObject).onClick += go => EventOnGuildResignButtonClick?.Invoke();
        UIEventListener.Get(GuildTabItem.gameObject).onClick += go => EventOnGuildTabItemClick?.Invoke();
        UIEventListener.Get(ShopTabItem.gameObject).onClick += go => EventOnShopTabItemClick?.Invoke();
        UIEventListener.Get(GuilPveBattleTableItem.gameObject).onClick += go => EventOnGuilPveBattleTableItemClick?.Invoke();
        UIEventListener.Get(PrayButton.gameObject).onClick += go => EventOnPrayButtonClick?.Invoke();
        // All pop-ups and the hand-in window start hidden.
        HideAndClean();
    }

    /// <summary>
    /// Clears the outer screen's events; the pop-ups' own events are not touched here.
    /// </summary>
    public override void ClearContext()
    {
        EventOnMainUIButtonClick = null;
        EventOnGuildDetailExplainButtonClick = null;
        EventOnTipsHandinFlagConfirmButtonClick = null;
        EventOnGuildAnnouncementButtonClick = null;
        EventOnGuildDismissButtonClick = null;
        EventOnGuildLogButtonClick = null;
        EventOnGuildResignButtonClick = null;
        EventOnGuildTabItemClick = null;
        EventOnShopTabItemClick = null;
        EventOnGuilPveBattleTableItemClick = null;
        EventOnPrayButtonClick = null;
        EventOnGuildMemberInfoUIButtonClick = null;
    }

    /// <summary>
    /// One row per member; a row's detail button is relayed with the row. Every redraw starts
    /// here, so the pop-ups close and the mode's redraw opens its own.
    /// </summary>
    public void UpdateGuildDetailInfo(ProGuildDetailInfo info, Dictionary<string, SpriteInfo> sprites)
    {
        HideAndClean();
        // With no detail the pop-ups are still closed, but the labels and rows keep what they
        // showed before.
        if (info == null)
        {
            return;
        }
        LevelLabel.text = info.Level.ToString();
        NoticeLabel.text = info.Notice;
        TotalGITokenLabel.text = info.TotalGIToken.ToString();
        // Taken before Fill so the loop below can tell reused rows from new ones.
        int old = _members.Count;
        UIViewHelper.Fill(MemberItemTemplate, _members, info.MemberList.Count);
        for (int i = 0; i < info.MemberList.Count; i++)
        {
            _members[i].SetGuildMemberInfo(info.MemberList[i], sprites);
        }
        // Rows from index old onward are the ones Fill added in this call. Earlier rows already
        // relay their detail click from a previous call, so only the new ones subscribe, which
        // keeps one relay per row. E.g. with 3 rows and then a list of 5, only rows 3 and 4
        // subscribe.
        for (int i = old; i < _members.Count; i++)
        {
            // The relay hands on the row controller, so the listener can tell which member was
            // clicked.
            _members[i].EventOnDetailInfoButtonClick += ctrl => EventOnGuildMemberInfoUIButtonClick?.Invoke(ctrl);
        }
    }

    public void SetGuildMemberContributeInfo(int contribute) { ContributeLabel.text = contribute.ToString(); }

    public void ShowMemberInfo(ProGuildMemberInfo member, Dictionary<string, SpriteInfo> sprites)
    {
        // The detail pop-up is made visible and then filled with the chosen member's data; other
        // pop-ups stay as they are.
        GuildMemberDetailInfoRoot.gameObject.SetActive(true);
        GuildMemberDetailInfoRoot.SetGuildMemberDetailInfo(member, sprites);
    }

    /// <summary>
    /// Closes every pop-up and shows the member list.
    /// </summary>
    public void HideAllModeAndShowMemberInfo()
    {
        // HideAndClean leaves MemberInfoRoot alone, so it is turned back on here after a mode such
        // as the instance choice has hidden it.
        HideAndClean();
        MemberInfoRoot.SetActive(true);
    }

    public void HideAndClean()
    {
        // The eight pop-up roots are hidden through their GameObjects; the member list is not
        // among them.
        foreach (Component popup in new Component[] { GuildExplainRoot, GuildAnnouncementChangerUIRoot, GuildLogRoot, GuildMemberDetailInfoRoot, GuildMemberPromotionTipRoot, GuilPveBattleUIRoot, GuildSelectRewardUIRoot, TipsUnlockBattleOrNot })
        {
            popup.gameObject.SetActive(false);
        }
        TipsHandinFlagWin.SetActive(false);
    }

    public void ShowGuildLog(List<ProGuildEventInfo> events)
    {
        GuildLogRoot.gameObject.SetActive(true);
        GuildLogRoot.UpdateGuilLog(events);
    }

    public void HideGuildLog() { GuildLogRoot.gameObject.SetActive(false); }

    public void ShowAnnouncementChangeUI()
    {
        GuildAnnouncementChangerUIRoot.gameObject.SetActive(true);
        // The editor opens holding the notice as it is currently shown, so the player edits it
        // rather than starting blank.
        GuildAnnouncementChangerUIRoot.AnnouncementInput.value = NoticeLabel.text;
    }

    public void ShowGuildPveBattleChoose(Dictionary<string, SpriteInfo> sprites)
    {
        // Hides the member list; the chapters come from the player's guild context, not from an
        // argument.
        MemberInfoRoot.SetActive(false);
        GuilPveBattleUIRoot.ShowGuildInstances(GameClient.instance.playerContext.GuildCtx.guildPveChapterList, sprites);
    }

    public void ShowHideTipsHandinFlagWin(bool show, int handIn)
    {
        TipsHandinFlagWin.SetActive(show);
        // The count is written whether the window is shown or hidden.
        HandinFlagLabel.text = handIn.ToString();
    }

    /// <summary>
    /// Explanation pop-up; its close button only raises an event, and the owner hides it with Hide.
    /// </summary>
    public class GuildExplainUI : UIControllerBase
    {
        [AutoBind] public UIButton CloseButton;
        public event Action EventOnCloseButtonClick;
        private void Awake() { UIEventListener.Get(CloseButton.gameObject).onClick += go => EventOnCloseButtonClick?.Invoke(); }
        public override void ClearContext() { EventOnCloseButtonClick = null; }
        public void Show() { gameObject.SetActive(true); }
        public void Hide() { gameObject.SetActive(false); }
    }

    /// <summary>
    /// The notice editor; confirm hands over the text typed.
    /// </summary>
    public class GuildAnnouncementChangerUI : UIControllerBase
    {
        [AutoBind] public UIInput AnnouncementInput;
        [AutoBind] public UIButton ConfirmButton;
        [AutoBind] public UIButton CloseButton;
        public event Action<string> EventOnConfirmButton;
        public event Action EventOnCloseButtonClick;

        private void Awake()
        {
            // The input's text is read at click time, so the event carries whatever was typed.
            UIEventListener.Get(ConfirmButton.gameObject).onClick += go => EventOnConfirmButton?.Invoke(AnnouncementInput.value);
            UIEventListener.Get(CloseButton.gameObject).onClick += go => EventOnCloseButtonClick?.Invoke();
        }

        public override void ClearContext() { EventOnConfirmButton = null; EventOnCloseButtonClick = null; }
    }
}
