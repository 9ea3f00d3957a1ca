using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The view of the small screens: a column of text lines, a close and a confirm button.
/// </summary>
public class CommonScreenUIController : UIControllerBase
{
    [AutoBind]
    public UILabel ContentLabel;
    [AutoBind]
    public UIButton CloseButton;
    [AutoBind]
    public UIButton ConfirmButton;

    public event Action EventOnCloseButtonClick;
    public event Action EventOnConfirmButtonClick;

    private void Awake()
    {
        UIEventListener.Get(CloseButton.gameObject).onClick += OnCloseButtonClick;
        UIEventListener.Get(ConfirmButton.gameObject).onClick += OnConfirmButtonClick;
    }

    public override void ClearContext()
    {
        EventOnCloseButtonClick = null;
        EventOnConfirmButtonClick = null;
    }

    public void ShowLines(List<string> lines)
    {
        ContentLabel.text = string.Join("\n", lines.ToArray());
    }

    private void OnCloseButtonClick(GameObject go)
    {
        if (EventOnCloseButtonClick != null)
        {
            EventOnCloseButtonClick();
        }
    }

    private void OnConfirmButtonClick(GameObject go)
    {
        if (EventOnConfirmButtonClick != null)
        {
            EventOnConfirmButtonClick();
        }
    }
}
