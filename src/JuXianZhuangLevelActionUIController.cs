using System;
using UnityEngine;

/// <summary>
/// The action panel of a level screen: sweep the selected level, and refresh the day's challenges.
/// Its owner shows it and listens to its buttons.
/// </summary>
public class JuXianZhuangLevelActionUIController : UIControllerBase
{
    [AutoBind] public UIButton SweepButton;
    [AutoBind] public UIButton RefreshButton;

    public event Action EventOnSweepButtonClick;
    public event Action EventOnRefreshButtonClick;

    void Awake()
    {
        UIEventListener.Get(SweepButton.gameObject).onClick += go => EventOnSweepButtonClick?.Invoke();
        UIEventListener.Get(RefreshButton.gameObject).onClick += go => EventOnRefreshButtonClick?.Invoke();
    }

    public override void ClearContext()
    {
        EventOnSweepButtonClick = null;
        EventOnRefreshButtonClick = null;
    }
}
