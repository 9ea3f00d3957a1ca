using System;

/// <summary>
/// The guild prayer screen's part for the prayer count purchase: the price (in its buy dialog) and
/// the confirm and cancel buttons; the screen clears it with the others.
/// </summary>
public class GuildPrayUIGetPrayController : UIControllerBase
{
    [AutoBind] public GuildPrayUIBuyController BuyRoot;
    [AutoBind] public UIButton ConfirmButton;
    [AutoBind] public UIButton CancelButton;

    public event Action EventOnConfirmButtonClick;
    public event Action EventOnCancelButtonClick;

    private void Awake()
    {
        UIEventListener.Get(ConfirmButton.gameObject).onClick += go => EventOnConfirmButtonClick?.Invoke();
        UIEventListener.Get(CancelButton.gameObject).onClick += go => EventOnCancelButtonClick?.Invoke();
    }

    public void Show(int goldCost)
    {
        gameObject.SetActive(true);
        BuyRoot.ShoppingCostLabel.text = goldCost.ToString();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public override void ClearContext()
    {
        EventOnConfirmButtonClick = null;
        EventOnCancelButtonClick = null;
        Hide();
    }
}
