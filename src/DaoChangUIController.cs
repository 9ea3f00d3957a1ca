/*
 * Drives the DaoChang activity screen through nested panel classes bound to child roots. The outer
 * controller only toggles visibility: HideAllUI leaves just CommonRoot on, and the Show/Hide pairs
 * turn single dialogs on or off on top of whatever panel is active. Each panel turns its button
 * clicks into its own events, which ClearContext empties across every part at once, and takes
 * display values as strings, numbers or config rows from the caller. Reward grids and team card
 * rows are rebuilt from templates by the shared static helpers ShowRewards and ShowTeam; rank
 * lists use per-panel loops.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using UnityEngine;

using RewardList = System.Collections.Generic.List<Quaterex.ProjectM.ClientLogicData.ClientDaoChangActivity.DaoChangRewardItemInfo>;

/// <summary>
/// The DaoChang screen: one panel per activity state (prepare, apply, fight, rest, settlement, not
/// signed up), the dialogs over them, and the buttons every state shares. The panels are parts of
/// this screen, so they are nested here.
/// </summary>
public class DaoChangUIController : UIControllerBase
{
    /// <summary>
    /// HideAllUI keeps this root active while turning every other part off.
    /// </summary>
    [AutoBind] public CommonUI CommonRoot;
    [AutoBind] public ExplainInfoUI ExplainInfoRoot;
    [AutoBind] public PrepareUI PrepareRoot;
    [AutoBind] public ApplyUI ApplyRoot;
    /// <summary>
    /// ApplyDialogRoot and FightChangeBattleTeamDialogRoot are two instances of BattleTeamDialogUI,
    /// each with its own card list and events.
    /// </summary>
    [AutoBind] public BattleTeamDialogUI ApplyDialogRoot;
    [AutoBind] public FightUI FightRoot;
    [AutoBind] public FightDialogUI FightDialogRoot;
    [AutoBind] public BattleTeamDialogUI FightChangeBattleTeamDialogRoot;
    [AutoBind] public CheckTheRankingUI CheckTheRankingRoot;
    [AutoBind] public RestUI RestRoot;
    [AutoBind] public SettlementUI SettlementRoot;
    [AutoBind] public DidNotSignUpUI DidNotSignUpRoot;
    [AutoBind] public SuperBuffTipsUI SuperBuffTipsRoot;

    public override void ClearContext()
    {
        // Every part listed by Parts is cleared, so all panels and dialogs lose their subscribers
        // together; parts without their own override use the base version.
        foreach (UIControllerBase part in Parts())
        {
            part.ClearContext();
        }
    }

    /// <summary>
    /// Hides every state panel and dialog; the shared buttons stay.
    /// </summary>
    public void HideAllUI()
    {
        foreach (UIControllerBase part in Parts())
        {
            // This also turns CommonRoot on if it was off; a state panel has to be shown by the
            // caller afterwards.
            part.gameObject.SetActive(part == CommonRoot);
        }
    }

    /// <summary>
    /// The Show/Hide pairs touch only their own root, so a dialog opens over whatever state panel
    /// is active and closing it leaves that panel as it was.
    /// </summary>
    public void ShowExplainInfoUI() { ExplainInfoRoot.gameObject.SetActive(true); }
    public void HideExplainInfoUI() { ExplainInfoRoot.gameObject.SetActive(false); }
    public void ShowApplyDialogUI() { ApplyDialogRoot.gameObject.SetActive(true); }
    public void HideApplyDialogUI() { ApplyDialogRoot.gameObject.SetActive(false); }
    public void ShowFightDialogUI() { FightDialogRoot.gameObject.SetActive(true); }
    public void HideFightDialogUI() { FightDialogRoot.gameObject.SetActive(false); }
    public void ShowFightChangeBattleTeamDialogUI() { FightChangeBattleTeamDialogRoot.gameObject.SetActive(true); }
    public void HideFightChangeBattleTeamDialogUI() { FightChangeBattleTeamDialogRoot.gameObject.SetActive(false); }
    public void ShowCheckTheRankingUI() { CheckTheRankingRoot.gameObject.SetActive(true); }
    public void HideCheckTheRankingUI() { CheckTheRankingRoot.gameObject.SetActive(false); }
    public void ShowSuperBuffTipsUI() { SuperBuffTipsRoot.gameObject.SetActive(true); }
    public void HideSuperBuffTipsUI() { SuperBuffTipsRoot.gameObject.SetActive(false); }

    private UIControllerBase[] Parts()
    {
        // A new array per call; any root added to the screen must be listed here to be cleared and
        // hidden with the rest.
        return new UIControllerBase[] { CommonRoot, ExplainInfoRoot, PrepareRoot, ApplyRoot, ApplyDialogRoot, FightRoot, FightDialogRoot, FightChangeBattleTeamDialogRoot, CheckTheRankingRoot, RestRoot, SettlementRoot, DidNotSignUpRoot, SuperBuffTipsRoot };
    }

    private static void ShowRewards(GetItemUIItemController template, List<GetItemUIItemController> items, RewardList rewards, Dictionary<string, SpriteInfo> sprites, Action<ItemType, int> onClick)
    {
        // Shared by PrepareUI, ApplyUI, RestUI and CheckTheRankingUI; each passes its own item
        // list, so each panel keeps its copies across refreshes.
        UIViewHelper.Fill(template, items, rewards.Count);
        for (int i = 0; i < rewards.Count; i++)
        {
            items[i].SetDaoChangRewardItem(rewards[i], sprites, false);
            items[i].SetIconSpriteClickAction(onClick);
        }
    }

    private static void ShowTeam(UISprite template, List<UISprite> items, List<SpriteInfo> cards)
    {
        // Used for the team dialog and for both teams of FightDialogUI; sprites follow the order
        // of cards.
        UIViewHelper.Fill(template, items, cards.Count);
        for (int i = 0; i < cards.Count; i++)
        {
            UIViewHelper.SetSprite(items[i], cards[i]);
        }
    }

    private static void ShowGroup(UILabel label, UISprite icon, ConfDaoChangActivityGroupInfo group, SpriteInfo sprite)
    {
        // A null group leaves the label empty; the sprite is still set either way.
        label.text = group == null ? string.Empty : group.GroupDesc;
        UIViewHelper.SetSprite(icon, sprite);
    }

    public class CommonUI : UIControllerBase
    {
        [AutoBind] public UIButton InfoButton;
        [AutoBind] public UIButton MainUIButton;
        [AutoBind] public UIButton ReturnButton;
        public event Action eventOnInfoButtonClick;
        public event Action eventOnMainUIButtonClick;
        public event Action eventOnReturnButtonClick;

        private void Awake()
        {
            // Each button click is raised through the matching event; the null-conditional call
            // skips clicks made after ClearContext emptied it.
            UIEventListener.Get(InfoButton.gameObject).onClick += go => eventOnInfoButtonClick?.Invoke();
            UIEventListener.Get(MainUIButton.gameObject).onClick += go => eventOnMainUIButtonClick?.Invoke();
            UIEventListener.Get(ReturnButton.gameObject).onClick += go => eventOnReturnButtonClick?.Invoke();
        }

        /// <summary>
        /// Empties all three events together, so an owner must subscribe to each again after a
        /// clear.
        /// </summary>
        public override void ClearContext() { eventOnInfoButtonClick = null; eventOnMainUIButtonClick = null; eventOnReturnButtonClick = null; }
    }

    /// <summary>
    /// The close button only raises eventOnCloseButtonClick; the panel does not hide itself,
    /// HideExplainInfoUI does that.
    /// </summary>
    public class ExplainInfoUI : UIControllerBase
    {
        [AutoBind] public UIButton CloseButton;
        public event Action eventOnCloseButtonClick;
        private void Awake() { UIEventListener.Get(CloseButton.gameObject).onClick += go => eventOnCloseButtonClick?.Invoke(); }
        public override void ClearContext() { eventOnCloseButtonClick = null; }
    }

    /// <summary>
    /// As with ExplainInfoUI, the confirm button only raises an event; the panel stays open until
    /// HideSuperBuffTipsUI.
    /// </summary>
    public class SuperBuffTipsUI : UIControllerBase
    {
        [AutoBind] public UIButton ConfirmButton;
        public event Action eventOnConfirmButtonClick;
        private void Awake() { UIEventListener.Get(ConfirmButton.gameObject).onClick += go => eventOnConfirmButtonClick?.Invoke(); }
        public override void ClearContext() { eventOnConfirmButtonClick = null; }
    }

    /// <summary>
    /// The prepare state: start time, requirement text and the activity's rewards, all set by the
    /// caller.
    /// </summary>
    public class PrepareUI : UIControllerBase
    {
        [AutoBind] public UILabel StartTimeLabel;
        [AutoBind] public UILabel RequestLabel;
        [AutoBind] public GetItemUIItemController RewardItemTemplate;
        private List<GetItemUIItemController> _rewards = new List<GetItemUIItemController>();

        /// <summary>
        /// Texts come preformatted from the caller; this panel only places them.
        /// </summary>
        public void SetActivityStartTimeInfo(string text) { StartTimeLabel.text = text; }
        public void SetRequestInfo(string text) { RequestLabel.text = text; }
        /// <summary>
        /// Passes this panel's own reward list so its item copies are reused on the next call.
        /// </summary>
        public void SetActivityRewardItemInfo(RewardList rewards, Dictionary<string, SpriteInfo> sprites, Action<ItemType, int> onClick) { ShowRewards(RewardItemTemplate, _rewards, rewards, sprites, onClick); }
    }

    public class ApplyUI : UIControllerBase
    {
        [AutoBind] public UILabel DeadlineTimeLabel;
        [AutoBind] public UILabel DurationTimeLabel;
        [AutoBind] public UILabel RequestCondLabel;
        [AutoBind] public UIButton SignUpButton;
        [AutoBind] public GameObject SignedUpTag;
        [AutoBind] public GetItemUIItemController RewardItemTemplate;
        public event Action eventOnSignUpButtonClick;
        private List<GetItemUIItemController> _rewards = new List<GetItemUIItemController>();

        private void Awake() { UIEventListener.Get(SignUpButton.gameObject).onClick += go => eventOnSignUpButtonClick?.Invoke(); }
        public override void ClearContext() { eventOnSignUpButtonClick = null; }

        public void SetDeadlineTimeInfo(string text) { DeadlineTimeLabel.text = text; }
        public void SetDurationTimeInfo(string text) { DurationTimeLabel.text = text; }
        public void SetRequestCondInfo(string text) { RequestCondLabel.text = text; }
        public void SetActivityRewardItemInfo(RewardList rewards, Dictionary<string, SpriteInfo> sprites, Action<ItemType, int> onClick) { ShowRewards(RewardItemTemplate, _rewards, rewards, sprites, onClick); }

        /// <summary>
        /// Once signed up, the sign-up button gives way to the signed-up tag.
        /// </summary>
        public void SetApplicationState(bool finished)
        {
            // The button and the tag are exclusive: finished true shows only the tag.
            SignUpButton.gameObject.SetActive(!finished);
            SignedUpTag.SetActive(finished);
        }
    }

    /// <summary>
    /// The dialog that shows the player's team before a sign-up or a fight.
    /// </summary>
    public class BattleTeamDialogUI : UIControllerBase
    {
        [AutoBind] public UILabel RequestCondLabel;
        [AutoBind] public UISprite CardTemplate;
        [AutoBind] public UIButton ConfirmButton;
        [AutoBind] public UIButton CancelButton;
        [AutoBind] public UIButton ChangeBattleTeamButton;
        public event Action eventOnConfirmButtonClick;
        public event Action eventOnCancelButtonClick;
        public event Action eventOnChangeBattleTeamButtonClick;
        private List<UISprite> _cards = new List<UISprite>();

        private void Awake()
        {
            UIEventListener.Get(ConfirmButton.gameObject).onClick += go => eventOnConfirmButtonClick?.Invoke();
            UIEventListener.Get(CancelButton.gameObject).onClick += go => eventOnCancelButtonClick?.Invoke();
            UIEventListener.Get(ChangeBattleTeamButton.gameObject).onClick += go => eventOnChangeBattleTeamButtonClick?.Invoke();
        }

        /// <summary>
        /// Clearing happens per dialog instance, so both BattleTeamDialogUI roots are cleared
        /// separately through Parts.
        /// </summary>
        public override void ClearContext() { eventOnConfirmButtonClick = null; eventOnCancelButtonClick = null; eventOnChangeBattleTeamButtonClick = null; }
        public void SetBattleTeamInfo(List<SpriteInfo> cards) { ShowTeam(CardTemplate, _cards, cards); }
        public void SetRequestCondInfo(string text) { RequestCondLabel.text = text; }
    }

    /// <summary>
    /// The fight state panel: timing, group, super buff, fight count and the live ranking; its four
    /// buttons raise their own events.
    /// </summary>
    public class FightUI : UIControllerBase
    {
        [AutoBind] public UILabel FightDurationTimeLabel;
        [AutoBind] public UILabel FightEndTimeLabel;
        [AutoBind] public UILabel GroupLabel;
        [AutoBind] public UISprite GroupIcon;
        [AutoBind] public GameObject SuperBuffRoot;
        [AutoBind("SuperBuffRoot/SuperBuffLabel")] public UILabel SuperBuffLabel;
        [AutoBind] public UILabel FightCountLabel;
        [AutoBind] public UILabel FightCountRecoverLabel;
        [AutoBind] public UILabel RankingItemTemplate;
        [AutoBind] public UIButton BeginFightButton;
        [AutoBind] public UIButton BuyFightCountButton;
        [AutoBind] public UIButton CheckFightRecordButton;
        [AutoBind] public UIButton CheckGroupRewardInfoButton;
        public event Action eventOnBeginFightButtonClick;
        public event Action eventOnBuyFightCountButtonClick;
        public event Action eventOnCheckFightRecordButtonClick;
        public event Action eventOnCheckGroupRewardInfoButtonClick;
        private List<UILabel> _rankingItems = new List<UILabel>();

        private void Awake()
        {
            UIEventListener.Get(BeginFightButton.gameObject).onClick += go => eventOnBeginFightButtonClick?.Invoke();
            UIEventListener.Get(BuyFightCountButton.gameObject).onClick += go => eventOnBuyFightCountButtonClick?.Invoke();
            UIEventListener.Get(CheckFightRecordButton.gameObject).onClick += go => eventOnCheckFightRecordButtonClick?.Invoke();
            UIEventListener.Get(CheckGroupRewardInfoButton.gameObject).onClick += go => eventOnCheckGroupRewardInfoButtonClick?.Invoke();
        }

        public override void ClearContext() { eventOnBeginFightButtonClick = null; eventOnBuyFightCountButtonClick = null; eventOnCheckFightRecordButtonClick = null; eventOnCheckGroupRewardInfoButtonClick = null; }

        public void SetFightDurationTimeInfo(string text) { FightDurationTimeLabel.text = text; }
        public void SetFightEndTimeInfo(string text) { FightEndTimeLabel.text = text; }
        public void SetGroupLevelInfo(ConfDaoChangActivityGroupInfo group, SpriteInfo sprite) { ShowGroup(GroupLabel, GroupIcon, group, sprite); }

        public void SetSuperBuffInfo(bool active, string countDown)
        {
            SuperBuffRoot.SetActive(active);
            // The countdown text is written even when the root is hidden, so the label is current
            // once active turns true.
            SuperBuffLabel.text = countDown;
        }

        public void SetFightCountInfo(int count, int maxCount)
        {
            // SetFightCountInfo and SetFightCountRecoverInfo are exclusive views of the same slot:
            // each shows its own label and hides the other.
            FightCountLabel.gameObject.SetActive(true);
            FightCountRecoverLabel.gameObject.SetActive(false);
            // Reads as count over max, e.g. 2/5.
            FightCountLabel.text = count + "/" + maxCount;
        }

        public void SetFightCountRecoverInfo(string countDown)
        {
            FightCountLabel.gameObject.SetActive(false);
            FightCountRecoverLabel.gameObject.SetActive(true);
            FightCountRecoverLabel.text = countDown;
        }

        /// <summary>
        /// With no fight left the buy button replaces the fight button.
        /// </summary>
        public void SetButtonStateByFightCount(int count)
        {
            // A count of zero or less shows only the buy button; any positive count shows only the
            // fight button.
            BeginFightButton.gameObject.SetActive(count > 0);
            BuyFightCountButton.gameObject.SetActive(count <= 0);
        }

        /// <summary>
        /// One line per player: rank, name, wins and score; the player's own line is green, and
        /// the lines in the group's rise or drop places are marked.
        /// </summary>
        public void UpdateTeamRankingPlayers(ConfDaoChangActivityGroupInfo group, List<ProDaoChangPlayerRankInfo> players, string selfName)
        {
            UIViewHelper.Fill(RankingItemTemplate, _rankingItems, players.Count);
            for (int i = 0; i < players.Count; i++)
            {
                ProDaoChangPlayerRankInfo p = players[i];
                // Rise places are checked first and counted from the top, drop places from the
                // bottom: with RiseRankPlayerNum 3, ReduceRankPlayerNum 2 and 10 players, indexes
                // 0 to 2 get +, 8 and 9 get -, the rest a space; with 4 players index 2 stays +
                // though it is also in the drop range. A null group marks no line.
                string mark = group != null && i < group.RiseRankPlayerNum ? "+" : (group != null && i >= players.Count - group.ReduceRankPlayerNum ? "-" : " ");
                // The shown rank is the list position plus one, not a field of the player; the
                // first entry with WinCount 5 and Score 120 under a rise mark reads 1+ Name 5 120.
                string line = (i + 1) + mark + " " + p.Name + " " + p.WinCount + " " + p.Score;
                // Lines are matched to the player by name, so every entry whose Name equals
                // selfName is drawn green with the [00ff00] tag.
                _rankingItems[i].text = p.Name == selfName ? "[00ff00]" + line + "[-]" : line;
            }
        }
    }

    /// <summary>
    /// The pre-fight dialog with both teams side by side: name, rank and one sprite per card for
    /// each.
    /// </summary>
    public class FightDialogUI : UIControllerBase
    {
        [AutoBind] public UILabel RequestCondLabel;
        [AutoBind] public UILabel SelfNameLabel;
        [AutoBind] public UILabel SelfRankLabel;
        [AutoBind] public UISprite SelfCardTemplate;
        [AutoBind] public UILabel EnemyNameLabel;
        [AutoBind] public UILabel EnemyRankLabel;
        [AutoBind] public UISprite EnemyCardTemplate;
        [AutoBind] public UIButton ConfirmButton;
        [AutoBind] public UIButton CancelButton;
        [AutoBind] public UIButton ChangeBattleTeamButton;
        public event Action eventOnConfirmButtonClick;
        public event Action eventOnCancelButtonClick;
        public event Action eventOnChangeBattleTeamButtonClick;
        /// <summary>
        /// Each side has its own copies, filled from its own template.
        /// </summary>
        private List<UISprite> _selfCards = new List<UISprite>();
        private List<UISprite> _enemyCards = new List<UISprite>();

        private void Awake()
        {
            UIEventListener.Get(ConfirmButton.gameObject).onClick += go => eventOnConfirmButtonClick?.Invoke();
            UIEventListener.Get(CancelButton.gameObject).onClick += go => eventOnCancelButtonClick?.Invoke();
            UIEventListener.Get(ChangeBattleTeamButton.gameObject).onClick += go => eventOnChangeBattleTeamButtonClick?.Invoke();
        }

        public override void ClearContext() { eventOnConfirmButtonClick = null; eventOnCancelButtonClick = null; eventOnChangeBattleTeamButtonClick = null; }
        public void SetRequestCondInfo(string text) { RequestCondLabel.text = text; }

        /// <summary>
        /// Name and rank are written as given and the cards rebuilt from SelfCardTemplate;
        /// SetEnemyTeamInfo does the same with the enemy fields.
        /// </summary>
        public void SetSelfTeamInfo(string playerName, int rank, List<SpriteInfo> cards)
        {
            SelfNameLabel.text = playerName;
            SelfRankLabel.text = rank.ToString();
            ShowTeam(SelfCardTemplate, _selfCards, cards);
        }

        public void SetEnemyTeamInfo(string playerName, int rank, List<SpriteInfo> cards)
        {
            EnemyNameLabel.text = playerName;
            EnemyRankLabel.text = rank.ToString();
            ShowTeam(EnemyCardTemplate, _enemyCards, cards);
        }
    }

    /// <summary>
    /// The rewards per rank of one group; the group buttons pick the group (index from 0).
    /// </summary>
    public class CheckTheRankingUI : UIControllerBase
    {
        [AutoBind] public UILabel GroupLabel;
        [AutoBind] public UISprite GroupIcon;
        [AutoBind] public UIToggle GroupButton1;
        [AutoBind] public UIToggle GroupButton2;
        [AutoBind] public UIToggle GroupButton3;
        [AutoBind] public UIButton CancelButton;
        [AutoBind] public UILabel RankTemplate;
        [AutoBind] public GetItemUIItemController RewardItemTemplate;
        public event Action<int> eventOnGroupButtonClick;
        public event Action eventOnCancelButtonClick;
        private List<UILabel> _ranks = new List<UILabel>();
        private List<GetItemUIItemController> _rewards = new List<GetItemUIItemController>();

        private void Awake()
        {
            UIToggle[] buttons = Buttons();
            for (int i = 0; i < buttons.Length; i++)
            {
                int index = i;
                // Clicking a group button first turns that toggle on and the other two off, then
                // reports its index: 0 for GroupButton1, 1 for GroupButton2, 2 for GroupButton3.
                UIEventListener.Get(buttons[i].gameObject).onClick += go => { Select(index); eventOnGroupButtonClick?.Invoke(index); };
            }
            UIEventListener.Get(CancelButton.gameObject).onClick += go => eventOnCancelButtonClick?.Invoke();
        }

        public override void ClearContext() { eventOnGroupButtonClick = null; eventOnCancelButtonClick = null; }

        /// <summary>
        /// The default group is the player's own group.
        /// </summary>
        public int GetDefaultSelectedButtonGradeId()
        {
            ClientDaoChangActivity activity = GameClient.instance.playerContext.clientDaoChangInfo;
            // Returns the group's ID and falls back to 1 when there is no activity or no current
            // group.
            return activity == null || activity.CurrentActivityGroupInfo == null ? 1 : activity.CurrentActivityGroupInfo.ID;
        }

        /// <summary>
        /// Group IDs count from 1 and button indexes from 0, so ID 2 turns GroupButton2 on; an ID
        /// outside 1 to 3 leaves all three toggles off.
        /// </summary>
        public void SetDefaultSelectedButtonState() { Select(GetDefaultSelectedButtonGradeId() - 1); }
        public void SetGroupLevelInfo(ConfDaoChangActivityGroupInfo group, SpriteInfo sprite) { ShowGroup(GroupLabel, GroupIcon, group, sprite); }

        /// <summary>
        /// One line per rank, followed by its reward items.
        /// </summary>
        public void UpdateTeamRankRewardInfoList(List<KeyValuePair<int, List<ClientDaoChangActivity.DaoChangRewardItemInfo>>> rankRewards, Dictionary<string, SpriteInfo> sprites, Action<ItemType, int> onClick)
        {
            // Rank labels and reward items are filled as two separate lists: the labels take the
            // keys, and the rewards of all ranks are joined in rank order, so ranks 1 and 2 with 2
            // and 3 rewards give two labels and five reward items.
            var all = new RewardList();
            UIViewHelper.Fill(RankTemplate, _ranks, rankRewards.Count);
            for (int i = 0; i < rankRewards.Count; i++)
            {
                // Each label shows just the rank key as a number.
                _ranks[i].text = rankRewards[i].Key.ToString();
                all.AddRange(rankRewards[i].Value);
            }
            // One ShowRewards call for the joined list, so the reward copies are reused when
            // another group is shown.
            ShowRewards(RewardItemTemplate, _rewards, all, sprites, onClick);
        }

        private UIToggle[] Buttons() { return new[] { GroupButton1, GroupButton2, GroupButton3 }; }

        private void Select(int index)
        {
            UIToggle[] buttons = Buttons();
            for (int i = 0; i < buttons.Length; i++)
            {
                // Sets every toggle, so exactly one is on when index is 0 to 2 and none otherwise.
                buttons[i].value = i == index;
            }
        }
    }

    /// <summary>
    /// The rest state between fights: countdown or end tag, the player's totals, the group change
    /// and rewards.
    /// </summary>
    public class RestUI : UIControllerBase
    {
        [AutoBind] public UILabel NextFightTimeLabel;
        [AutoBind] public UILabel FightDurationLabel;
        [AutoBind] public GameObject ActivityEndTag;
        [AutoBind] public UILabel BattleCountLabel;
        [AutoBind] public UILabel BattleWinCountLabel;
        [AutoBind] public UILabel TeamRankNumLabel;
        [AutoBind] public UILabel TotalScoreLabel;
        [AutoBind] public UILabel GroupLabel;
        [AutoBind] public UISprite GroupIcon;
        [AutoBind] public UILabel GroupChangeLabel;
        [AutoBind] public GetItemUIItemController RewardItemTemplate;
        [AutoBind] public UIButton BattleRecordButton;
        [AutoBind] public UIButton CheckRewardButton;
        public event Action eventOnBattleRecordButtonClick;
        public event Action eventOnCheckRewardButtonClick;
        private List<GetItemUIItemController> _rewards = new List<GetItemUIItemController>();

        private void Awake()
        {
            UIEventListener.Get(BattleRecordButton.gameObject).onClick += go => eventOnBattleRecordButtonClick?.Invoke();
            UIEventListener.Get(CheckRewardButton.gameObject).onClick += go => eventOnCheckRewardButtonClick?.Invoke();
        }

        public override void ClearContext() { eventOnBattleRecordButtonClick = null; eventOnCheckRewardButtonClick = null; }

        /// <summary>
        /// Sets only the text; unlike SetNextFightTimeInfo it does not change which of the label
        /// and the end tag is shown.
        /// </summary>
        public void SetNextFightStartTimeInfo(string countDown) { NextFightTimeLabel.text = countDown; }

        public void SetNextFightTimeInfo(string countDown, string duration)
        {
            // SetNextFightTimeInfo and SetActivityEndInfo are opposites: one shows the countdown
            // label and hides the end tag, the other the reverse; the duration label is left as it
            // was by the latter.
            ActivityEndTag.SetActive(false);
            NextFightTimeLabel.gameObject.SetActive(true);
            NextFightTimeLabel.text = countDown;
            FightDurationLabel.text = duration;
        }

        public void SetActivityEndInfo()
        {
            ActivityEndTag.SetActive(true);
            NextFightTimeLabel.gameObject.SetActive(false);
        }

        public void SetBattleCountInfo(int count) { BattleCountLabel.text = count.ToString(); }
        public void SetBattleWinCountInfo(int count) { BattleWinCountLabel.text = count.ToString(); }
        public void SetTeamRankNumInfo(int rank) { TeamRankNumLabel.text = rank.ToString(); }
        public void SetTotalScoreInfo(int score) { TotalScoreLabel.text = score.ToString(); }

        public void SetGroupLevelInfo(ConfDaoChangActivityGroupInfo group, SpriteInfo sprite, string change)
        {
            // The group part goes through ShowGroup; the change text is written as given.
            ShowGroup(GroupLabel, GroupIcon, group, sprite);
            GroupChangeLabel.text = change;
        }

        public void SetActivityRewardItemInfo(RewardList rewards, Dictionary<string, SpriteInfo> sprites, Action<ItemType, int> onClick) { ShowRewards(RewardItemTemplate, _rewards, rewards, sprites, onClick); }
    }

    /// <summary>
    /// Shows the rank lists of the three tiers and the next activity's start countdown.
    /// </summary>
    public class SettlementUI : UIControllerBase
    {
        [AutoBind] public UILabel NextActivityStartTimeLabel;
        [AutoBind] public UILabel SilverRankTemplate;
        [AutoBind] public UILabel GoldRankTemplate;
        [AutoBind] public UILabel DiamondRankTemplate;
        private List<UILabel> _silver = new List<UILabel>();
        private List<UILabel> _gold = new List<UILabel>();
        private List<UILabel> _diamond = new List<UILabel>();

        public void SetNextActivityStartTimeInfo(string countDown) { NextActivityStartTimeLabel.text = countDown; }

        public void UpdateRankListInfo(List<ProDaoChangPlayerRankInfo> silver, List<ProDaoChangPlayerRankInfo> gold, List<ProDaoChangPlayerRankInfo> diamond)
        {
            // The three tiers fill independent lists from their own templates, in silver, gold,
            // diamond order.
            ShowRanks(SilverRankTemplate, _silver, silver);
            ShowRanks(GoldRankTemplate, _gold, gold);
            ShowRanks(DiamondRankTemplate, _diamond, diamond);
        }

        private static void ShowRanks(UILabel template, List<UILabel> items, List<ProDaoChangPlayerRankInfo> players)
        {
            // A null tier is treated as empty, so that tier's list is filled to zero entries
            // instead of throwing.
            players = players ?? new List<ProDaoChangPlayerRankInfo>();
            UIViewHelper.Fill(template, items, players.Count);
            for (int i = 0; i < players.Count; i++)
            {
                // Rank is the position plus one, e.g. the second player with Score 300 reads 2
                // Name 300.
                items[i].text = (i + 1) + " " + players[i].Name + " " + players[i].Score;
            }
        }
    }

    public class DidNotSignUpUI : UIControllerBase
    {
        [AutoBind] public UILabel NextFightStartTimeLabel;
        /// <summary>
        /// Only the next fight's start time is shown; the text comes preformatted.
        /// </summary>
        public void SetNextFightStartTimeInfo(string text) { NextFightStartTimeLabel.text = text; }
    }
}
