/*
 * Shows one row per PVE instance, cloning rows from ChapterItemTemplate, and turns clicks on a row
 * or on the main button into events for the screen's owner. SetChapters sizes the rows to the
 * instance list through UIViewHelper.Fill, hands each row its instance, and forwards each row's
 * own click event through EventOnChapterItemClick. ClearContext drops the outside subscribers,
 * while the forwarding handlers on the rows stay in place.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.ClientLogicData;
using UnityEngine;

/// <summary>
/// The PVE chapters: one item per instance with its name, its stars and its lock.
/// </summary>
public class PveInstanceUIController : UIControllerBase
{
    [AutoBind] public PveInstanceChapterItemController ChapterItemTemplate;
    [AutoBind] public UIButton MainUIButton;

    public event Action<PveInstanceChapterItemController> EventOnChapterItemClick;
    public event Action EventOnMainUIButtonClick;

    private List<PveInstanceChapterItemController> _items = new List<PveInstanceChapterItemController>();

    void Awake()
    {
        UIEventListener.Get(MainUIButton.gameObject).onClick += go => EventOnMainUIButtonClick?.Invoke();
    }

    public override void ClearContext()
    {
        // The handlers wired in Awake and SetChapters stay attached and simply find no subscriber
        // through the null-conditional Invoke.
        EventOnChapterItemClick = null;
        EventOnMainUIButtonClick = null;
    }

    public void SetChapters(List<ClientPveInstanceInfo> instances)
    {
        // Rows below this count already forward their clicks from an earlier call.
        int old = _items.Count;
        UIViewHelper.Fill(ChapterItemTemplate, _items, instances.Count);
        for (int i = 0; i < instances.Count; i++)
        {
            _items[i].SetInstance(instances[i]);
        }
        // Only rows added by this call get a forwarding handler, so a row reused across calls
        // forwards its click once rather than once per call.
        for (int i = old; i < _items.Count; i++)
        {
            _items[i].EventOnItemClick += item => EventOnChapterItemClick?.Invoke(item);
        }
    }
}

public class PveInstanceChapterItemController : UIControllerBase
{
    [AutoBind] public UILabel NameLabel;
    [AutoBind] public UILabel StarLabel;
    [AutoBind] public GameObject LockedRoot;

    public ClientPveInstanceInfo Instance { get; private set; }
    public event Action<PveInstanceChapterItemController> EventOnItemClick;

    void Awake()
    {
        // The row passes itself, so a handler can read the row's Instance.
        UIEventListener.Get(gameObject).onClick += go => EventOnItemClick?.Invoke(this);
    }

    public void SetInstance(ClientPveInstanceInfo instance)
    {
        Instance = instance;
        NameLabel.text = instance.InstanceName;
        // Current stars over the maximum, for example "3/9".
        StarLabel.text = instance.TotalStarNumCurr + "/" + instance.TotalStarNumMax;
        LockedRoot.SetActive(instance.IsLock);
    }
}
