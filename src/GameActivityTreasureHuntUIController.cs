/*
 * Shows the treasure hunt state kept in the player context: the reward item's icon and name, the
 * steps made out of all steps, the food left and the count-down to the hunt's end. The begin
 * button and the reward icon only raise events.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using UnityEngine;

/// <summary>
/// The treasure hunt panel: the final reward (a click reports it), the steps made, the food left
/// and the begin button.
/// </summary>
public class GameActivityTreasureHuntUIController : UIControllerBase
{
    [AutoBind] public UISprite RewardItemSprite;
    [AutoBind] public UILabel RewardItemNameLabel;
    [AutoBind] public UILabel StepLabel;
    [AutoBind] public UILabel FoodLabel;
    [AutoBind] public UILabel TimeLabel;
    [AutoBind] public UIButton BeginButton;

    public event Action eventOnBeginButtonClick;
    public event Action<ItemType, int> eventOnRewardItemClick;

    private void Awake()
    {
        UIEventListener.Get(BeginButton.gameObject).onClick += go => eventOnBeginButtonClick?.Invoke();
        UIEventListener.Get(RewardItemSprite.gameObject).onClick += go =>
        {
            // The reward's type and id are read when clicked, so the event carries the context's
            // current reward, not the one last drawn.
            PlayerContext.TreasureHuntContext hunt = GameClient.instance.playerContext.treasureHuntContext;
            eventOnRewardItemClick?.Invoke(hunt.RewardItemType, hunt.RewardItemId);
        };
    }

    public override void ClearContext()
    {
        eventOnBeginButtonClick = null;
        eventOnRewardItemClick = null;
    }

    public void UpdateTreasureHuntInfo(Dictionary<string, SpriteInfo> sprites)
    {
        PlayerContext ctx = GameClient.instance.playerContext;
        PlayerContext.TreasureHuntContext hunt = ctx.treasureHuntContext;
        SpriteInfo icon = null;
        // An empty icon path, or one not among the loaded sprites, leaves the icon null.
        if (!string.IsNullOrEmpty(hunt.RewardItemIconPath))
        {
            sprites.TryGetValue(hunt.RewardItemIconPath, out icon);
        }
        UIViewHelper.SetSprite(RewardItemSprite, icon);
        RewardItemSprite.gameObject.SetActive(true);
        RewardItemNameLabel.text = hunt.RewardItemName;
        // With no steps the label is hidden; otherwise it reads current over total, e.g. "3/10".
        StepLabel.gameObject.SetActive(hunt.StepList.Count > 0);
        StepLabel.text = hunt.CurrentStep + "/" + hunt.StepList.Count;
        FoodLabel.text = hunt.CurrentFood.ToString();
        TimeLabel.text = ctx.GetCountDownTimeString(hunt.EndTime);
    }
}
