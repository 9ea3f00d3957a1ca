/*
 * Drives the overfly panel as a passive view: it writes the current and next values, the level as
 * "level/max", the money cost and the needed item rows, and forwards need-item clicks to one
 * registered callback. Its static SetCost and Need hold the red-when-short rule that the evolution
 * panel also uses.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using UnityEngine;

/// <summary>
/// The card screen's overfly panel: the values now and after the next overfly, the overfly level
/// against its maximum, the cost and the needed items.
/// </summary>
public class CardInfoOverflyUIController : UIControllerBase
{
    [AutoBind] public UILabel NameLabel;
    [AutoBind] public UILabel AttackLabel;
    [AutoBind] public UILabel AttackNextLabel;
    [AutoBind] public UILabel HpLabel;
    [AutoBind] public UILabel HpNextLabel;
    [AutoBind] public UILabel OverflyLevelLabel;
    [AutoBind] public UILabel CostMoneyLabel;
    [AutoBind] public CardInfoUINeedItemSubController NeedItemTemplate;

    private List<CardInfoUINeedItemSubController> _needItems = new List<CardInfoUINeedItemSubController>();
    /// <summary>
    /// Read when a row is clicked, not when rows are built, so RegNeedItemButtonEvent may come
    /// before or after SetNeedItems; ClearContext sets it back to null, after which clicks do
    /// nothing.
    /// </summary>
    private Action<CardInfoUINeedItemSubController> _onNeedItemClick;

    public override void ClearContext()
    {
        _onNeedItemClick = null;
    }

    public void SetCardName(string cardName) { NameLabel.text = cardName; }
    /// <summary>
    /// A null next value hides and empties the next label through SetPair.
    /// </summary>
    public void SetAttackValue(int value, int? next) { CardInfoUIEnhanceSubController.SetPair(AttackLabel, AttackNextLabel, value, next); }
    public void SetHpValue(int value, int? next) { CardInfoUIEnhanceSubController.SetPair(HpLabel, HpNextLabel, value, next); }
    public void SetOverflyLevel(int level, int maxLevel) { OverflyLevelLabel.text = level + "/" + maxLevel; }
    public void SetCostMoney(int owned, int? cost) { SetCost(CostMoneyLabel, owned, cost); }

    public void SetNeedItems(List<KeyValuePair<ItemType, int>> ids, List<KeyValuePair<uint, uint>> counts, List<SpriteInfo> icons)
    {
        CardInfoUINeedItemSubController.ShowList(NeedItemTemplate, _needItems, ids, counts, icons, s => _onNeedItemClick?.Invoke(s));
    }

    public void RegNeedItemButtonEvent(Action<CardInfoUINeedItemSubController> onClick) { _onNeedItemClick = onClick; }

    /// <summary>
    /// No cost or need shows as "-"; one above what is owned shows red.
    /// </summary>
    public static void SetCost(UILabel label, int owned, int? cost)
    {
        // Owned 500 against a cost of 800 gives "[ff0000]800[-]", owned 800 gives "800", and a
        // null cost gives "-"; an equal amount counts as enough.
        label.text = !cost.HasValue ? "-" : (owned < cost.Value ? "[ff0000]" + cost.Value + "[-]" : cost.Value.ToString());
    }

    public static string Need(int have, int? need)
    {
        // Same rule as SetCost but returns the text, for callers that set the label themselves.
        return !need.HasValue ? "-" : (have < need.Value ? "[ff0000]" + need.Value + "[-]" : need.Value.ToString());
    }
}
