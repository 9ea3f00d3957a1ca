using System;
using System.Collections.Generic;
using Quaterex.ProjectM.LogicData;
using UnityEngine;

/// <summary>
/// Where an item drops: its name and count, and one button per level that drops it, which opens that
/// level.
/// </summary>
public class LookForDropUIController : UIControllerBase
{
    [AutoBind]
    public UILabel NameLabel;
    [AutoBind]
    public UILabel CountLabel;
    [AutoBind]
    public UILabel NoDropLabel;
    [AutoBind]
    public UIButton CloseButton;
    [AutoBind("DropLevelGrid/DropLevelItem")]
    public UIButton DropLevelItem;

    public event Action EventOnCloseButtonClick;
    public event Action<int> EventOnDropLevelClick;

    private List<UIButton> _levels = new List<UIButton>();

    void Awake()
    {
        OnClick(CloseButton, () => EventOnCloseButtonClick);
    }

    public override void ClearContext()
    {
        EventOnCloseButtonClick = null;
        EventOnDropLevelClick = null;
    }

    /// <summary>Shows the item and one row per level text; a click on row i reports i.</summary>
    public void SetDropInfo(string itemName, string count, List<string> levels)
    {
        NameLabel.text = itemName;
        CountLabel.text = count;
        NoDropLabel.gameObject.SetActive(levels.Count == 0);
        NoDropLabel.text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("LookForDrop_NoDrop", string.Empty).Value;
        int made = _levels.Count;
        UIViewHelper.Fill(DropLevelItem, _levels, levels.Count);
        for (int i = made; i < _levels.Count; i++)
        {
            int index = i;
            UIEventListener.Get(_levels[i].gameObject).onClick += go => { if (EventOnDropLevelClick != null) EventOnDropLevelClick(index); };
        }
        for (int i = 0; i < levels.Count; i++)
        {
            _levels[i].GetComponent<UILabel>().text = levels[i];
        }
    }
}
