/*
 * Lists PvP records as buttons cloned from a template, each showing a line the caller formats, and
 * reports which record was clicked or that the close button was pressed. UpdateRecordList keeps
 * the record list, resizes the rows with UIViewHelper.Fill, writes each row's InfoLabel and
 * subscribes only the rows it has just added.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.ClientLogicData;

/// <summary>
/// The PvP records: one row per record (a click replays it) and a close button.
/// </summary>
public class PvpArenaRelplayListUIController : UIControllerBase
{
    [AutoBind] public UIButton RecordItemTemplate;
    [AutoBind] public UIButton CloseButton;

    public event Action<ClientPVPRecordInfo> EventOnRecordItemClick;
    public event Action EventOnCloseButtonClick;

    private List<UIButton> _items = new List<UIButton>();
    private List<ClientPVPRecordInfo> _records = new List<ClientPVPRecordInfo>();

    private void Awake()
    {
        UIEventListener.Get(CloseButton.gameObject).onClick += go => EventOnCloseButtonClick?.Invoke();
    }

    public override void ClearContext()
    {
        EventOnRecordItemClick = null;
        EventOnCloseButtonClick = null;
    }

    public void UpdateRecordList(List<ClientPVPRecordInfo> records, Func<ClientPVPRecordInfo, string> line)
    {
        // Rows look up their record here by index when clicked, so after a new list a reused row
        // reports whatever record now sits at its index.
        _records = records;
        int old = _items.Count;
        UIViewHelper.Fill(RecordItemTemplate, _items, records.Count);
        for (int i = 0; i < records.Count; i++)
        {
            _items[i].transform.Find("InfoLabel").GetComponent<UILabel>().text = line(records[i]);
        }
        // Rows kept from earlier calls already have one handler, so only new rows are subscribed.
        for (int i = old; i < _items.Count; i++)
        {
            // Each row gets its own copy, because a lambda capturing the loop variable would see
            // its final value.
            int index = i;
            UIEventListener.Get(_items[i].gameObject).onClick += go => EventOnRecordItemClick?.Invoke(_records[index]);
        }
    }
}
