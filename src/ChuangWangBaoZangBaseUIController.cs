/*
 * Drives a shared PVE level-selection screen with two tabs, four level slots, four drop-item
 * slots, a challenge count, a level description and a sweep panel. Owners subscribe to the five
 * public events, then fill the screen through SetPveLevels, SetDropItems, SetRemainChallengeCount
 * and the tab setters. Awake routes each button's click into the matching event. Every method that
 * touches the slots builds a four-element array from the fields, so index i always means
 * levelSelect_i or BonusItem_i. ClearContext drops every subscriber here and in all child
 * controllers, while ClearDynamicState only resets selection, drop items and description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaterex;
using Quaterex.ProjectM;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using UnityEngine;

/// <summary>
/// 《创世宝藏》副本控制器、《剧闲庄》副本控制器共用UI默认基类
/// </summary>
class ChuangWangBaoZangBaseUIController : UIControllerBase
{
    /// <summary>
    /// Each event is raised with no arguments when its button is clicked. The handlers at the
    /// bottom check for null first, because raising an event that has no subscribers would throw.
    /// </summary>
    [HideInInspector]
    public event System.Action eventOnPveEventTabClick;
    [HideInInspector]
    public event System.Action eventOnPveMoneyTabClick;
    [HideInInspector]
    public event System.Action eventOnMainUIButtonClick;
    [HideInInspector]
    public event System.Action eventOnReturnButtonClick;
    [HideInInspector]
    public event System.Action eventOnPlayButtonClick;

    /// <summary>
    /// Each tab exists in a selected and an unselected variant. Awake adds click listeners only to
    /// the unselected ones, so clicking the tab that is already shown as selected raises nothing.
    /// </summary>
    [AutoBindAttribute("PVEEventTab")]
    public UIButton pveEventTabButton;
    [AutoBindAttribute("UnselectedPVEEventTab")]
    public UIButton unselectedPveEventTabButton;
    [AutoBindAttribute("PVEMoneyTab")]
    public UIButton pveMoneyTabButton;
    [AutoBindAttribute("UnselectedPVEMoneyTab")]
    public UIButton unselectedPveMoneyTabButton;

    [AutoBindAttribute("MainUIButton")]
    public UIButton mainUIButton;
    [AutoBindAttribute("ReturnButton")]
    public UIButton returnButton;
    [AutoBindAttribute("PlayButton")]
    public UIButton playButton;

    /// <summary>
    /// The four level slots. Their order sets slot index 0 to 3 in every method below and the
    /// search order of GetDefaultSelectedLevel.
    /// </summary>
    [AutoBindAttribute("LevelSelect0")]
    public ChuangWangBaoZangLevelItemController levelSelect_0;
    [AutoBindAttribute("LevelSelect1")]
    public ChuangWangBaoZangLevelItemController levelSelect_1;
    [AutoBindAttribute("LevelSelect2")]
    public ChuangWangBaoZangLevelItemController levelSelect_2;
    [AutoBindAttribute("LevelSelect3")]
    public ChuangWangBaoZangLevelItemController levelSelect_3;

    /// <summary>
    /// The four drop-item slots, which SetDropItems fills in order.
    /// </summary>
    [AutoBindAttribute("BonusItem0")]
    public PveInstanceLevelsBonusItemController BonusItem_0;
    [AutoBindAttribute("BonusItem1")]
    public PveInstanceLevelsBonusItemController BonusItem_1;
    [AutoBindAttribute("BonusItem2")]
    public PveInstanceLevelsBonusItemController BonusItem_2;
    [AutoBindAttribute("BonusItem3")]
    public PveInstanceLevelsBonusItemController BonusItem_3;

    [AutoBindAttribute("ChallengeCountValueLabel")]
    public UILabel challengeCountValueLabel;
    [AutoBindAttribute("LevelDescLabel")]
    public UILabel levelDescLabel;

    /// <summary>
    /// The tab setters swap these: expBackground goes with the event tab and moneyBackground with
    /// the money tab.
    /// </summary>
    [AutoBindAttribute("BackGround01")]
    public UISprite moneyBackground;
    [AutoBindAttribute("BackGround02")]
    public UISprite expBackground;

    [AutoBindAttribute("Sweep")]
    public JuXianZhuangLevelActionUIController Sweep;

    /// <summary>
    /// UIEventListener.Get returns the listener on the button's GameObject, adding one if needed.
    /// These handlers stay attached for the object's lifetime and ClearContext does not remove
    /// them, so clicks after a clear still arrive but find no subscribers.
    /// </summary>
    void Awake()
    {
        UIEventListener.Get(unselectedPveEventTabButton.gameObject).onClick += OnPveEventTabClick;
        UIEventListener.Get(unselectedPveMoneyTabButton.gameObject).onClick += OnPveMoneyTabClick;
        UIEventListener.Get(mainUIButton.gameObject).onClick += OnMainUIButtonClick;
        UIEventListener.Get(returnButton.gameObject).onClick += OnReturnButtonClick;
        UIEventListener.Get(playButton.gameObject).onClick += OnPlayButtonClick;
    }

    /// <summary>
    /// Resets this controller for reuse. It nulls the five events, then cascades ClearContext to
    /// all four bonus items, all four level items and the sweep panel so that none keeps a handler
    /// from the previous owner. Every slot field must be bound, since each is called without a null
    /// check.
    /// </summary>
    public override void ClearContext()
    {
        eventOnPlayButtonClick = null;
        eventOnMainUIButtonClick = null;
        eventOnPveEventTabClick = null;
        eventOnPveMoneyTabClick = null;
        eventOnReturnButtonClick = null;

        PveInstanceLevelsBonusItemController[] itemList = new PveInstanceLevelsBonusItemController[] 
        {
            BonusItem_0,
            BonusItem_1,
            BonusItem_2,
            BonusItem_3,
        };

        ChuangWangBaoZangLevelItemController[] levelList = new ChuangWangBaoZangLevelItemController[] 
        {
            levelSelect_0,
            levelSelect_1,
            levelSelect_2,
            levelSelect_3,
        };
        
        foreach (PveInstanceLevelsBonusItemController item in itemList)
        {
            item.ClearContext();
        }
        foreach (ChuangWangBaoZangLevelItemController item in levelList)
        {
            item.ClearContext();
        }

        Sweep.ClearContext();
    }

    /// <summary>
    /// Resets only what changes while the screen is in use. Every level slot is deselected but
    /// keeps its validity, lock and level data, every bonus slot is hidden, and the description is
    /// emptied. Event subscriptions are left as they are.
    /// </summary>
    public void ClearDynamicState()
    {
        ChuangWangBaoZangLevelItemController[] levelList = new ChuangWangBaoZangLevelItemController[] 
        {
            levelSelect_0,
            levelSelect_1,
            levelSelect_2,
            levelSelect_3,
        };

        PveInstanceLevelsBonusItemController[] itemList = new PveInstanceLevelsBonusItemController[] 
        {
            BonusItem_0,
            BonusItem_1,
            BonusItem_2,
            BonusItem_3,
        };

        foreach (ChuangWangBaoZangLevelItemController item in levelList)
        {
            item.SetSelectedState(false);
        }

        foreach (PveInstanceLevelsBonusItemController item in itemList)
        {
            item.SetValid(false);
        }

        SetLevelDescription(string.Empty);
    }

    /// <summary>
    /// Shows the event tab as selected, the money tab in its clickable unselected variant, and the
    /// exp background. SetPveMoneyTabSelected sets the exact opposite on the same six objects.
    /// </summary>
    public void SetPveEventTabSelected()
    {
        pveEventTabButton.gameObject.SetActive(true);
        pveMoneyTabButton.gameObject.SetActive(false);
        unselectedPveEventTabButton.gameObject.SetActive(false);
        unselectedPveMoneyTabButton.gameObject.SetActive(true);
        expBackground.gameObject.SetActive(true);
        moneyBackground.gameObject.SetActive(false);

        // 设置按钮和背景
    }

    public void SetRemainChallengeCount(int count)
    {
        challengeCountValueLabel.text = count.ToString();
    }

    /// <summary>
    /// Only shows the sweep panel; no method in this class hides it again.
    /// </summary>
    public void SetSweepEnable()
    {
        Sweep.gameObject.SetActive(true);
    }

    public void SetPveMoneyTabSelected()
    {
        pveEventTabButton.gameObject.SetActive(false);
        pveMoneyTabButton.gameObject.SetActive(true);
        unselectedPveEventTabButton.gameObject.SetActive(true);
        unselectedPveMoneyTabButton.gameObject.SetActive(false);
        expBackground.gameObject.SetActive(false);
        moneyBackground.gameObject.SetActive(true);
    }

    public void SetLevelDescription(string desc)
    {
        levelDescLabel.text = desc;
    }

    /// <summary>
    /// The three lists are parallel, so index i of each describes slot i.
    /// </summary>
    public void SetPveLevels(List<ConfPveLevelInfo> levelList, List<bool> isLockedList, List<int> needBjLevelList)
    {
        ChuangWangBaoZangLevelItemController[] controllerArray = new ChuangWangBaoZangLevelItemController[] 
        {
            levelSelect_0,
            levelSelect_1,
            levelSelect_2,
            levelSelect_3,
        };
        // At most four levels can be shown. For example, 6 levels give validCount 4 and the last
        // two are ignored, while 2 levels give validCount 2 and slots 2 and 3 stay hidden.
        // isLockedList and needBjLevelList are read up to validCount, so each needs at least that
        // many entries.
        int validCount = Math.Min(controllerArray.Length, levelList.Count);
        // All slots are hidden first, so a slot left visible by an earlier, longer list does not
        // stay on screen.
        foreach (ChuangWangBaoZangLevelItemController controller in controllerArray)
        {
            controller.SetValid(false);
        }

        for(int i = 0; i < validCount; ++i)
        {
            controllerArray[i].SetValid(true);
            controllerArray[i].SetLevelName(levelList[i].Name);
            // GetDefaultSelectedLevel checks the lock state set here.
            controllerArray[i].SetLockState(isLockedList[i]);
            controllerArray[i].SetPveLevelInfo(levelList[i]);
            controllerArray[i].SetNeedLevel(needBjLevelList[i]);
        }
    }

    public void SetDropItems(List<string> itemNameList, List<SpriteInfo> itemSpriteList, List<bool> itemIsFragmentList)
    {
        PveInstanceLevelsBonusItemController[] controllerArray = new PveInstanceLevelsBonusItemController[] 
        {
            BonusItem_0,
            BonusItem_1,
            BonusItem_2,
            BonusItem_3,
        };

        // Uses the same clamp as SetPveLevels, driven by itemNameList. itemSpriteList and
        // itemIsFragmentList must be at least as long as the shown count. An empty name list
        // leaves all four slots hidden.
        int validCount = Math.Min(controllerArray.Length, itemNameList.Count);
        foreach (PveInstanceLevelsBonusItemController controller in controllerArray)
        {
            controller.SetValid(false);
        }

        for (int i = 0; i < validCount; ++i)
        {
            controllerArray[i].SetValid(true);
            controllerArray[i].SetItem(itemNameList[i], itemSpriteList[i], itemIsFragmentList[i]);
        }
    }

    /// <summary>
    /// Each slot replaces its handler rather than adding to it, so repeated registration keeps only
    /// the latest action. The action receives the slot controller that was clicked.
    /// </summary>
    public void RegPveLevelItemClickEvent(System.Action<ChuangWangBaoZangLevelItemController> action)
    {
        ChuangWangBaoZangLevelItemController[] controllerArray = new ChuangWangBaoZangLevelItemController[] 
        {
            levelSelect_0,
            levelSelect_1,
            levelSelect_2,
            levelSelect_3,
        };

        foreach (ChuangWangBaoZangLevelItemController controller in controllerArray)
        {
            controller.SetChuangWangBaoZangItemClickEvent(action);
        }
    }

    /// <summary>
    /// Returns the first slot, in order 0 to 3, that is both shown and unlocked, or null if there
    /// is none. For example, if slot 0 is locked and slot 1 is valid and unlocked, the result is
    /// slot 1. A hidden slot may still carry an old IsLocked value, which is why IsValid is checked
    /// as well.
    /// </summary>
    public ChuangWangBaoZangLevelItemController GetDefaultSelectedLevel()
    {
        ChuangWangBaoZangLevelItemController[] controllerArray = new ChuangWangBaoZangLevelItemController[] 
        {
            levelSelect_0,
            levelSelect_1,
            levelSelect_2,
            levelSelect_3,
        };

        foreach (ChuangWangBaoZangLevelItemController controller in controllerArray)
        {
            if (controller.IsLocked == false && controller.IsValid == true)
            {
                return controller;
            }
        }

        return null;
    }

    #region 按钮点击响应

    /// <summary>
    /// Each handler ignores the clicked GameObject and only forwards to its event. The null check
    /// covers the case where nothing is subscribed.
    /// </summary>
    void OnPveEventTabClick(GameObject go)
    {
        if(null != eventOnPveEventTabClick)
        {
            eventOnPveEventTabClick();
        }
    }

    void OnPveMoneyTabClick(GameObject go)
    {
        if (null != eventOnPveMoneyTabClick)
        {
            eventOnPveMoneyTabClick();
        }
    }

    void OnMainUIButtonClick(GameObject go)
    {
        if (null != eventOnMainUIButtonClick)
        {
            eventOnMainUIButtonClick();
        }
    }

    void OnReturnButtonClick(GameObject go)
    {
        if (null != eventOnReturnButtonClick)
        {
            eventOnReturnButtonClick();
        }
    }

    void OnPlayButtonClick(GameObject go)
    {
        if (null != eventOnPlayButtonClick)
        {
            eventOnPlayButtonClick();
        }
    }
    #endregion
}
