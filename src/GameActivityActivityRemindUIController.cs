using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using UnityEngine;

/// <summary>
/// The list of open activities to remind of: one row per activity with a go button that reports
/// the row's place in the list. A row's name is the StringTable's GameActivityUI_Remind row for its function.
/// </summary>
public class GameActivityActivityRemindUIController : UIControllerBase
{
    [AutoBind] public UIButton RowTemplate;

    public event Action<int> EventOnGoButtonClick;

    private List<UIButton> _rows = new List<UIButton>();

    public override void ClearContext()
    {
        EventOnGoButtonClick = null;
    }

    public void UpdateRemindActivityInfo(List<ActivityRemindInfoAck.RemindItem> items)
    {
        items = items ?? new List<ActivityRemindInfoAck.RemindItem>();
        int old = _rows.Count;
        UIViewHelper.Fill(RowTemplate, _rows, items.Count);
        for (int i = 0; i < items.Count; i++)
        {
            string name = ((UIFunctionType)items[i].FunctionType).ToString();
            _rows[i].transform.Find("Label").GetComponent<UILabel>().text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_Remind" + name, name).Value;
        }
        for (int i = old; i < _rows.Count; i++)
        {
            int index = i;
            UIEventListener.Get(_rows[i].gameObject).onClick += go => EventOnGoButtonClick?.Invoke(index);
        }
    }
}
