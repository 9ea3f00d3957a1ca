/*
 * Drives a small entry panel for the mystery merchant. Awake hooks up the close and enter buttons,
 * whose clicks are passed to subscribers through two events. UpdateShowCard puts up to four card
 * pictures into the fixed sprite slots, and ClearContext removes the subscribers before the base
 * reset.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Core;

public class GameActivityMysteryBussinessmanIntoUIController : UIControllerBase
{
    [AutoBind]
    public UIButton CloseButton;
    [AutoBind]
    public UIButton IntoButton;
    [AutoBind]
    public UISprite CardSprite01;
    [AutoBind]
    public UISprite CardSprite02;
    [AutoBind]
    public UISprite CardSprite03;
    [AutoBind]
    public UISprite CardSprite04;

    private List<UISprite> cardSpriteList;
    /// <summary>
    /// Built on first access from the four bound sprites; position i here matches card ID i in
    /// UpdateShowCard.
    /// </summary>
    public List<UISprite> CardSpriteList
    {
        get
        {
            if (cardSpriteList == null)
            {
                cardSpriteList = new List<UISprite>()
                { 
                    CardSprite01,
                    CardSprite02,
                    CardSprite03,
                    CardSprite04
                };
            }
            return cardSpriteList;
        }
    }

    [UnityEngine.HideInInspector]
    public event System.Action EventOnCloseButtonClick;

    [UnityEngine.HideInInspector]
    public event System.Action EventOnIntoButtonClick;

    public void Awake()
    {
        UIEventListener.Get(CloseButton.gameObject).onClick += OnCloseButtonClick;
        UIEventListener.Get(IntoButton.gameObject).onClick += OnIntoButtonClick;
    }

    public override void ClearContext()
    {
        EventOnCloseButtonClick = null;
        EventOnIntoButtonClick = null;
        base.ClearContext();
    }

    internal void UpdateShowCard(List<int> list, Dictionary<string, SpriteInfo> _spriteDict)
    {
        // Stops at the shorter of the two lists, so extra card IDs are ignored and slots without
        // an ID keep their old picture.
        for (int i = 0; i < list.Count && i < CardSpriteList.Count; i++)
        {
            string spriteName = null;
            string atlasPrefabPath = null;
            // A null sprite name means the lookup failed. That slot is left as it was and an error
            // is logged.
            PlayerContext.GetDetailIconPicFromCardID(list[i], out spriteName, out atlasPrefabPath);
            if (spriteName != null)
            {
                // The dictionary must already hold this sprite name, since the indexer throws
                // KeyNotFoundException for a missing key.
                var info = _spriteDict[spriteName];
                CardSpriteList[i].atlas = info.atlas;
                CardSpriteList[i].spriteName = info.spriteName;
            }
            else
            {
                UnityEngine.Debug.LogError("GameActivityMysteryBussinessmanIntoUIController::UpdateShowCard GetDetailIconPicFromCardID Fail");
            }
        }
    }

    private void OnCloseButtonClick(UnityEngine.GameObject go)
    {
        if (EventOnCloseButtonClick != null)
        {
            EventOnCloseButtonClick();
        }
    }

    private void OnIntoButtonClick(UnityEngine.GameObject go)
    {
        if (EventOnIntoButtonClick != null)
        {
            EventOnIntoButtonClick();
        }
    }
}
