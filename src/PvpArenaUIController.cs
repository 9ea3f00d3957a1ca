/*
 * Drives the arena screen: four ready-made text labels, a list of opponent rows, a shop panel with
 * its own rows, and buttons whose clicks become events for the screen's owner. Opponent and shop
 * rows follow the same scheme: the data list is stored, UIViewHelper.Fill sizes the rows, each
 * row's InfoLabel gets the caller's line, and only newly added rows are subscribed. A click looks
 * its item up in the stored list at click time. The shop's close button is handled locally and
 * only hides the panel.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Protocol;
using UnityEngine;

/// <summary>
/// The arena: the player's rank, challenges, credit and daily reward, one row per opponent (a click
/// challenges), the records and challenge refresh buttons, and the credit shop (a row's click buys).
/// </summary>
public class PvpArenaUIController : UIControllerBase
{
    [AutoBind] public UILabel RankLabel;
    [AutoBind] public UILabel ChallengeCountLabel;
    [AutoBind] public UILabel CreditLabel;
    [AutoBind] public UILabel RewardLabel;
    [AutoBind] public UIButton EnemyItemTemplate;
    [AutoBind] public UIButton ChallengeRefreshButton;
    [AutoBind] public UIButton RecordButton;
    [AutoBind] public UIButton ShopButton;
    [AutoBind] public UIButton MainUIButton;
    [AutoBind] public GameObject ShopRoot;
    /// <summary>
    /// Bound by paths under ShopRoot, as the shop template and close button live inside that panel.
    /// </summary>
    [AutoBind("ShopRoot/ShopItemTemplate")] public UIButton ShopItemTemplate;
    [AutoBind("ShopRoot/CloseButton")] public UIButton ShopCloseButton;

    public event Action<ProArenaPlayerInfo> EventOnEnemyItemClick;
    public event Action<ClientShopItemInfo> EventOnShopItemClick;
    public event Action EventOnChallengeRefreshButtonClick;
    public event Action EventOnRecordButtonClick;
    public event Action EventOnShopButtonClick;
    public event Action EventOnMainUIButtonClick;

    private List<UIButton> _enemyItems = new List<UIButton>();
    private List<ProArenaPlayerInfo> _enemies = new List<ProArenaPlayerInfo>();
    private List<UIButton> _shopItems = new List<UIButton>();
    private List<ClientShopItemInfo> _goods = new List<ClientShopItemInfo>();

    private void Awake()
    {
        UIEventListener.Get(ChallengeRefreshButton.gameObject).onClick += go => EventOnChallengeRefreshButtonClick?.Invoke();
        UIEventListener.Get(RecordButton.gameObject).onClick += go => EventOnRecordButtonClick?.Invoke();
        UIEventListener.Get(ShopButton.gameObject).onClick += go => EventOnShopButtonClick?.Invoke();
        UIEventListener.Get(MainUIButton.gameObject).onClick += go => EventOnMainUIButtonClick?.Invoke();
        // Handled here without an event: the close button only hides the shop panel.
        UIEventListener.Get(ShopCloseButton.gameObject).onClick += go => ShopRoot.SetActive(false);
        // The shop starts hidden and appears only through ShowShop.
        ShopRoot.SetActive(false);
    }

    public override void ClearContext()
    {
        // The local shop-close handler and the row handlers stay wired; the row handlers just find
        // no subscriber.
        EventOnEnemyItemClick = null;
        EventOnShopItemClick = null;
        EventOnChallengeRefreshButtonClick = null;
        EventOnRecordButtonClick = null;
        EventOnShopButtonClick = null;
        EventOnMainUIButtonClick = null;
    }

    /// <summary>
    /// All four values arrive already formatted; nothing here parses or checks them.
    /// </summary>
    public void SetInfo(string rank, string challengeCount, string credit, string reward)
    {
        RankLabel.text = rank;
        ChallengeCountLabel.text = challengeCount;
        CreditLabel.text = credit;
        RewardLabel.text = reward;
    }

    /// <summary>One row per opponent, with the line given for it.</summary>
    public void UpdateEnemyList(List<ProArenaPlayerInfo> enemies, Func<ProArenaPlayerInfo, string> line)
    {
        // Kept because each row's click reads this list by index when clicked, so after a new list
        // a reused row reports the opponent now at its index.
        _enemies = enemies;
        int old = _enemyItems.Count;
        UIViewHelper.Fill(EnemyItemTemplate, _enemyItems, enemies.Count);
        for (int i = 0; i < enemies.Count; i++)
        {
            _enemyItems[i].transform.Find("InfoLabel").GetComponent<UILabel>().text = line(enemies[i]);
        }
        // Rows kept from an earlier call already have a handler, so only rows added now are
        // subscribed.
        for (int i = old; i < _enemyItems.Count; i++)
        {
            // A copy per row, since a lambda capturing the loop variable would see its final
            // value.
            int index = i;
            UIEventListener.Get(_enemyItems[i].gameObject).onClick += go => EventOnEnemyItemClick?.Invoke(_enemies[index]);
        }
    }

    public void ShowShop(List<ClientShopItemInfo> goods, Func<ClientShopItemInfo, string> line)
    {
        // Each call reopens the panel and refills its rows from goods.
        ShopRoot.SetActive(true);
        _goods = goods;
        int old = _shopItems.Count;
        UIViewHelper.Fill(ShopItemTemplate, _shopItems, goods.Count);
        for (int i = 0; i < goods.Count; i++)
        {
            _shopItems[i].transform.Find("InfoLabel").GetComponent<UILabel>().text = line(goods[i]);
        }
        for (int i = old; i < _shopItems.Count; i++)
        {
            int index = i;
            // As with opponents, the click reads _goods at click time, so a reused row buys
            // whatever item now sits at its index.
            UIEventListener.Get(_shopItems[i].gameObject).onClick += go => EventOnShopItemClick?.Invoke(_goods[index]);
        }
    }
}
