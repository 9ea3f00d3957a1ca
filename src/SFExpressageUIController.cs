/*
 * Drives a three-page screen whose lists are built as copies of hidden templates and whose clicks
 * go out as events. ShowPage activates one root per page. SetSlots, SetTasks and SetCards fill
 * their lists through Fill, which reuses or creates copies through UIViewHelper.Fill and binds
 * each copy's click to its index. The owner handles those events and calls the setters again to
 * redraw. ClearContext drops every subscriber, while the button bindings from Awake stay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The express screen, one page shown at a time: the task slots (a button each to start, collect or
/// wait), the tasks offered to a slot and their free refresh, and the heroes to send on a task with
/// the chance they give.
/// </summary>
public class SFExpressageUIController : UIControllerBase
{
    [AutoBind] public GameObject SlotsRoot;
    [AutoBind("SlotsRoot/SlotItemTemplate")] public SFExpressageItemController SlotItemTemplate;
    [AutoBind] public GameObject TasksRoot;
    [AutoBind("TasksRoot/TaskItemTemplate")] public SFExpressageItemController TaskItemTemplate;
    [AutoBind("TasksRoot/RefreshInfoLabel")] public UILabel RefreshInfoLabel;
    [AutoBind("TasksRoot/RefreshButton")] public UIButton RefreshButton;
    [AutoBind] public GameObject CardsRoot;
    [AutoBind("CardsRoot/TaskInfoLabel")] public UILabel TaskInfoLabel;
    [AutoBind("CardsRoot/CardItemTemplate")] public SFExpressageItemController CardItemTemplate;
    [AutoBind("CardsRoot/PredictLabel")] public UILabel PredictLabel;
    [AutoBind("CardsRoot/StartButton")] public UIButton StartButton;
    [AutoBind] public UIButton BackButton;
    [AutoBind] public UIButton ReturnButton;
    [AutoBind] public UIButton MainUIButton;

    public event Action<int> EventOnSlotClick;
    public event Action<int> EventOnTaskClick;
    public event Action<int> EventOnCardClick;
    public event Action EventOnRefreshButtonClick;
    public event Action EventOnStartButtonClick;
    public event Action EventOnBackButtonClick;
    public event Action EventOnReturnButtonClick;
    public event Action EventOnMainUIButtonClick;

    /// <summary>
    /// Copies persist across calls, so a later, shorter list hides the extra copies rather than
    /// destroying them.
    /// </summary>
    private List<SFExpressageItemController> _slots = new List<SFExpressageItemController>();
    private List<SFExpressageItemController> _tasks = new List<SFExpressageItemController>();
    private List<SFExpressageItemController> _cards = new List<SFExpressageItemController>();

    void Awake()
    {
        // Each lambda reads the event at click time, so handlers subscribed after Awake are
        // reached; with no subscriber a click does nothing.
        UIEventListener.Get(RefreshButton.gameObject).onClick += go => EventOnRefreshButtonClick?.Invoke();
        UIEventListener.Get(StartButton.gameObject).onClick += go => EventOnStartButtonClick?.Invoke();
        UIEventListener.Get(BackButton.gameObject).onClick += go => EventOnBackButtonClick?.Invoke();
        UIEventListener.Get(ReturnButton.gameObject).onClick += go => EventOnReturnButtonClick?.Invoke();
        UIEventListener.Get(MainUIButton.gameObject).onClick += go => EventOnMainUIButtonClick?.Invoke();
    }

    public override void ClearContext()
    {
        EventOnSlotClick = null;
        EventOnTaskClick = null;
        EventOnCardClick = null;
        EventOnRefreshButtonClick = null;
        EventOnStartButtonClick = null;
        EventOnBackButtonClick = null;
        EventOnReturnButtonClick = null;
        EventOnMainUIButtonClick = null;
    }

    /// <summary>Shows one page: 0 the slots, 1 the tasks, 2 the heroes; back shows on the last two.</summary>
    public void ShowPage(int page)
    {
        SlotsRoot.SetActive(page == 0);
        TasksRoot.SetActive(page == 1);
        CardsRoot.SetActive(page == 2);
        BackButton.gameObject.SetActive(page != 0);
    }

    public void SetSlots(List<string> texts, List<string> actions)
    {
        // Slots get a visible action button with its own label, so actions needs at least as many
        // entries as texts; the index raised is the position in texts.
        Fill(SlotItemTemplate, _slots, texts, actions, index => EventOnSlotClick?.Invoke(index));
    }

    public void SetTasks(List<string> texts, string refreshInfo)
    {
        // Null actions hides each task's action button and makes the whole row the click target.
        Fill(TaskItemTemplate, _tasks, texts, null, index => EventOnTaskClick?.Invoke(index));
        RefreshInfoLabel.text = refreshInfo;
    }

    public void SetCards(string taskInfo, List<string> texts, List<bool> selected, int predict)
    {
        TaskInfoLabel.text = taskInfo;
        Fill(CardItemTemplate, _cards, texts, null, index => EventOnCardClick?.Invoke(index));
        // selected is read once per text, so it needs at least as many entries as texts; Fill has
        // just cleared every mark, so this sets them all afresh.
        for (int i = 0; i < texts.Count; i++)
        {
            _cards[i].SelectedRoot.SetActive(selected[i]);
        }
        // The chance shows as a whole number with a percent sign: 35 gives "35%".
        PredictLabel.text = predict + "%";
        // Start is enabled only while at least one hero is selected.
        StartButton.isEnabled = selected.Contains(true);
    }

    private static void Fill(SFExpressageItemController template, List<SFExpressageItemController> items, List<string> texts, List<string> actions, Action<int> onClick)
    {
        UIViewHelper.Fill(template, items, texts.Count);
        for (int i = 0; i < texts.Count; i++)
        {
            // A fresh copy per iteration, since the for variable is shared; without it every row
            // would raise the loop's final value.
            int index = i;
            items[i].TextLabel.text = texts[i];
            items[i].ActionButton.gameObject.SetActive(actions != null);
            // Assigning onClick rather than adding replaces a reused copy's old handler, so a
            // refilled row raises only the current list's callback.
            UIEventListener.Get(actions != null ? items[i].ActionButton.gameObject : items[i].gameObject).onClick = go => onClick(index);
            if (actions != null)
            {
                items[i].ActionLabel.text = actions[i];
            }
            // Every mark starts cleared; SetCards sets them afterwards.
            items[i].SelectedRoot.SetActive(false);
        }
    }
}

/// <summary>A slot, task or hero of the express screen: its text, its action button and its mark.</summary>
public class SFExpressageItemController : UIControllerBase
{
    [AutoBind] public UILabel TextLabel;
    [AutoBind] public UIButton ActionButton;
    [AutoBind("ActionButton/ActionLabel")] public UILabel ActionLabel;
    [AutoBind] public GameObject SelectedRoot;
}
