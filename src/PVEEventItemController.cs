using System;
using Quaterex.ProjectM.Config;
using UnityEngine;

/// <summary>
/// One event of the events screen: its picture, locked or open, selected or not, and the time left
/// for a timed event; a click hands the item over.
/// </summary>
public class PVEEventItemController : UIControllerBase
{
    [AutoBind]
    public UISprite EventSprite;
    [AutoBind]
    public GameObject LockedRoot;
    [AutoBind]
    public GameObject SelectedRoot;
    [AutoBind]
    public UILabel TimeLabel;
    [AutoBind]
    public PlayTweenEffect ClickEffect;

    public event Action<PVEEventItemController> eventOnPVEEventItemClick;

    public UIFunctionType PVEEventType { get; private set; }
    public bool IsLocked { get; private set; }

    void Awake()
    {
        UIEventListener.Get(EventSprite.gameObject).onClick += OnEventSpriteClick;
    }

    public override void ClearContext()
    {
        eventOnPVEEventItemClick = null;
    }

    /// <summary>The picture is named after the event's function, e.g. "PVEEvent_YungongJuqi"; a null time hides the time line.</summary>
    public void SetEvent(UIFunctionType type, bool isLocked, string timeText)
    {
        PVEEventType = type;
        IsLocked = isLocked;
        EventSprite.spriteName = "PVEEvent_" + type;
        LockedRoot.SetActive(isLocked);
        TimeLabel.gameObject.SetActive(timeText != null);
        TimeLabel.text = timeText;
        SetSelected(false);
    }

    public void SetSelected(bool selected)
    {
        SelectedRoot.SetActive(selected);
    }

    public void PlayClickEffect()
    {
        ClickEffect.RePlay();
    }

    private void OnEventSpriteClick(GameObject go)
    {
        if (eventOnPVEEventItemClick != null)
        {
            eventOnPVEEventItemClick(this);
        }
    }
}
