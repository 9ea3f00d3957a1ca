/*
 * Works out each meal's state from the finished flags in the player context and the hour of the
 * server clock, and shows it as localized text; the two buttons only raise events.
 * UpdateMesshallInfo refreshes both meals, and each meal can also be refreshed alone.
 */
using System;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using UnityEngine;

/// <summary>
/// The dining hall panel: lunch and supper each come at their configured hour and can be eaten
/// once a day; a lunch missed until supper time is kept packed.
/// </summary>
public class GameActivityMesshallUIController : UIControllerBase
{
    /// <summary>
    /// Eated comes only from the finished flag; the other three states come from the hour.
    /// </summary>
    public enum MealState
    {
        NonArrival,
        Arrive,
        Packed,
        Eated,
    }

    [AutoBind] public UIButton HaveLunchButton;
    [AutoBind] public UIButton HaveSupperButton;
    [AutoBind] public UILabel LunchStateLabel;
    [AutoBind] public UILabel SupperStateLabel;

    public MealState LunchState { get; private set; }
    public MealState SupperState { get; private set; }

    public event Action EventOnButtonHaveLunchClick;
    public event Action EventOnButtonHaveSupperClick;

    private void Awake()
    {
        UIEventListener.Get(HaveLunchButton.gameObject).onClick += go => EventOnButtonHaveLunchClick?.Invoke();
        UIEventListener.Get(HaveSupperButton.gameObject).onClick += go => EventOnButtonHaveSupperClick?.Invoke();
    }

    public override void ClearContext()
    {
        EventOnButtonHaveLunchClick = null;
        EventOnButtonHaveSupperClick = null;
    }

    public void UpdateMesshallInfo()
    {
        UpdateLunchState();
        UpdateSupperState();
    }

    public void UpdateLunchState()
    {
        PlayerContext ctx = GameClient.instance.playerContext;
        // Lunch counts as missed, and so packed, from the configured supper hour on.
        LunchState = State(ctx.IsLunchFinished, MealHour(ConfigableConstId.MealRewardTimeLunch), MealHour(ConfigableConstId.MealRewardTimeSupper));
        LunchStateLabel.text = StateText(LunchState);
    }

    public void UpdateSupperState()
    {
        PlayerContext ctx = GameClient.instance.playerContext;
        // Passing 24 as the next hour means supper is never packed, as an hour of the day is at
        // most 23.
        SupperState = State(ctx.IsSupperFinished, MealHour(ConfigableConstId.MealRewardTimeSupper), 24);
        SupperStateLabel.text = StateText(SupperState);
    }

    /// <summary>A state's text is the StringTable's GameActivityUI_ row named after it.</summary>
    private static string StateText(MealState state)
    {
        return LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_" + state, state.ToString()).Value;
    }

    private static int MealHour(ConfigableConstId id)
    {
        return LogicDataHelper.ConfigDataLoader.GetConfigableConst(id).Value;
    }

    /// <summary>
    /// Eaten wins over the clock. Otherwise, with lunch at 11 and supper at 17, hour 9 gives
    /// NonArrival, 14 gives Arrive and 18 gives Packed. Only the hour is compared, so 11:59 still
    /// counts as hour 11.
    /// </summary>
    private static MealState State(bool finished, int hour, int nextMealHour)
    {
        int now = GameClient.instance.playerContext.CurrentServerTime.Hour;
        if (finished)
        {
            return MealState.Eated;
        }
        return now < hour ? MealState.NonArrival : (now >= nextMealHour ? MealState.Packed : MealState.Arrive);
    }
}
