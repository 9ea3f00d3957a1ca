/*
 * Rob screen built from two lists of the same item prefab: one for the player's pieces and one for
 * opponents. The shared Fill helper fills both from parallel text and action lists. A click on a
 * row's action button raises that list's own event with the row index, not the row. The refresh,
 * return and main buttons raise events with no arguments.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rob screen: the safe time, the pieces of the player's martial arts (a rob button on each
/// missing one), the robbers found holding the piece (a fight button each) and their refresh.
/// </summary>
public class KongfuRobUIController : UIControllerBase
{
    [AutoBind] public UILabel AvoidFightLabel;
    [AutoBind] public SFExpressageItemController FragmentItemTemplate;
    [AutoBind] public SFExpressageItemController OpponentItemTemplate;
    [AutoBind] public UIButton RefreshButton;
    [AutoBind] public UIButton ReturnButton;
    [AutoBind] public UIButton MainUIButton;

    public event Action<int> EventOnFragmentRobClick;
    public event Action<int> EventOnOpponentFightClick;
    public event Action EventOnRefreshButtonClick;
    public event Action EventOnReturnButtonClick;
    public event Action EventOnMainUIButtonClick;

    private List<SFExpressageItemController> _fragments = new List<SFExpressageItemController>();
    private List<SFExpressageItemController> _opponents = new List<SFExpressageItemController>();

    void Awake()
    {
        UIEventListener.Get(RefreshButton.gameObject).onClick += go => EventOnRefreshButtonClick?.Invoke();
        UIEventListener.Get(ReturnButton.gameObject).onClick += go => EventOnReturnButtonClick?.Invoke();
        UIEventListener.Get(MainUIButton.gameObject).onClick += go => EventOnMainUIButtonClick?.Invoke();
    }

    public override void ClearContext()
    {
        EventOnFragmentRobClick = null;
        EventOnOpponentFightClick = null;
        EventOnRefreshButtonClick = null;
        EventOnReturnButtonClick = null;
        EventOnMainUIButtonClick = null;
    }

    /// <summary>One item per piece; actions null where a piece is held (no rob button).</summary>
    public void SetFragments(string avoidFight, List<string> texts, List<string> actions)
    {
        AvoidFightLabel.text = avoidFight;
        Fill(FragmentItemTemplate, _fragments, texts, actions, index => EventOnFragmentRobClick?.Invoke(index));
    }

    public void SetOpponents(List<string> texts, List<string> actions)
    {
        Fill(OpponentItemTemplate, _opponents, texts, actions, index => EventOnOpponentFightClick?.Invoke(index));
        // Refresh is shown only when at least one opponent is listed.
        RefreshButton.gameObject.SetActive(texts.Count > 0);
    }

    private static void Fill(SFExpressageItemController template, List<SFExpressageItemController> items, List<string> texts, List<string> actions, Action<int> onClick)
    {
        UIViewHelper.Fill(template, items, texts.Count);
        // actions is read at the same positions as texts, so it needs at least texts.Count
        // entries.
        for (int i = 0; i < texts.Count; i++)
        {
            // Copies the loop index so each click handler reports its own row.
            int index = i;
            items[i].TextLabel.text = texts[i];
            // A null action hides the button, and the label still receives the null text.
            items[i].ActionButton.gameObject.SetActive(actions[i] != null);
            items[i].ActionLabel.text = actions[i];
            items[i].SelectedRoot.SetActive(false);
            // Assigns with = rather than +=, replacing the handler left by an earlier call on a
            // reused row. One click then raises one event with the current index.
            UIEventListener.Get(items[i].ActionButton.gameObject).onClick = go => onClick(index);
        }
    }
}
