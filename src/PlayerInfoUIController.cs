/*
 * Shows the player's head, name, level, experience, VIP level, both kinds of money, and energy and
 * strength with their countdowns. Each setter turns one value into the text of one label. The four
 * buttons are wired once in Awake and only raise events, and ClearContext drops their listeners.
 */
using System;
using Quaterex.ProjectM.Core;
using UnityEngine;

/// <summary>
/// The player info panel: head picture, name, level, experience, VIP level, money, and energy and
/// strength with the countdowns to the next point and to full.
/// </summary>
public class PlayerInfoUIController : UIControllerBase
{
    [AutoBind]
    public UISprite CharacterHeadSprite;
    [AutoBind]
    public UILabel NameValueLabel;
    [AutoBind]
    public UILabel LevelValueLabel;
    [AutoBind]
    public UILabel EXPValueLabel;
    [AutoBind]
    public UILabel VipValueLabel;
    [AutoBind]
    public UILabel MoneyValueLabel;
    [AutoBind]
    public UILabel GoldValueLabel;
    [AutoBind]
    public UILabel EnergyValueLabel;
    [AutoBind]
    public UILabel EnergyNextIncTimeLabel;
    [AutoBind]
    public UILabel EnergyFullTimeLabel;
    [AutoBind]
    public UILabel StrengthValueLabel;
    [AutoBind]
    public UILabel StrengthNextIncTimeLabel;
    [AutoBind]
    public UILabel StrengthFullTimeLabel;
    [AutoBind]
    public UIButton CloseButton;
    [AutoBind]
    public UIButton GalleryButton;
    [AutoBind]
    public UIButton NameChangeButton;
    [AutoBind]
    public UIButton PrivilegeButton;

    public event Action EventOnCloseButtonClick;
    public event Action EventOnGalleryButtonClick;
    public event Action EventOnNameChangeButtonClick;
    public event Action EventOnPrivilegeButtonClick;

    void Awake()
    {
        // Each handler checks its event for null, so a click with no listener does nothing.
        UIEventListener.Get(CloseButton.gameObject).onClick += OnCloseButtonClick;
        UIEventListener.Get(GalleryButton.gameObject).onClick += OnGalleryButtonClick;
        UIEventListener.Get(NameChangeButton.gameObject).onClick += OnNameChangeButtonClick;
        UIEventListener.Get(PrivilegeButton.gameObject).onClick += OnPrivilegeButtonClick;
    }

    public override void ClearContext()
    {
        // Clearing every listener keeps a reused panel from calling its previous owner.
        EventOnCloseButtonClick = null;
        EventOnGalleryButtonClick = null;
        EventOnNameChangeButtonClick = null;
        EventOnPrivilegeButtonClick = null;
    }

    public void SetCharacterHead(SpriteInfo sprite)
    {
        // The atlas is set before the name so that the sprite is looked up in the new atlas.
        CharacterHeadSprite.atlas = sprite.atlas;
        CharacterHeadSprite.spriteName = sprite.spriteName;
    }

    public void SetNameValueLabel(string name)
    {
        NameValueLabel.text = name;
    }

    public void SetLevelValueLabel(int level)
    {
        LevelValueLabel.text = level.ToString();
    }

    public void SetEXPValueLabel(int exp, int levelUpExp)
    {
        // Shown as current over needed, e.g. 120 and 500 give "120/500"; the same pattern is used
        // for energy and strength.
        EXPValueLabel.text = string.Format("{0}/{1}", exp, levelUpExp);
    }

    public void SetVipValueLabel(int vipLevel)
    {
        VipValueLabel.text = vipLevel.ToString();
    }

    public void SetMoneyValueLabel(int gameMoney)
    {
        MoneyValueLabel.text = gameMoney.ToString();
    }

    public void SetGoldValueLabel(int goldMoney)
    {
        GoldValueLabel.text = goldMoney.ToString();
    }

    public void SetEnergyValueLabel(int energy, int energyMax)
    {
        EnergyValueLabel.text = string.Format("{0}/{1}", energy, energyMax);
    }

    /// <summary>The countdowns come as times of day: 00:04:30 is four and a half minutes left.</summary>
    public void SetEnergyNextIncTime(DateTime countdown)
    {
        // The format shows only the time-of-day part with a 24-hour clock, so any whole days in
        // the value are dropped and a countdown of 25 hours shows as 01:00:00.
        EnergyNextIncTimeLabel.text = countdown.ToString("HH:mm:ss");
    }

    public void SetEnergyFullTimeLabel(DateTime countdown)
    {
        EnergyFullTimeLabel.text = countdown.ToString("HH:mm:ss");
    }

    public void SetStrengthValueLabel(int strength, int strengthMax)
    {
        // strengthMax is only shown here and is not checked against strength.
        StrengthValueLabel.text = string.Format("{0}/{1}", strength, strengthMax);
    }

    public void SetStrengthNextIncTimeLabel(DateTime countdown)
    {
        // Same format as the energy countdowns, so a value past a full day wraps the same way.
        StrengthNextIncTimeLabel.text = countdown.ToString("HH:mm:ss");
    }

    public void SetStrengthFullTimeLabel(DateTime countdown)
    {
        StrengthFullTimeLabel.text = countdown.ToString("HH:mm:ss");
    }

    private void OnCloseButtonClick(GameObject go)
    {
        if (EventOnCloseButtonClick != null)
        {
            EventOnCloseButtonClick();
        }
    }

    private void OnGalleryButtonClick(GameObject go)
    {
        if (EventOnGalleryButtonClick != null)
        {
            EventOnGalleryButtonClick();
        }
    }

    private void OnNameChangeButtonClick(GameObject go)
    {
        if (EventOnNameChangeButtonClick != null)
        {
            EventOnNameChangeButtonClick();
        }
    }

    private void OnPrivilegeButtonClick(GameObject go)
    {
        if (EventOnPrivilegeButtonClick != null)
        {
            EventOnPrivilegeButtonClick();
        }
    }
}
