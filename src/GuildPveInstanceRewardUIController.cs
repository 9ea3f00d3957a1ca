/*
 * Pop-up for one progress reward box: it shows the progress the box needs and its drop items, and
 * reports close and confirm clicks with this controller. SetPveInstanceRewardInfo shows it and
 * Hide hides it. The instance screen hides it in its own Awake.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using UnityEngine;

/// <summary>
/// The pop-up of a progress reward box: the progress it needs and its items.
/// </summary>
public class GuildPveInstanceRewardUIController : UIControllerBase
{
    [AutoBind] public UILabel ProgressLabel;
    [AutoBind] public CommonDropItemUIController ItemTemplate;
    [AutoBind] public UIButton CloseButton;
    [AutoBind] public UIButton ConfirmButton;

    public event Action<GuildPveInstanceRewardUIController> EventOnCloseButtonClick;
    public event Action<GuildPveInstanceRewardUIController> EventOnConfirmButtonClick;

    private List<CommonDropItemUIController> _items = new List<CommonDropItemUIController>();

    private void Awake()
    {
        UIEventListener.Get(CloseButton.gameObject).onClick += go => EventOnCloseButtonClick?.Invoke(this);
        UIEventListener.Get(ConfirmButton.gameObject).onClick += go => EventOnConfirmButtonClick?.Invoke(this);
    }

    public override void ClearContext()
    {
        EventOnCloseButtonClick = null;
        EventOnConfirmButtonClick = null;
    }

    public void SetPveInstanceRewardInfo(float progress, List<ProDropItemInfo> items, Dictionary<string, SpriteInfo> sprites)
    {
        gameObject.SetActive(true);
        // The progress is printed as given with a percent sign, so 50 shows as "50%". Unlike the
        // level progress labels, it is not divided by 100.
        ProgressLabel.text = progress + "%";
        UIViewHelper.ShowDropItems(ItemTemplate, _items, items, sprites);
    }

    public void Hide() { gameObject.SetActive(false); }
}
