using System;
using UnityEngine;

/// <summary>
/// The bag screen: the item list and the button back to the main screen.
/// </summary>
public class ItemListUIController : UIControllerBase
{
    [AutoBind]
    public UIButton MainUIButton;
    [AutoBind]
    public AnyItemListPrefabUIController anyItemListPrefabUIController;

    public event Action EventOnMainUIButtonClick;

    void Awake()
    {
        UIEventListener.Get(MainUIButton.gameObject).onClick += OnMainUIButtonClick;
    }

    public override void ClearContext()
    {
        EventOnMainUIButtonClick = null;
        anyItemListPrefabUIController.ClearContext();
    }

    private void OnMainUIButtonClick(GameObject go)
    {
        if (EventOnMainUIButtonClick != null)
        {
            EventOnMainUIButtonClick();
        }
    }
}
