using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The equipment or martial-art list: one EquipKongfuListItemUIController row per piece or fragment,
/// the buttons that switch what the rows are for (sell, decompose, set on a card, fragments), the
/// confirm and cancel of a choice, the reform of the martial art being enhanced, and a chooser of the team's cards.
/// </summary>
public class EquipKongfuListUIController : UIControllerBase
{
    [AutoBind]
    public UIButton ReturnButton;
    [AutoBind]
    public UIButton SellButton;
    [AutoBind]
    public UIButton DecomposeButton;
    [AutoBind]
    public UIButton SetButton;
    [AutoBind]
    public UIButton FragmentButton;
    [AutoBind]
    public UIButton ConfirmButton;
    [AutoBind]
    public UIButton CancelButton;
    [AutoBind]
    public UIButton ReformButton;
    [AutoBind]
    public UILabel TipLabel;
    [AutoBind("ListScrollView/ListGrid/ListItem")]
    public EquipKongfuListItemUIController ListItem;
    [AutoBind]
    public GameObject CardChooser;
    [AutoBind("CardChooser/CardButton")]
    public UIButton CardButton;

    public event Action EventOnReturnButtonClick;
    public event Action EventOnSellButtonClick;
    public event Action EventOnDecomposeButtonClick;
    public event Action EventOnSetButtonClick;
    public event Action EventOnFragmentButtonClick;
    public event Action EventOnConfirmButtonClick;
    public event Action EventOnCancelButtonClick;
    public event Action EventOnReformButtonClick;
    public event Action<int> EventOnCardButtonClick;
    public event Action<EquipKongfuListItemUIController> EventOnItemIconClick;
    public event Action<EquipKongfuListItemUIController> EventOnItemEquipButtonClick;
    public event Action<EquipKongfuListItemUIController> EventOnItemEnhanceButtonClick;
    public event Action<EquipKongfuListItemUIController> EventOnItemSelectButtonClick;

    private List<EquipKongfuListItemUIController> _rows = new List<EquipKongfuListItemUIController>();
    private List<UIButton> _cards = new List<UIButton>();

    void Awake()
    {
        OnClick(ReturnButton, () => EventOnReturnButtonClick);
        OnClick(SellButton, () => EventOnSellButtonClick);
        OnClick(DecomposeButton, () => EventOnDecomposeButtonClick);
        OnClick(SetButton, () => EventOnSetButtonClick);
        OnClick(FragmentButton, () => EventOnFragmentButtonClick);
        OnClick(ConfirmButton, () => EventOnConfirmButtonClick);
        OnClick(CancelButton, () => EventOnCancelButtonClick);
        OnClick(ReformButton, () => EventOnReformButtonClick);
        CardChooser.SetActive(false);
    }

    public override void ClearContext()
    {
        EventOnReturnButtonClick = null;
        EventOnSellButtonClick = null;
        EventOnDecomposeButtonClick = null;
        EventOnSetButtonClick = null;
        EventOnFragmentButtonClick = null;
        EventOnConfirmButtonClick = null;
        EventOnCancelButtonClick = null;
        EventOnReformButtonClick = null;
        EventOnCardButtonClick = null;
        EventOnItemIconClick = null;
        EventOnItemEquipButtonClick = null;
        EventOnItemEnhanceButtonClick = null;
        EventOnItemSelectButtonClick = null;
        _rows.ForEach(row => row.ClearContext());
    }

    /// <summary>
    /// The list's buttons: while choosing, confirm (when there is something to confirm) and cancel;
    /// otherwise the buttons that start a choice, the ones not named in hidden left out.
    /// </summary>
    public void SetMode(bool choosing, bool canConfirm, string tip, params UIButton[] hidden)
    {
        foreach (UIButton button in new[] { SellButton, DecomposeButton, SetButton, FragmentButton })
        {
            button.gameObject.SetActive(!choosing && Array.IndexOf(hidden, button) < 0);
        }
        ConfirmButton.gameObject.SetActive(choosing && canConfirm);
        CancelButton.gameObject.SetActive(choosing);
        ReformButton.gameObject.SetActive(false);
        TipLabel.text = tip;
        CardChooser.SetActive(false);
    }

    /// <summary>The first count rows, shown; the caller fills each one.</summary>
    public List<EquipKongfuListItemUIController> ShowRows(int count)
    {
        int made = _rows.Count;
        UIViewHelper.Fill(ListItem, _rows, count);
        for (int i = made; i < _rows.Count; i++)
        {
            EquipKongfuListItemUIController row = _rows[i];
            row.EventOnIconSpriteClick += r => { if (EventOnItemIconClick != null) EventOnItemIconClick(r); };
            row.EventOnEquipButtonClick += r => { if (EventOnItemEquipButtonClick != null) EventOnItemEquipButtonClick(r); };
            row.EventOnEquipEnhanceButtonClick += r => { if (EventOnItemEnhanceButtonClick != null) EventOnItemEnhanceButtonClick(r); };
            row.EventOnKongfuEnhanceButtonClick += r => { if (EventOnItemEnhanceButtonClick != null) EventOnItemEnhanceButtonClick(r); };
            row.EventOnSelectButtonClick += r => { if (EventOnItemSelectButtonClick != null) EventOnItemSelectButtonClick(r); };
        }
        return _rows.GetRange(0, count);
    }

    /// <summary>Shows one button per card name; a click on button i reports i.</summary>
    public void ShowCardChooser(List<string> cardNames)
    {
        CardChooser.SetActive(true);
        int made = _cards.Count;
        UIViewHelper.Fill(CardButton, _cards, cardNames.Count);
        for (int i = made; i < _cards.Count; i++)
        {
            int index = i;
            UIEventListener.Get(_cards[i].gameObject).onClick += go => { if (EventOnCardButtonClick != null) EventOnCardButtonClick(index); };
        }
        for (int i = 0; i < cardNames.Count; i++)
        {
            _cards[i].GetComponent<UILabel>().text = cardNames[i];
        }
    }
}
