/*
 * Controls one activity tab. The selected flag toggles the highlight background, the title is read
 * and written directly on the label, and the new-event tag can be shown or hidden.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;
using UnityEngine;

/// <summary>
/// Game activity tab item.
/// </summary>
public class GameActivityTabItemController : MonoBehaviour
{
    [AutoBind("Label")]
    public UILabel labelTabTitle;

    [AutoBind("SelectedBG")]
    public UISprite selectedBG;

    [AutoBind("NewEventTag")]
    public GameObject newEventTag;

    bool mIsSelected;
    public bool IsSelected
    {
        get { return mIsSelected; }
        set
        {
            mIsSelected = value;
            NGUITools.SetActive(selectedBG.gameObject, mIsSelected);
        }
    }

    public string TabText
    {
        get { return labelTabTitle.text; }
        set { labelTabTitle.text = value; }
    }

    public void ShowNewEventTag(bool show)
    {
        NGUITools.SetActive(newEventTag, show);
        // When shown, the tag's TweenScale restarts from the beginning, so the tag must carry a
        // TweenScale component.
        if (show)
        {
            TweenScale scale = newEventTag.GetComponent<TweenScale>();
            scale.ResetToBeginning();
            scale.enabled = true;
        }
    }
}
