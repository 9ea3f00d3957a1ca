using System;
using Quaterex.ProjectM.ClientLogicData;
using UnityEngine;

/// <summary>
/// A reward box on a progress bar: which box it is, the progress it opens at and its state; a click
/// hands the box to the listener.
/// </summary>
public class PveInstanceLevelsBoxItemController : UIControllerBase
{
    [AutoBind]
    public UISprite BoxSprite;
    [AutoBind]
    public UILabel ProgressValueLabel;

    public event Action<PveInstanceLevelsBoxItemController> EventOnBoxItemClick;

    public int BoxIndex { get; private set; }
    public int BoxItemId { get; private set; }
    public int BoxProgressValue { get; private set; }
    public BoxState BoxState { get; private set; }

    void Awake()
    {
        UIEventListener.Get(BoxSprite.gameObject).onClick += OnBoxItemClick;
    }

    public override void ClearContext()
    {
        EventOnBoxItemClick = null;
    }

    /// <summary>The progress value is in hundredths: 5000 shows as 50.</summary>
    public void SetBox(int boxIndex, int boxItemId, int progressValue, BoxState state)
    {
        BoxIndex = boxIndex;
        BoxItemId = boxItemId;
        BoxProgressValue = progressValue;
        BoxState = state;
        ProgressValueLabel.text = (progressValue / 100).ToString();
        BoxSprite.spriteName = "Box_" + state;
    }

    private void OnBoxItemClick(GameObject go)
    {
        if (EventOnBoxItemClick != null)
        {
            EventOnBoxItemClick(this);
        }
    }
}
