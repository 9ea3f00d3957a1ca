using System;
using UnityEngine;

/// <summary>
/// One offer of the mall or the recharge screen: its text and its button; a click hands its index to the
/// listener.
/// </summary>
public class MallOfferItemUIController : UIControllerBase
{
    [AutoBind]
    public UILabel OfferLabel;
    [AutoBind]
    public UIButton OfferButton;

    public event Action<int> EventOnOfferButtonClick;

    private int _index;

    void Awake()
    {
        UIEventListener.Get(OfferButton.gameObject).onClick += OnOfferButtonClick;
    }

    public override void ClearContext()
    {
        EventOnOfferButtonClick = null;
    }

    public void SetOffer(int index, string text)
    {
        _index = index;
        OfferLabel.text = text;
    }

    private void OnOfferButtonClick(GameObject go)
    {
        if (EventOnOfferButtonClick != null)
        {
            EventOnOfferButtonClick(_index);
        }
    }
}
