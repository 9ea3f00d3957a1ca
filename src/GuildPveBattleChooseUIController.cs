/*
 * Lays out one row per guild instance from a single template and forwards each row's four button
 * events through this controller's own events. A listener subscribes once here instead of on every
 * row. The close, explain and explain-close buttons report this controller, while row events
 * report the row. The explanation pop-up starts hidden, and ShowExplain and HideExplain toggle it.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using UnityEngine;

/// <summary>
/// The guild instance choice: one row per instance of the guild, the explanation pop-up and the
/// close button. The rows' buttons are relayed with the row.
/// </summary>
public class GuildPveBattleChooseUIController : UIControllerBase
{
    [AutoBind] public GuildBattleChooseItemUIController ItemTemplate;
    [AutoBind] public UIButton CloseButton;
    [AutoBind] public UIButton ExplainButton;
    [AutoBind] public GameObject ExplainRoot;
    [AutoBind("ExplainRoot/CloseButton")] public UIButton ExplainRootCloseButton;

    public event Action<GuildPveBattleChooseUIController> EventOnCloseButtonClick;
    public event Action<GuildPveBattleChooseUIController> EventOnExplainButtonClick;
    public event Action<GuildPveBattleChooseUIController> EventOnExplainRootCloseButtonClick;
    public event Action<GuildBattleChooseItemUIController> EventOnBattleChooseItem_GotoButtonClick;
    public event Action<GuildBattleChooseItemUIController> EventOnBattleChooseItem_PrizeItemButtonClick;
    public event Action<GuildBattleChooseItemUIController> EventOnBattleChooseItem_ReseButtonClick;
    public event Action<GuildBattleChooseItemUIController> EventOnBattleChooseItem_UnlockButtonClick;

    /// <summary>
    /// Rows built so far; they are kept between calls to ShowGuildInstances.
    /// </summary>
    private List<GuildBattleChooseItemUIController> _items = new List<GuildBattleChooseItemUIController>();

    private void Awake()
    {
        UIEventListener.Get(CloseButton.gameObject).onClick += go => EventOnCloseButtonClick?.Invoke(this);
        UIEventListener.Get(ExplainButton.gameObject).onClick += go => EventOnExplainButtonClick?.Invoke(this);
        UIEventListener.Get(ExplainRootCloseButton.gameObject).onClick += go => EventOnExplainRootCloseButtonClick?.Invoke(this);
        HideExplain();
    }

    public override void ClearContext()
    {
        EventOnCloseButtonClick = null;
        EventOnExplainButtonClick = null;
        EventOnExplainRootCloseButtonClick = null;
        EventOnBattleChooseItem_GotoButtonClick = null;
        EventOnBattleChooseItem_PrizeItemButtonClick = null;
        EventOnBattleChooseItem_ReseButtonClick = null;
        // Only the relay events are emptied. The rows stay subscribed to them, and while the
        // relays are null their clicks go nowhere.
        EventOnBattleChooseItem_UnlockButtonClick = null;
    }

    public void ShowExplain() { ExplainRoot.SetActive(true); }
    public void HideExplain() { ExplainRoot.SetActive(false); }

    public void ShowGuildInstances(List<ProGuildInstanceInfo> instances, Dictionary<string, SpriteInfo> sprites)
    {
        gameObject.SetActive(true);
        // The row count before filling, used to tell rows made by this call from rows reused from
        // earlier calls.
        int old = _items.Count;
        UIViewHelper.Fill(ItemTemplate, _items, instances.Count);
        for (int i = 0; i < instances.Count; i++)
        {
            // Every call rewrites each row in use with the new data, so row i shows instances[i].
            _items[i].SetGuildInstanceInfo(instances[i], sprites);
        }
        // Relays are attached only to rows added by this call, because rows below old already
        // carry them. Hooking those again would raise each relay twice per click. For example,
        // with 3 rows before and 5 instances now, only rows 3 and 4 are hooked.
        for (int i = old; i < _items.Count; i++)
        {
            _items[i].EventOnGotoButtonClick += item => EventOnBattleChooseItem_GotoButtonClick?.Invoke(item);
            _items[i].EventOnPrizeItemButtonClick += item => EventOnBattleChooseItem_PrizeItemButtonClick?.Invoke(item);
            _items[i].EventOnResetButtonClick += item => EventOnBattleChooseItem_ReseButtonClick?.Invoke(item);
            _items[i].EventOnUnlockButtonClick += item => EventOnBattleChooseItem_UnlockButtonClick?.Invoke(item);
        }
    }
}
