/*
 * Drives the meridian panel of the card screen as a passive view. The Set, Show and Hide methods
 * write labels, sprites and active states and decide nothing, and each button click is forwarded
 * as an event carrying this controller so an outside owner chooses what happens. Awake wires the
 * eight buttons and starts with the five pop-up windows hidden, and ClearContext drops every
 * subscriber. Need items, owned skills and reward lines are grown from their templates through
 * UIViewHelper, with one row list per kind kept in private fields that persist between refreshes.
 * Colours use NGUI inline tags: red for a shortfall and green for a marked reward.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using UnityEngine;

/// <summary>
/// The card screen's meridian panel: the next point and its needs, the point names around it, the
/// property totals, the meridian skills, the catalog rewards, and the pop-ups for info, reward,
/// property totals, success and all-clear.
/// </summary>
public class CardInfoJingMaiUIController : UIControllerBase
{
    [AutoBind] public UILabel JingMaiNameLabel;
    [AutoBind] public UILabel ZhenQiCountLabel;
    [AutoBind("ChongXueRoot/MaxNeedCountLabel")] public UILabel MaxNeedCountLabel;
    [AutoBind("ChongXueRoot/NeedEvolutionLevelLabel")] public UILabel NeedEvolutionLevelLabel;
    [AutoBind("ChongXueRoot/PropratyAddLabel")] public UILabel PropratyAddLabel;
    [AutoBind("ChongXueRoot/MaxPropratyAddLabel")] public UILabel MaxPropratyAddLabel;
    [AutoBind("ChongXueRoot/LastXueWeiLabel")] public UILabel LastXueWeiLabel;
    [AutoBind("ChongXueRoot/CurrentXueWeiLabel")] public UILabel CurrentXueWeiLabel;
    [AutoBind("ChongXueRoot/NextXueWeiLabel1")] public UILabel NextXueWeiLabel1;
    [AutoBind("ChongXueRoot/NextXueWeiLabel2")] public UILabel NextXueWeiLabel2;
    [AutoBind] public UIButton XueWeiChangeNameButton;
    [AutoBind("ChongXueRoot/NeedItemTemplate")] public CommonDropItemUIController NeedItemTemplate;
    /// <summary>
    /// AllClearRoot and ChongXueRoot are kept opposite each other by SetJingMaiAllClear, while
    /// SuccessfulRoot is a separate flag driven by UpdateXueWeiInfo and HideSuccessful.
    /// </summary>
    [AutoBind] public GameObject AllClearRoot;
    [AutoBind] public GameObject ChongXueRoot;
    [AutoBind] public GameObject SuccessfulRoot;
    /// <summary>
    /// The five windows start hidden in Awake, and within this class each is opened only through
    /// its own Show method.
    /// </summary>
    [AutoBind] public GameObject InfoWin;
    [AutoBind] public GameObject RewardWin;
    [AutoBind] public GameObject PropertyAddWin;
    [AutoBind("PropertyAddWin/AtkAddLabel")] public UILabel AtkAddLabel;
    [AutoBind("PropertyAddWin/HpAddLabel")] public UILabel HpAddLabel;
    [AutoBind("PropertyAddWin/LegionAtkAddLabel")] public UILabel LegionAtkAddLabel;
    [AutoBind("PropertyAddWin/LegionHpAddLabel")] public UILabel LegionHpAddLabel;
    [AutoBind("PropertyAddWin/PassiveSkillTemplate")] public Transform PassiveSkillTemplate;
    [AutoBind("PropertyAddWin/NoPassiveSkillRoot")] public GameObject NoPassiveSkillRoot;
    [AutoBind("RewardWin/RewardItemTemplate")] public UILabel RewardItemTemplate;
    [AutoBind("RewardWin/RewardSkillIcon")] public UISprite RewardSkillIcon;
    [AutoBind("RewardWin/RewardSkillDescLabel")] public UILabel RewardSkillDescLabel;
    [AutoBind("RewardWin/RewardSkillNameLabel")] public UILabel RewardSkillNameLabel;
    [AutoBind("RewardWin/RewardChongNumLabel")] public UILabel RewardChongNumLabel;
    [AutoBind] public GameObject SuccessTipWin;
    [AutoBind("SuccessTipWin/SuccessTipLabel")] public UILabel SuccessTipLabel;
    [AutoBind] public GameObject AllClearWin;
    [AutoBind("AllClearWin/AllClearSkillIcon")] public UISprite AllClearSkillIcon;
    [AutoBind("AllClearWin/AllClearCutSceneSprite")] public UISprite AllClearCutSceneSprite;
    [AutoBind("AllClearWin/AllClearSkillDescLabel")] public UILabel AllClearSkillDescLabel;
    [AutoBind("AllClearWin/AllClearCatalogLabel")] public UILabel AllClearCatalogLabel;

    [AutoBind] public UIButton JingMaiInfoButton;
    [AutoBind] public UIButton JingMaiPropretyAddButton;
    [AutoBind] public UIButton JingMaiRewardButton;
    [AutoBind("RewardWin/JinMaiRewardCloseButton")] public UIButton JinMaiRewardCloseButton;
    [AutoBind("PropertyAddWin/PropratyAddCloseButton")] public UIButton PropratyAddCloseButton;
    [AutoBind("SuccessTipWin/JingMaiConfirmButton")] public UIButton JingMaiConfirmButton;
    [AutoBind("AllClearWin/JingMaiAllClearCloseButton")] public UIButton JingMaiAllClearCloseButton;
    [AutoBind("InfoWin/JinMaiInfoUICloseButton")] public UIButton JinMaiInfoUICloseButton;

    /// <summary>
    /// Each event passes this controller as its argument, so one handler can serve several panels;
    /// with no subscriber a click does nothing because of the null-conditional invoke.
    /// </summary>
    public event Action<CardInfoJingMaiUIController> EventOnJingMaiInfoButtonClick;
    public event Action<CardInfoJingMaiUIController> EventOnJingMaiPropretyAddButtonClick;
    public event Action<CardInfoJingMaiUIController> EventOnJingMaiRewardButtonClick;
    public event Action<CardInfoJingMaiUIController> EventOnJinMaiRewardCloseButtonClick;
    public event Action<CardInfoJingMaiUIController> EventOnPropratyAddCloseButtonClick;
    public event Action<CardInfoJingMaiUIController> EventOnJingMaiConfirmButtonClick;
    public event Action<CardInfoJingMaiUIController> EventOnJingMaiAllClearCloseButtonClick;
    public event Action<CardInfoJingMaiUIController> EventOnJinMaiInfoUICloseButtonClick;

    /// <summary>
    /// Row lists: the same list instance goes to UIViewHelper on every refresh, so rows made for
    /// one call are the ones the next call sees, and _passiveSkills also records which skill rows
    /// are showing.
    /// </summary>
    private List<CommonDropItemUIController> _needItems = new List<CommonDropItemUIController>();
    private List<Transform> _passiveSkills = new List<Transform>();
    private List<UILabel> _rewardItems = new List<UILabel>();

    private void Awake()
    {
        UIEventListener.Get(JingMaiInfoButton.gameObject).onClick += go => EventOnJingMaiInfoButtonClick?.Invoke(this);
        UIEventListener.Get(JingMaiPropretyAddButton.gameObject).onClick += go => EventOnJingMaiPropretyAddButtonClick?.Invoke(this);
        UIEventListener.Get(JingMaiRewardButton.gameObject).onClick += go => EventOnJingMaiRewardButtonClick?.Invoke(this);
        UIEventListener.Get(JinMaiRewardCloseButton.gameObject).onClick += go => EventOnJinMaiRewardCloseButtonClick?.Invoke(this);
        UIEventListener.Get(PropratyAddCloseButton.gameObject).onClick += go => EventOnPropratyAddCloseButtonClick?.Invoke(this);
        UIEventListener.Get(JingMaiConfirmButton.gameObject).onClick += go => EventOnJingMaiConfirmButtonClick?.Invoke(this);
        UIEventListener.Get(JingMaiAllClearCloseButton.gameObject).onClick += go => EventOnJingMaiAllClearCloseButtonClick?.Invoke(this);
        UIEventListener.Get(JinMaiInfoUICloseButton.gameObject).onClick += go => EventOnJinMaiInfoUICloseButtonClick?.Invoke(this);
        // Hiding the pop-ups here means the panel opens with none of them showing, whatever their
        // state in the scene.
        foreach (GameObject win in new[] { InfoWin, RewardWin, PropertyAddWin, SuccessTipWin, AllClearWin }) { win.SetActive(false); }
    }

    /// <summary>
    /// Drops every subscriber so a reused panel raises nothing for an old owner; the row lists and
    /// widget texts are left as they are.
    /// </summary>
    public override void ClearContext()
    {
        EventOnJingMaiInfoButtonClick = null;
        EventOnJingMaiPropretyAddButtonClick = null;
        EventOnJingMaiRewardButtonClick = null;
        EventOnJinMaiRewardCloseButtonClick = null;
        EventOnPropratyAddCloseButtonClick = null;
        EventOnJingMaiConfirmButtonClick = null;
        EventOnJingMaiAllClearCloseButtonClick = null;
        EventOnJinMaiInfoUICloseButtonClick = null;
    }

    public void SetJingMaiName(string jingMaiName) { JingMaiNameLabel.text = jingMaiName; }
    public void SetJingMaiZhenQiCount(int count) { ZhenQiCountLabel.text = count.ToString(); }
    public void SetJingMaiMaxNeedCount(int count) { MaxNeedCountLabel.text = count.ToString(); }
    /// <summary>
    /// Red when isEnough is false: level 3 with not enough gives "[ff0000]+3[-]", with enough gives
    /// "+3".
    /// </summary>
    public void SetJingMaiNeddEvolutionLevel(int level, bool isEnough) { NeedEvolutionLevelLabel.text = isEnough ? "+" + level : "[ff0000]+" + level + "[-]"; }
    public void SetJingMaiPropratyAddLabel(string text) { PropratyAddLabel.text = text; }
    public void SetJingMaiMaxPropratyAddLabel(string text) { MaxPropratyAddLabel.text = text; }
    /// <summary>
    /// Setting isEnabled turns the rename button off without deactivating its object.
    /// </summary>
    public void SetXueweiChangeNameValid(bool valid) { XueWeiChangeNameButton.isEnabled = valid; }
    public void SetXueWeiNeedItemList(List<ProDropItemInfo> items, Dictionary<string, SpriteInfo> sprites) { UIViewHelper.ShowDropItems(NeedItemTemplate, _needItems, items, sprites); }

    /// <summary>
    /// All clear hides the next point's needs and shows the all-clear note.
    /// </summary>
    public void SetJingMaiAllClear(bool allClear)
    {
        AllClearRoot.SetActive(allClear);
        ChongXueRoot.SetActive(!allClear);
    }

    public void HideJingMaiAllClear() { AllClearWin.SetActive(false); }
    public void HideJingMaiPropertyAdd() { PropertyAddWin.SetActive(false); }
    /// <summary>
    /// Clears both the success marker set by UpdateXueWeiInfo and the tip window opened by
    /// ShowJingMaiSuccessTipWin, so one confirm covers both.
    /// </summary>
    public void HideSuccessful() { SuccessfulRoot.SetActive(false); SuccessTipWin.SetActive(false); }
    public void ShowHideJingMaiInfoWin(bool show) { InfoWin.SetActive(show); }
    public void ShowJingMaiPropertyAdd(bool show) { PropertyAddWin.SetActive(show); }
    public void ShowJingMaiReward(bool show) { RewardWin.SetActive(show); }

    /// <summary>
    /// After a clearing the success note shows until it is confirmed.
    /// </summary>
    public void UpdateXueWeiInfo(string last, string current, string next1, string next2, bool isChongXueOperation)
    {
        LastXueWeiLabel.text = last;
        CurrentXueWeiLabel.text = current;
        NextXueWeiLabel1.text = next1;
        NextXueWeiLabel2.text = next2;
        // The success marker follows the flag on every call, so a plain refresh with false also
        // hides a marker left from an earlier clearing.
        SuccessfulRoot.SetActive(isChongXueOperation);
    }

    public void SetJingMaiPropertyAddInfo(int atk, int hp, int legionAtk, int legionHp)
    {
        AtkAddLabel.text = atk.ToString();
        HpAddLabel.text = hp.ToString();
        LegionAtkAddLabel.text = legionAtk.ToString();
        LegionHpAddLabel.text = legionHp.ToString();
    }

    public void ClearPassiveSkill()
    {
        // SetPassiveSkillInfo counts active rows to decide where to add, so clearing first makes a
        // new card's skill list start again from the top row.
        UIViewHelper.Fill(PassiveSkillTemplate, _passiveSkills, 0);
    }

    public void SetPassiveSkillInfoNoHave()
    {
        // Shows the empty note when no skill row is active; TrueForAll on an empty list returns
        // true, so with no rows at all the note also shows.
        NoPassiveSkillRoot.SetActive(_passiveSkills.TrueForAll(s => !s.gameObject.activeSelf));
    }

    /// <summary>
    /// Adds one owned meridian skill row after the rows already shown.
    /// </summary>
    public void SetPassiveSkillInfo(SpriteInfo icon, string skillName, string desc)
    {
        // The count of active rows is the index of the new row: with two rows showing, Fill is
        // asked for three and row 2 gets this skill, which assumes the active rows are the first
        // ones in the list.
        int shown = _passiveSkills.FindAll(s => s.gameObject.activeSelf).Count;
        UIViewHelper.Fill(PassiveSkillTemplate, _passiveSkills, shown + 1);
        Transform item = _passiveSkills[shown];
        UIViewHelper.SetSprite(item.Find("Icon").GetComponent<UISprite>(), icon);
        item.Find("NameLabel").GetComponent<UILabel>().text = skillName;
        item.Find("DescLabel").GetComponent<UILabel>().text = desc;
        // Adding any row hides the empty note, so it cannot linger next to a shown skill.
        NoPassiveSkillRoot.SetActive(false);
    }

    /// <summary>
    /// One line per catalog reward; the catalogs of the current meridian are marked.
    /// </summary>
    public void SetJingMaiRewardListInfo(List<jingMaiRewardInfo> rewards, int jinMaiId)
    {
        // One label per reward; an empty list asks for zero labels and the loop then writes
        // nothing.
        UIViewHelper.Fill(RewardItemTemplate, _rewardItems, rewards.Count);
        for (int i = 0; i < rewards.Count; i++)
        {
            string line = rewards[i].Name + " " + rewards[i].propertyStr;
            // A reward is green when its own JingMaiID equals its ChongID, e.g. both 5 give
            // "[00ff00]" + name + " " + properties + "[-]"; otherwise the line is plain.
            _rewardItems[i].text = rewards[i].JingMaiID == rewards[i].ChongID ? "[00ff00]" + line + "[-]" : line;
        }
    }

    public void SetJingMaiRewardSkillInfo(SpriteInfo icon, string desc, string skillName)
    {
        UIViewHelper.SetSprite(RewardSkillIcon, icon);
        RewardSkillDescLabel.text = desc;
        RewardSkillNameLabel.text = skillName;
    }

    /// <summary>
    /// A whole meridian passed: its catalog, its name and the property it gives.
    /// </summary>
    public void ShowJingMaiSuccessTipWin(string catalogName, string jingMaiName, string propertyStr)
    {
        // Catalog and meridian name go on the first line and the property string on the second.
        SuccessTipLabel.text = catalogName + " " + jingMaiName + "\n" + propertyStr;
        SuccessTipWin.SetActive(true);
    }

    public void ShowJingMaiAllClear(SpriteInfo skillIcon, SpriteInfo cutScene, string skillDesc, int catalogId)
    {
        UIViewHelper.SetSprite(AllClearSkillIcon, skillIcon);
        UIViewHelper.SetSprite(AllClearCutSceneSprite, cutScene);
        AllClearSkillDescLabel.text = skillDesc;
        // The catalog is shown as its number, not as a name.
        AllClearCatalogLabel.text = catalogId.ToString();
        AllClearWin.SetActive(true);
    }

    /// <summary>
    /// Like the all-clear window, the reward window shows the catalog as its number.
    /// </summary>
    public void SetJingMarRewardChongNum(int catalogId) { RewardChongNumLabel.text = catalogId.ToString(); }
}
