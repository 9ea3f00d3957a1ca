/*
 * Turns every first recharge gift box in the config into one drop item of count 1, shows them with
 * their sprites, and reports a clicked item by its place in that list. The go-to-recharge button
 * is wired once in Awake.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using UnityEngine;

/// <summary>
/// The first recharge panel: the gift items from the config (a click reports the item's place in
/// the list) and a go-to-recharge button.
/// </summary>
public class GameActivityFirstRechargeUIController : UIControllerBase
{
    [AutoBind] public UIButton GoToRechargeButton;
    [AutoBind] public CommonDropItemUIController BonusItemTemplate;

    public event Action EventOnButtonGoToRechargeClick;
    public event Action<int> EventOnFirstRechargeBonusItemClick;

    private List<CommonDropItemUIController> _items = new List<CommonDropItemUIController>();

    private void Awake()
    {
        UIEventListener.Get(GoToRechargeButton.gameObject).onClick += go => EventOnButtonGoToRechargeClick?.Invoke();
    }

    public override void ClearContext()
    {
        EventOnButtonGoToRechargeClick = null;
        EventOnFirstRechargeBonusItemClick = null;
    }

    public void UpdateFirstRechargeInfo(Dictionary<string, SpriteInfo> sprites)
    {
        // Items follow the config map's enumeration order, which also fixes the index a click
        // reports.
        var drops = new List<ProDropItemInfo>();
        foreach (KeyValuePair<int, ConfFirstRechargeGiftBox> box in LogicDataHelper.ConfigDataLoader.GetFirstRechargeGfitBoxMap())
        {
            drops.Add(new ProDropItemInfo { Id = box.Value.ItemId, Type = (int)box.Value.ItemType, Num = 1 });
        }
        int old = _items.Count;
        UIViewHelper.ShowDropItems(BonusItemTemplate, _items, drops, sprites);
        // Only items added beyond the earlier count get a handler, and index copies i so each
        // handler keeps its own position.
        for (int i = old; i < _items.Count; i++)
        {
            int index = i;
            _items[i].EventOnDropItemClick += item => EventOnFirstRechargeBonusItemClick?.Invoke(index);
        }
    }
}
