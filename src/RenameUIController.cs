/*
 * A name dialog that only reports clicks: Awake binds its three buttons to private handlers, which
 * raise the matching events, and ClearContext drops those subscribers. Confirm passes the input
 * trimmed of outer whitespace. SetMode empties the input and hides the close button only for
 * "UserGuide", and SetRandomName just shows a name the caller supplies.
 */
using System;
using UnityEngine;

/// <summary>
/// The name change dialog, which offers a random name. In "Normal" mode it can be closed; in
/// "UserGuide" mode (naming a new player) it cannot.
/// </summary>
public class RenameUIController : UIControllerBase
{
    [AutoBind]
    public UIInput NameInput;
    [AutoBind]
    public UIButton ConfirmButton;
    [AutoBind]
    public UIButton CloseButton;
    [AutoBind]
    public UIButton RandomReNameButton;

    public event Action<string> EventOnConfirmButtonClick;
    public event Action EventOnCloseButtonClick;
    public event Action EventOnRandomReNameButtonClick;

    /// <summary>
    /// Any string is kept as given; only "UserGuide" changes what SetMode shows.
    /// </summary>
    private string _mode = "Normal";

    void Awake()
    {
        UIEventListener.Get(ConfirmButton.gameObject).onClick += OnConfirmButtonClick;
        UIEventListener.Get(CloseButton.gameObject).onClick += OnCloseButtonClick;
        UIEventListener.Get(RandomReNameButton.gameObject).onClick += OnRandomReNameButtonClick;
    }

    /// <summary>
    /// Only the subscribers are dropped; the listeners added in Awake stay, so clicks raise nothing
    /// until handlers subscribe again.
    /// </summary>
    public override void ClearContext()
    {
        EventOnConfirmButtonClick = null;
        EventOnCloseButtonClick = null;
        EventOnRandomReNameButtonClick = null;
    }

    public void SetMode(string mode)
    {
        _mode = mode;
        NameInput.value = string.Empty;
        bool isUserGuide = mode == "UserGuide";
        CloseButton.gameObject.SetActive(!isUserGuide);
    }

    public string GetMode()
    {
        return _mode;
    }

    public void SetRandomName(string name)
    {
        NameInput.value = name;
    }

    private void OnConfirmButtonClick(GameObject go)
    {
        if (EventOnConfirmButtonClick != null)
        {
            // Trim drops leading and trailing whitespace, so "  abc  " arrives as "abc" and a
            // blank input as an empty string.
            EventOnConfirmButtonClick(NameInput.value.Trim());
        }
    }

    private void OnCloseButtonClick(GameObject go)
    {
        if (EventOnCloseButtonClick != null)
        {
            EventOnCloseButtonClick();
        }
    }

    private void OnRandomReNameButtonClick(GameObject go)
    {
        if (EventOnRandomReNameButtonClick != null)
        {
            EventOnRandomReNameButtonClick();
        }
    }
}
