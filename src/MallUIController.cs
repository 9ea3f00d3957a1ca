using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The offers of the mall and of the recharge screen: one row per draw, goods or recharge offer, made from
/// the row template; a click on a row's button hands the row's index to the task.
/// </summary>
public class MallUIController : UIControllerBase
{
    [AutoBind]
    public UIGrid OfferGrid;
    [AutoBind("OfferGrid/OfferItemSource")]
    public MallOfferItemUIController OfferItemSource;

    public event Action<int> EventOnOfferButtonClick;

    private readonly List<MallOfferItemUIController> _offers = new List<MallOfferItemUIController>();

    public override void ClearContext()
    {
        EventOnOfferButtonClick = null;
    }

    public void ShowOffers(List<string> texts)
    {
        foreach (var offer in _offers)
        {
            offer.gameObject.SetActive(false);
            Destroy(offer.gameObject);
        }
        _offers.Clear();
        OfferItemSource.gameObject.SetActive(true);
        for (int i = 0; i < texts.Count; i++)
        {
            var go = NGUITools.AddChild(OfferGrid.gameObject, OfferItemSource.gameObject);
            go.name = "Offer" + i;
            var offer = go.GetComponent<MallOfferItemUIController>();
            offer.SetOffer(i, texts[i]);
            offer.EventOnOfferButtonClick += OnOfferButtonClick;
            _offers.Add(offer);
        }
        OfferItemSource.gameObject.SetActive(false);
        OfferGrid.Reposition();
    }

    private void OnOfferButtonClick(int index)
    {
        if (EventOnOfferButtonClick != null)
        {
            EventOnOfferButtonClick(index);
        }
    }
}
