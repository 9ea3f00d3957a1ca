/*
 * Shows a list of strings as labels cloned from a template label and stacked downward from it.
 * Clones persist across calls: existing ones are reused by index, new ones are created only when
 * the list grows, and any past the list's end are hidden.
 */
using Quaterex.ProjectM.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

public class InfoListUIController : UIControllerBase
{
    [AutoBind]
    public UILabel InfoItemSource;
    [AutoBind]
    public UIButton CloseButton;

    public int distanceBetweenItems;

    private List<UILabel> _infoUIItemList = new List<UILabel>();

    [HideInInspector]
    public event Action eventOnCloseButtonClick;

    private void Awake()
    {
        UIEventListener.Get(CloseButton.gameObject).onClick += OnCloseButtonClick;
    }

    public override void ClearContext()
    {
        eventOnCloseButtonClick = null;
    }

    public void UpdateInfoItems(List<string> infoList)
    {
        // The template is active while cloning so new clones start active, and it is hidden again
        // once all are placed.
        InfoItemSource.gameObject.SetActive(true);

        for (int i = 0; i < infoList.Count; i++)
        {
            if (i < _infoUIItemList.Count)
            {
                _infoUIItemList[i].gameObject.SetActive(true);
                _infoUIItemList[i].text = infoList[i];
            }
            else
            {
                GameObject obj = Instantiate(InfoItemSource.gameObject) as GameObject;
                var infoItem = obj.GetComponent<UILabel>();
                infoItem.text = infoList[i];

                // The offset grows with the index. With distanceBetweenItems 10 and height 30,
                // item 2 sits 80 units below the template, and item 0 sits on the template's spot.
                int dis = distanceBetweenItems * i + infoItem.height * i;
                obj.transform.parent = InfoItemSource.transform.parent;
                obj.transform.localScale = InfoItemSource.transform.localScale;
                obj.transform.localRotation = InfoItemSource.transform.localRotation;
                obj.transform.localPosition = InfoItemSource.transform.localPosition - new Vector3(0, dis, 0);

                _infoUIItemList.Add(infoItem);
            }
        }

        InfoItemSource.gameObject.SetActive(false);


        // Extra labels from a longer earlier list are hidden, not destroyed.
        for (int i = infoList.Count; i < _infoUIItemList.Count; i++)
        {
            _infoUIItemList[i].gameObject.SetActive(false);
        }
    }

    private void OnCloseButtonClick(GameObject go)
    {
        if (eventOnCloseButtonClick != null)
        {
            eventOnCloseButtonClick();
        }
    }
}
