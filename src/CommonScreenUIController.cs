using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The view of the small screens: a column of text lines, a column of clickable rows (copies of the
/// ItemButton template, each named by the task), a close and a confirm button.
/// </summary>
public class CommonScreenUIController : UIControllerBase
{
    [AutoBind]
    public UILabel ContentLabel;
    [AutoBind]
    public UIButton CloseButton;
    [AutoBind]
    public UIButton ConfirmButton;
    [AutoBind]
    public UIButton ItemButton;

    private List<UIButton> _itemButtons = new List<UIButton>();

    public event Action EventOnCloseButtonClick;
    public event Action EventOnConfirmButtonClick;
    public event Action<int> EventOnItemButtonClick;

    private void Awake()
    {
        UIEventListener.Get(CloseButton.gameObject).onClick += OnCloseButtonClick;
        UIEventListener.Get(ConfirmButton.gameObject).onClick += OnConfirmButtonClick;
        ItemButton.gameObject.SetActive(false);
    }

    public override void ClearContext()
    {
        EventOnCloseButtonClick = null;
        EventOnConfirmButtonClick = null;
        EventOnItemButtonClick = null;
    }

    public void ShowLines(List<string> lines)
    {
        ContentLabel.text = string.Join("\n", lines.ToArray());
    }

    /// <summary>
    /// One row per item: the key names the row, the value is its text; a click reports the row's index.
    /// </summary>
    public void ShowItemButtons(List<KeyValuePair<string, string>> items)
    {
        int made = _itemButtons.Count;
        UIViewHelper.Fill(ItemButton, _itemButtons, items.Count);
        for (int i = made; i < _itemButtons.Count; i++)
        {
            int index = i;
            UIEventListener.Get(_itemButtons[i].gameObject).onClick += go =>
            {
                if (EventOnItemButtonClick != null)
                {
                    EventOnItemButtonClick(index);
                }
            };
        }
        for (int i = 0; i < items.Count; i++)
        {
            _itemButtons[i].name = items[i].Key;
            _itemButtons[i].GetComponent<UILabel>().text = items[i].Value;
        }
    }

    private void OnCloseButtonClick(GameObject go)
    {
        if (EventOnCloseButtonClick != null)
        {
            EventOnCloseButtonClick();
        }
    }

    private void OnConfirmButtonClick(GameObject go)
    {
        if (EventOnConfirmButtonClick != null)
        {
            EventOnConfirmButtonClick();
        }
    }
}
