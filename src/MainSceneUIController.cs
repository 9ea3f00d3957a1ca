/*
 * Drives the main screen: setters write player figures into labels and the experience bar, and
 * each function button's click becomes a public event. Over the team's characters it keeps one
 * touch area and one reward button per screen position, cloned from hidden templates by
 * FillButtons and never destroyed, only hidden when fewer are needed. The positions given to
 * UpdateCharacterColliderAndRewardPositions are stored and reused by SetCharacterTalk for the talk
 * bubble and by ShowRewardButtons, which shows a slot's reward button only when its index is
 * within those positions and in the last reward index list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The main screen: the player's name, level, energy, strength, experience, fight power, VIP level
/// and money, the function buttons, the title announcement, the talk bubble and reward buttons over
/// the team's characters, and the gold and share panels.
/// </summary>
public class MainSceneUIController : UIControllerBase
{
    [AutoBind]
    public UILabel NameLabel;
    [AutoBind]
    public UILabel LevelLabel;
    [AutoBind]
    public UILabel EnergyLabel;
    [AutoBind]
    public UILabel StrengthLabel;
    [AutoBind]
    public UILabel ExpLabel;
    [AutoBind]
    public UIProgressBar ExpProgressBar;
    [AutoBind]
    public UILabel FightPowerLabel;
    [AutoBind]
    public UILabel VIPLevelLabel;
    [AutoBind]
    public UILabel GameMoneyLabel;
    [AutoBind]
    public UILabel GoldMoneyLabel;
    [AutoBind]
    public UILabel TitleAdvertiseLabel;
    [AutoBind]
    public GameObject CharacterTalkRoot;
    [AutoBind("CharacterTalkRoot/CharacterTalkLabel")]
    public UILabel CharacterTalkLabel;
    /// <summary>
    /// Templates for the per-character touch areas and reward buttons; Awake hides them and
    /// FillButtons clones them under the same parent.
    /// </summary>
    [AutoBind]
    public UIButton CharacterColliderSource;
    [AutoBind]
    public UIButton CharacterRewardButtonSource;

    [AutoBind]
    public UIButton PVEButton;
    [AutoBind]
    public UIButton SettingsButton;
    [AutoBind]
    public UIButton PlayerInfoButton;
    [AutoBind]
    public UIButton GoldMoneyButton;
    [AutoBind]
    public UIButton GameMoneyButton;
    [AutoBind]
    public UIButton PVPButton;
    [AutoBind]
    public UIButton PVEExButton;
    [AutoBind]
    public UIButton PackageButton;
    [AutoBind]
    public UIButton MallButton;
    [AutoBind]
    public UIButton MailButton;
    [AutoBind]
    public UIButton KongfuButton;
    [AutoBind]
    public UIButton ExplodeButton;
    [AutoBind]
    public UIButton EquipmentButton;
    [AutoBind]
    public UIButton DailyButton;
    [AutoBind]
    public UIButton CharacterButton;
    [AutoBind]
    public UIButton HandBookButton;
    [AutoBind]
    public UIButton ChatButton;
    [AutoBind]
    public UIButton GuildButton;
    [AutoBind]
    public UIButton OtherButton;
    [AutoBind]
    public UIButton FaceBookShareButton;
    [AutoBind]
    public UIButton ActivityButton;
    [AutoBind]
    public UIButton FormationButton;
    [AutoBind]
    public UIButton SignInyButton;
    [AutoBind]
    public UIButton FirstRechargeButton;
    [AutoBind]
    public UIButton ButtonAddEnergy;
    [AutoBind]
    public UIButton ButtonAddStrength;
    [AutoBind]
    public UIButton DaoChangButton;
    /// <summary>
    /// Bound to the same object as DaoChangButton, so SetDaoChangButtonState changes the button's
    /// own sprite.
    /// </summary>
    [AutoBind("DaoChangButton")]
    public UISprite DaoChangButtonSprite;

    [AutoBind("ChatButton/ChatButtonOpenBubble")]
    public PlayTweenEffect ChatButtonOpenBubble;
    /// <summary>
    /// Child panels whose events this controller clears along with its own in ClearContext.
    /// </summary>
    [AutoBind]
    public FaceBookShareUIController FaceBookShare;
    [AutoBind]
    public GameMoneySupplementUIController GameMoneySupplement;

    /// <summary>Seconds per character that an announcement stays on the title line.</summary>
    public float TitleAdvertiseSecondsPerChar = 0.25f;

    public event Action EventOnPVEButtonClick;
    public event Action EventOnSettingsButtonClick;
    public event Action EventOnPlayerInfoButtonClick;
    public event Action EventOnGoldMoneyButtonClick;
    public event Action EventOnGameMoneyButtonClick;
    public event Action EventOnPVPButtonClick;
    public event Action EventOnPVEExButtonClick;
    public event Action EventOnPackageButtonClick;
    public event Action EventOnMallButtonClick;
    public event Action EventOnMailButtonClick;
    public event Action EventOnKongfuButtonClick;
    public event Action EventOnExplodeButtonClick;
    public event Action EventOnEquipmentButtonClick;
    public event Action EventOnDailyButtonClick;
    public event Action EventOnCharacterButtonClick;
    public event Action EventOnHandBookButtonClick;
    public event Action EventOnChatButtonClick;
    public event Action EventOnGuildButtonClick;
    public event Action EventOnOtherButtonClick;
    public event Action EventOnFaceBookShareButtonClick;
    public event Action EventOnActivityButtonClick;
    public event Action EventOnFormationButtonClick;
    public event Action EventOnSignInyButtonClick;
    public event Action EventOnFirstRechargeButtonClick;
    public event Action EventOnButtonAddEnergy;
    public event Action EventOnButtonAddStrength;
    public event Action EventOnDaoChangButtonClick;
    /// <summary>
    /// Both report the index, in the array last passed to
    /// UpdateCharacterColliderAndRewardPositions, of the clicked touch area or reward button.
    /// </summary>
    public event Action<int> EventOnCharacterClick;
    public event Action<int> EventOnCharacterRewardButtonClick;

    /// <summary>
    /// Clones made by FillButtons; they only grow, and clones past the current count are hidden.
    /// </summary>
    private List<UIButton> _characterColliders = new List<UIButton>();
    private List<UIButton> _rewardButtons = new List<UIButton>();
    /// <summary>
    /// Starts empty so that SetCharacterTalk and ShowRewardButtons work before any positions have
    /// been given.
    /// </summary>
    private Vector3[] _characterPositions = new Vector3[0];
    /// <summary>
    /// Team slot indices whose reward button may show; starts empty, so no reward button shows
    /// until a list is given.
    /// </summary>
    private List<int> _rewardIndexList = new List<int>();

    void Awake()
    {
        // Each button is given a function that reads its event at the time it runs, so listeners
        // subscribed after Awake are returned too.
        OnClick(PVEButton, () => EventOnPVEButtonClick);
        OnClick(SettingsButton, () => EventOnSettingsButtonClick);
        OnClick(PlayerInfoButton, () => EventOnPlayerInfoButtonClick);
        OnClick(GoldMoneyButton, () => EventOnGoldMoneyButtonClick);
        OnClick(GameMoneyButton, () => EventOnGameMoneyButtonClick);
        OnClick(PVPButton, () => EventOnPVPButtonClick);
        OnClick(PVEExButton, () => EventOnPVEExButtonClick);
        OnClick(PackageButton, () => EventOnPackageButtonClick);
        OnClick(MallButton, () => EventOnMallButtonClick);
        OnClick(MailButton, () => EventOnMailButtonClick);
        OnClick(KongfuButton, () => EventOnKongfuButtonClick);
        OnClick(ExplodeButton, () => EventOnExplodeButtonClick);
        OnClick(EquipmentButton, () => EventOnEquipmentButtonClick);
        OnClick(DailyButton, () => EventOnDailyButtonClick);
        OnClick(CharacterButton, () => EventOnCharacterButtonClick);
        OnClick(HandBookButton, () => EventOnHandBookButtonClick);
        OnClick(ChatButton, () => EventOnChatButtonClick);
        OnClick(GuildButton, () => EventOnGuildButtonClick);
        OnClick(OtherButton, () => EventOnOtherButtonClick);
        OnClick(FaceBookShareButton, () => EventOnFaceBookShareButtonClick);
        OnClick(ActivityButton, () => EventOnActivityButtonClick);
        OnClick(FormationButton, () => EventOnFormationButtonClick);
        OnClick(SignInyButton, () => EventOnSignInyButtonClick);
        OnClick(FirstRechargeButton, () => EventOnFirstRechargeButtonClick);
        OnClick(ButtonAddEnergy, () => EventOnButtonAddEnergy);
        OnClick(ButtonAddStrength, () => EventOnButtonAddStrength);
        OnClick(DaoChangButton, () => EventOnDaoChangButtonClick);
        // Templates and the talk bubble start hidden; the templates themselves are never switched
        // on.
        CharacterColliderSource.gameObject.SetActive(false);
        CharacterRewardButtonSource.gameObject.SetActive(false);
        CharacterTalkRoot.SetActive(false);
    }

    public override void ClearContext()
    {
        EventOnPVEButtonClick = null;
        EventOnSettingsButtonClick = null;
        EventOnPlayerInfoButtonClick = null;
        EventOnGoldMoneyButtonClick = null;
        EventOnGameMoneyButtonClick = null;
        EventOnPVPButtonClick = null;
        EventOnPVEExButtonClick = null;
        EventOnPackageButtonClick = null;
        EventOnMallButtonClick = null;
        EventOnMailButtonClick = null;
        EventOnKongfuButtonClick = null;
        EventOnExplodeButtonClick = null;
        EventOnEquipmentButtonClick = null;
        EventOnDailyButtonClick = null;
        EventOnCharacterButtonClick = null;
        EventOnHandBookButtonClick = null;
        EventOnChatButtonClick = null;
        EventOnGuildButtonClick = null;
        EventOnOtherButtonClick = null;
        EventOnFaceBookShareButtonClick = null;
        EventOnActivityButtonClick = null;
        EventOnFormationButtonClick = null;
        EventOnSignInyButtonClick = null;
        EventOnFirstRechargeButtonClick = null;
        EventOnButtonAddEnergy = null;
        EventOnButtonAddStrength = null;
        EventOnDaoChangButtonClick = null;
        EventOnCharacterClick = null;
        EventOnCharacterRewardButtonClick = null;
        // The share and money panels are cleared with this screen, so their listeners go at the
        // same time.
        FaceBookShare.ClearContext();
        GameMoneySupplement.ClearContext();
    }

    public void SetBJName(string name)
    {
        NameLabel.text = name;
    }

    public void SetLevel(int level)
    {
        LevelLabel.text = level.ToString();
    }

    public void SetEnergy(int energy, int energyMax)
    {
        // Shown as current over maximum, e.g. 40 of 120 reads "40/120".
        EnergyLabel.text = string.Format("{0}/{1}", energy, energyMax);
    }

    public void SetStrangth(int strength, int strengthMax)
    {
        StrengthLabel.text = string.Format("{0}/{1}", strength, strengthMax);
    }

    public void SetExp(int exp, int levelUpExp)
    {
        ExpLabel.text = string.Format("{0}/{1}", exp, levelUpExp);
        // A level-up amount of zero or less fills the bar instead of dividing by zero; e.g. 30 of
        // 120 gives 0.25.
        ExpProgressBar.value = levelUpExp > 0 ? (float)exp / levelUpExp : 1f;
    }

    public void SetFightPower(int fightPower)
    {
        FightPowerLabel.text = fightPower.ToString();
    }

    public void SetVIPLevel(int vipLevel)
    {
        VIPLevelLabel.text = vipLevel.ToString();
    }

    public void SetMoney(int gameMoney, int goldMoney)
    {
        GameMoneyLabel.text = gameMoney.ToString();
        GoldMoneyLabel.text = goldMoney.ToString();
    }

    /// <summary>Shows the announcement and returns how long it takes to read (0 for none).</summary>
    public float SetTitleAdvertiseText(string text)
    {
        TitleAdvertiseLabel.text = text;
        // The label is hidden for null or empty text, so an empty title line does not stay on
        // screen.
        TitleAdvertiseLabel.gameObject.SetActive(!string.IsNullOrEmpty(text));
        // Reading time is the length times TitleAdvertiseSecondsPerChar: 20 characters at 0.25
        // give 5 seconds.
        return string.IsNullOrEmpty(text) ? 0f : text.Length * TitleAdvertiseSecondsPerChar;
    }

    /// <summary>The bubble stands over the character's position for the given seconds.</summary>
    public void SetCharacterTalk(int characterIndex, string text, float duration)
    {
        // An index beyond the stored positions leaves the bubble where it last stood, but the text
        // still changes and shows.
        if (characterIndex < _characterPositions.Length)
        {
            CharacterTalkRoot.transform.localPosition = _characterPositions[characterIndex];
        }
        CharacterTalkLabel.text = text;
        CharacterTalkRoot.SetActive(true);
        // Stops an earlier hide timer so it cannot hide this newer text early; the hide timer is
        // the only coroutine this class starts.
        StopAllCoroutines();
        StartCoroutine(HideCharacterTalkAfter(duration));
    }

    private IEnumerator HideCharacterTalkAfter(float duration)
    {
        yield return new WaitForSeconds(duration);
        HideCharacterTalkText();
    }

    public void HideCharacterTalkText()
    {
        CharacterTalkRoot.SetActive(false);
    }

    public void HideRewardButtons()
    {
        // An empty list, so ShowRewardButtons hides every reward button.
        _rewardIndexList = new List<int>();
        ShowRewardButtons();
    }

    /// <summary>Shows the reward button of each team slot that holds a timed reward.</summary>
    public void UpdateCharacterRewardItemStates(List<int> rewardIndexList)
    {
        // Stores the caller's list itself, not a copy, so later changes to it show at the next
        // refresh of the buttons.
        _rewardIndexList = rewardIndexList;
        ShowRewardButtons();
    }

    /// <summary>One touch area per shown character, at its screen position, with its reward button.</summary>
    public void UpdateCharacterColliderAndRewardPositions(Vector3[] positions)
    {
        _characterPositions = positions;
        // Both sets grow to the number of positions, and each clone's click asks for the current
        // event when it fires.
        FillButtons(CharacterColliderSource, _characterColliders, positions.Length, () => EventOnCharacterClick);
        FillButtons(CharacterRewardButtonSource, _rewardButtons, positions.Length, () => EventOnCharacterRewardButtonClick);
        for (int i = 0; i < positions.Length; i++)
        {
            // Each position goes unchanged into the local position of touch area i and reward
            // button i, so both stand at the same spot.
            _characterColliders[i].transform.localPosition = positions[i];
            _rewardButtons[i].transform.localPosition = positions[i];
        }
        // Reapplied because the number of positions may have changed which reward buttons are in
        // range.
        ShowRewardButtons();
    }

    private void ShowRewardButtons()
    {
        for (int i = 0; i < _rewardButtons.Count; i++)
        {
            // Shown only if the slot is within the positions and in the reward list: with 3
            // positions and rewards {1, 4}, only button 1 shows.
            _rewardButtons[i].gameObject.SetActive(i < _characterPositions.Length && _rewardIndexList.Contains(i));
        }
    }

    /// <summary>Makes copies of the template up to count and hides the rest; a copy's click reports its index.</summary>
    private void FillButtons(UIButton template, List<UIButton> buttons, int count, Func<Action<int>> handler)
    {
        // Grows only: copies are added until there are count, and none are ever destroyed.
        while (buttons.Count < count)
        {
            // Declared inside the loop so each click handler keeps its own index; e.g. the third
            // copy always reports 2.
            int index = buttons.Count;
            // Cloned under the template's parent so copies share its layout space, then switched
            // on because the template is hidden.
            GameObject go = NGUITools.AddChild(template.transform.parent.gameObject, template.gameObject);
            go.name = template.name + index;
            go.SetActive(true);
            UIEventListener.Get(go).onClick += obj =>
            {
                // The handler is asked for the event at click time, so a listener cleared by
                // ClearContext is not called.
                Action<int> a = handler();
                if (a != null)
                {
                    a(index);
                }
            };
            buttons.Add(go.GetComponent<UIButton>());
        }
        for (int i = 0; i < buttons.Count; i++)
        {
            // Extra copies are hidden, not removed: with 5 copies and count 3, copies 3 and 4 are
            // hidden.
            buttons[i].gameObject.SetActive(i < count);
        }
    }

    public void SetFirstRechargeButtonValid(bool valid)
    {
        FirstRechargeButton.gameObject.SetActive(valid);
    }

    public void SetDaoChangButtonValid(bool valid)
    {
        DaoChangButton.gameObject.SetActive(valid);
    }

    /// <summary>Registering or fighting: the button's sprite; hasNew lights its new tag.</summary>
    public void SetDaoChangButtonState(bool isOpen, bool hasNew)
    {
        DaoChangButtonSprite.spriteName = isOpen ? "DaoChangButton_Registering" : "DaoChangButton_Processing";
        // Expects a direct child of the button named NewEventTag.
        DaoChangButton.transform.Find("NewEventTag").gameObject.SetActive(hasNew);
    }
}
