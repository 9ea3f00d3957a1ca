/*
 * A count dialog that shows only values the caller supplies and reports button presses. Awake
 * binds confirm and cancel to parameterless events and the four step buttons to
 * EventOnUpdateBuyNumButtonClick with -10, -1, +1 or +10. The dialog keeps no count, so the
 * subscriber must apply the step, limit it and call the setters to redraw. ClearContext removes
 * subscribers but keeps the button bindings.
 */
using System;
using UnityEngine;

/// <summary>
/// The count dialog for using or buying several of an item: the count with -10/-1/+1/+10 buttons,
/// how many there are, the total gold cost and a tip line.
/// </summary>
public class SelectMultiItemUIController : UIControllerBase
{
    [AutoBind]
    public UILabel NumberValueLabel;
    [AutoBind]
    public UILabel ReleaseTimesValueLabel;
    [AutoBind]
    public UILabel TotalCostGoldValueLabel;
    [AutoBind]
    public UILabel TipsLabel;
    [AutoBind]
    public UIButton ConfirmButton;
    [AutoBind]
    public UIButton CancelButton;
    [AutoBind]
    public UIButton SubTenButton;
    [AutoBind]
    public UIButton SubOneButton;
    [AutoBind]
    public UIButton AddOneButton;
    [AutoBind]
    public UIButton AddTenButton;

    public event Action EventOnConfirmButtonClick;
    public event Action EventOnCancelButtonClick;
    public event Action<int> EventOnUpdateBuyNumButtonClick;

    void Awake()
    {
        UIEventListener.Get(ConfirmButton.gameObject).onClick += OnConfirmButtonClick;
        UIEventListener.Get(CancelButton.gameObject).onClick += OnCancelButtonClick;
        // The step is the signed change, not the new count: at 5, this button raises -10, and only
        // the subscriber decides whether 5 - 10 = -5 is allowed.
        UIEventListener.Get(SubTenButton.gameObject).onClick += go => OnUpdateBuyNumButtonClick(-10);
        UIEventListener.Get(SubOneButton.gameObject).onClick += go => OnUpdateBuyNumButtonClick(-1);
        UIEventListener.Get(AddOneButton.gameObject).onClick += go => OnUpdateBuyNumButtonClick(1);
        UIEventListener.Get(AddTenButton.gameObject).onClick += go => OnUpdateBuyNumButtonClick(10);
    }

    public override void ClearContext()
    {
        EventOnConfirmButtonClick = null;
        EventOnCancelButtonClick = null;
        EventOnUpdateBuyNumButtonClick = null;
    }

    public void SetNumberValueLabel(int num)
    {
        NumberValueLabel.text = num.ToString();
    }

    public void SetReleaseTimesValueLabel(int num, int total)
    {
        // Shown as "num/total": 3 and 10 give "3/10"; neither value is checked against the other.
        ReleaseTimesValueLabel.text = string.Format("{0}/{1}", num, total);
    }

    public void SetTotalCostGoldValueLabel(int gold)
    {
        TotalCostGoldValueLabel.text = gold.ToString();
    }

    public void SetTipsLabelInfo(string tips)
    {
        TipsLabel.text = tips;
    }

    private void OnConfirmButtonClick(GameObject go)
    {
        if (EventOnConfirmButtonClick != null)
        {
            EventOnConfirmButtonClick();
        }
    }

    private void OnCancelButtonClick(GameObject go)
    {
        if (EventOnCancelButtonClick != null)
        {
            EventOnCancelButtonClick();
        }
    }

    private void OnUpdateBuyNumButtonClick(int num)
    {
        if (EventOnUpdateBuyNumButtonClick != null)
        {
            EventOnUpdateBuyNumButtonClick(num);
        }
    }
}
