using System;
using UnityEngine;

/// <summary>
/// The share dialog: the game money a share gives and how many times it can be had.
/// </summary>
public class FaceBookShareUIController : UIControllerBase
{
    [AutoBind] public UILabel GameMoneyLabel;
    [AutoBind] public UILabel TimesLabel;
    [AutoBind] public UIButton ConfirmButton;
    [AutoBind] public UIButton CannelButton;
    [AutoBind] public UIButton CloseButton;

    public event Action<FaceBookShareUIController> EventOnConfirmButtonClick;
    public event Action<FaceBookShareUIController> EventOnCannelButtonClick;
    public event Action<FaceBookShareUIController> EventOnCloseButtonClick;

    private void Awake()
    {
        UIEventListener.Get(ConfirmButton.gameObject).onClick += go => EventOnConfirmButtonClick?.Invoke(this);
        UIEventListener.Get(CannelButton.gameObject).onClick += go => EventOnCannelButtonClick?.Invoke(this);
        UIEventListener.Get(CloseButton.gameObject).onClick += go => EventOnCloseButtonClick?.Invoke(this);
        // The share dialog shows only when the share button asks for it.
        gameObject.SetActive(false);
    }

    public override void ClearContext()
    {
        EventOnConfirmButtonClick = null;
        EventOnCannelButtonClick = null;
        EventOnCloseButtonClick = null;
    }

    public void InitFaceBookShare(int gameMoney, int times)
    {
        GameMoneyLabel.text = gameMoney.ToString();
        TimesLabel.text = times.ToString();
    }

    public void ShowAndHide(bool show) { gameObject.SetActive(show); }
}
