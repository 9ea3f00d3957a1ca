/*
 * Shows one of two tutorial overlays, a text dialog or a touch hint from one point to another, and
 * records which one is up in currentGuideType. A click on the dialog raises EventOnGuideEnd.
 * Hiding either overlay is left to the caller through the matching Hide method.
 */
using System;
using UnityEngine;
using Quaterex.ProjectM.LogicData;

/// <summary>
/// The tutorial's layer: Xiaoman's dialogs (closed by a click) and the touch hints that point
/// from one place to another.
/// </summary>
public class UserGuideBattleUIController : UIControllerBase
{
    public enum GuideType
    {
        NONE,
        XIAOMAN,
        TOUCH,
    }

    public GameObject XiaomanDialog;
    [AutoBind("XiaomanDialog/XiaomanText")] public UILabel XiaomanText;
    public GameObject TouchGuide;
    [AutoBind("TouchGuide/TouchFrom")] public GameObject TouchFrom;
    [AutoBind("TouchGuide/TouchTo")] public GameObject TouchTo;

    public GuideType currentGuideType { get; private set; }
    public int xiaomanId { get; private set; }

    public event Action EventOnGuideEnd;

    void Awake()
    {
        UIEventListener.Get(XiaomanDialog).onClick = go => { if (EventOnGuideEnd != null) EventOnGuideEnd(); };
        XiaomanDialog.SetActive(false);
        TouchGuide.SetActive(false);
    }

    public void ShowXiaomanGuide(int id, Vector3 position)
    {
        currentGuideType = GuideType.XIAOMAN;
        xiaomanId = id;
        // The string key is UserGuideXiaoman_ followed by the id, and the same string is passed as
        // the second argument.
        XiaomanText.text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("UserGuideXiaoman_" + id, "UserGuideXiaoman_" + id).Value;
        XiaomanDialog.transform.localPosition = position;
        XiaomanDialog.SetActive(true);
    }

    public void HideXiaomanGuide()
    {
        XiaomanDialog.SetActive(false);
        // Sets the type back to NONE without checking which guide was current.
        currentGuideType = GuideType.NONE;
    }

    public void ShowTouchGuide(int guideId, Vector3 from, Vector3 to)
    {
        currentGuideType = GuideType.TOUCH;
        // Both points are local positions under TouchGuide.
        TouchFrom.transform.localPosition = from;
        TouchTo.transform.localPosition = to;
        TouchGuide.SetActive(true);
    }

    public void HideTouchGuide()
    {
        TouchGuide.SetActive(false);
        currentGuideType = GuideType.NONE;
    }

    public override void ClearContext()
    {
        EventOnGuideEnd = null;
    }
}
