using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A shop: its goods as EquipKongfuItemExchangeListItemUIController rows, the player's amount of the
/// shop's currency, the refresh button (the guild shop's and the mystery merchant's) and the button back.
/// </summary>
public class ShopListUIController : UIControllerBase
{
    [AutoBind]
    public UIButton ReturnButton;
    [AutoBind]
    public UILabel CurrencyValueLabel;
    [AutoBind]
    public UIButton RefreshButton;
    [AutoBind("ShopScrollView/ShopGrid/ShopItem")]
    public EquipKongfuItemExchangeListItemUIController ShopItem;

    public event Action EventOnReturnButtonClick;
    public event Action EventOnRefreshButtonClick;
    public event Action<EquipKongfuItemExchangeListItemUIController> EventOnItemIconClick;
    public event Action<EquipKongfuItemExchangeListItemUIController> EventOnExchangeButtonClick;

    private List<EquipKongfuItemExchangeListItemUIController> _rows = new List<EquipKongfuItemExchangeListItemUIController>();

    void Awake()
    {
        OnClick(ReturnButton, () => EventOnReturnButtonClick);
        OnClick(RefreshButton, () => EventOnRefreshButtonClick);
    }

    public override void ClearContext()
    {
        EventOnReturnButtonClick = null;
        EventOnRefreshButtonClick = null;
        EventOnItemIconClick = null;
        EventOnExchangeButtonClick = null;
        _rows.ForEach(row => row.ClearContext());
    }

    public void SetCurrencyValue(int value)
    {
        CurrencyValueLabel.text = value.ToString();
    }

    /// <summary>The first count rows, shown; the caller fills each one.</summary>
    public List<EquipKongfuItemExchangeListItemUIController> ShowRows(int count)
    {
        int made = _rows.Count;
        UIViewHelper.Fill(ShopItem, _rows, count);
        for (int i = made; i < _rows.Count; i++)
        {
            _rows[i].EventOnIconSpriteClick += r => { if (EventOnItemIconClick != null) EventOnItemIconClick(r); };
            _rows[i].EventOnExchangeButtonClick += r => { if (EventOnExchangeButtonClick != null) EventOnExchangeButtonClick(r); };
        }
        return _rows.GetRange(0, count);
    }
}
