/*
 * Acts as the card screen's frame: it shows the card's base numbers, switches which of the seven
 * sub-panel groups is visible, keeps the matching tab toggle selected, and turns every button on
 * the frame and its groups into a parameterless event for an outside owner. Tab clicks only raise
 * events and change nothing here, so the owner is expected to answer with a SetFrameGroupFor call
 * and the matching tab-selected call. Button visibility depends on the caller's button list and on
 * whether the card is owned. The enhance and meridian gain labels stay up until HideEnhanceEffect.
 */
using System;
using Quaterex.ProjectM.Core;
using UnityEngine;

/// <summary>
/// The card screen's frame: the card's base numbers, the tabs that switch the sub-panels (each panel's
/// controller on its group), the buttons of every panel and the character show area.
/// </summary>
public class CardInfoUIBaseSubController : UIControllerBase
{
    [AutoBind] public UILabel AttackLabel;
    [AutoBind] public UILabel HPLabel;
    [AutoBind] public UILabel LVLabel;
    [AutoBind] public UILabel NameLabel;
    [AutoBind] public UILabel EvolutionLabel;
    [AutoBind] public UILabel OverflyLabel;
    [AutoBind] public UISprite CardSprite;
    [AutoBind] public GameObject EnhanceEffect;
    [AutoBind("EnhanceEffect/EnhanceAttackAddLabel")] public UILabel EnhanceAttackAddLabel;
    [AutoBind("EnhanceEffect/EnhanceHPAddLabel")] public UILabel EnhanceHPAddLabel;
    [AutoBind("EnhanceEffect/EnhanceLevelAddLabel")] public UILabel EnhanceLevelAddLabel;
    [AutoBind] public UILabel JingMaiPropertyAddLabel;
    [AutoBind] public GameObject CharacterShowArea;

    /// <summary>
    /// These seven groups are the set that ShowGroup switches among; a new panel has to be added to
    /// the array there as well.
    /// </summary>
    [AutoBind] public CardInfoUIDetailSubController DetailGroup;
    [AutoBind] public CardInfoUILinkInfoSubController LinkInfoGroup;
    [AutoBind] public CardInfoUIPassiveSkillSubController PassiveSkillGroup;
    [AutoBind] public CardInfoUIEnhanceSubController EnhanceGroup;
    [AutoBind] public CardInfoUIEvolutionSubController EvolutionGroup;
    [AutoBind] public CardInfoOverflyUIController OverflyGroup;
    [AutoBind] public CardInfoJingMaiUIController JingMaiGroup;

    /// <summary>
    /// The same seven in the same order as the groups, checked by SelectTab.
    /// </summary>
    [AutoBind] public UIToggle CardInfoTabButton;
    [AutoBind] public UIToggle LinkInfoTabButton;
    [AutoBind] public UIToggle PassiveSkillTabButton;
    [AutoBind] public UIToggle EnhanceTabButton;
    [AutoBind] public UIToggle EvolutionTabButton;
    [AutoBind] public UIToggle OverflyTabButton;
    [AutoBind] public UIToggle JingMaiTabButton;

    [AutoBind] public UIButton BackButton;
    [AutoBind] public UIButton MainSceneButton;
    [AutoBind] public UIButton CultivationButton;
    [AutoBind] public UIButton LockButton;
    [AutoBind] public UIButton UnlockButton;
    [AutoBind] public UIButton CardBGButton;
    /// <summary>
    /// The start buttons are wired here rather than in the group controllers, so their clicks reach
    /// this controller's events.
    /// </summary>
    [AutoBind("EvolutionGroup/StartEvolutionButton")] public UIButton StartEvolutionButton;
    [AutoBind("EnhanceGroup/StartEnhanceButton")] public UIButton StartEnhanceButton;
    [AutoBind("EnhanceGroup/StartAutoEnhanceButton")] public UIButton StartAutoEnhanceButton;
    [AutoBind("OverflyGroup/StartOverflyButton")] public UIButton StartOverflyButton;
    [AutoBind("JingMaiGroup/JingMaiChongXueButton")] public UIButton JingMaiChongXueButton;
    [AutoBind] public UIButton ChangeCardButton;
    [AutoBind] public UIButton IntoBattleButton;
    [AutoBind] public UIButton FindButton;

    public event Action eventOnBackButtonClick;
    public event Action eventOnMainSceneButtonClick;
    public event Action eventOnCultivationButtonClick;
    public event Action eventOnLockButtonClick;
    public event Action eventOnUnlockButtonClick;
    public event Action eventOnCardBGButtonClick;
    public event Action eventOnCardInfoTabButtonClick;
    public event Action eventOnLinkInfoTabButtonClick;
    public event Action eventOnPassiveSkillTabButtonClick;
    public event Action eventOnEnhanceTabButtonClick;
    public event Action eventOnEvolutionTabButtonClick;
    public event Action eventOnOverflyTabButtonClick;
    public event Action eventOnJingMaiTabButtonClick;
    public event Action eventOnStartEvolutionButtonClick;
    public event Action eventOnStartEnhanceButtonClick;
    public event Action eventOnStartAutoEnhanceButtonClick;
    public event Action eventOnStartOverflyButtonClick;
    public event Action eventOnJingMaiChongXueButtonClick;
    public event Action eventOnChangeCardButtonClick;
    public event Action eventOnIntoBattleButtonClick;
    public event Action eventOnFindButtonClick;
    public event Action<float> EventOnCharacterShowDrag;
    public event Action<bool> EventOnCharacterShowPress;
    public event Action<bool> EventOnCharacterShowClick;

    private void Awake()
    {
        UIEventListener.Get(BackButton.gameObject).onClick += go => eventOnBackButtonClick?.Invoke();
        UIEventListener.Get(MainSceneButton.gameObject).onClick += go => eventOnMainSceneButtonClick?.Invoke();
        UIEventListener.Get(CultivationButton.gameObject).onClick += go => eventOnCultivationButtonClick?.Invoke();
        UIEventListener.Get(LockButton.gameObject).onClick += go => eventOnLockButtonClick?.Invoke();
        UIEventListener.Get(UnlockButton.gameObject).onClick += go => eventOnUnlockButtonClick?.Invoke();
        UIEventListener.Get(CardBGButton.gameObject).onClick += go => eventOnCardBGButtonClick?.Invoke();
        // Tab clicks only report; the owner decides whether to switch groups.
        UIEventListener.Get(CardInfoTabButton.gameObject).onClick += go => eventOnCardInfoTabButtonClick?.Invoke();
        UIEventListener.Get(LinkInfoTabButton.gameObject).onClick += go => eventOnLinkInfoTabButtonClick?.Invoke();
        UIEventListener.Get(PassiveSkillTabButton.gameObject).onClick += go => eventOnPassiveSkillTabButtonClick?.Invoke();
        UIEventListener.Get(EnhanceTabButton.gameObject).onClick += go => eventOnEnhanceTabButtonClick?.Invoke();
        UIEventListener.Get(EvolutionTabButton.gameObject).onClick += go => eventOnEvolutionTabButtonClick?.Invoke();
        UIEventListener.Get(OverflyTabButton.gameObject).onClick += go => eventOnOverflyTabButtonClick?.Invoke();
        UIEventListener.Get(JingMaiTabButton.gameObject).onClick += go => eventOnJingMaiTabButtonClick?.Invoke();
        UIEventListener.Get(StartEvolutionButton.gameObject).onClick += go => eventOnStartEvolutionButtonClick?.Invoke();
        UIEventListener.Get(StartEnhanceButton.gameObject).onClick += go => eventOnStartEnhanceButtonClick?.Invoke();
        UIEventListener.Get(StartAutoEnhanceButton.gameObject).onClick += go => eventOnStartAutoEnhanceButtonClick?.Invoke();
        UIEventListener.Get(StartOverflyButton.gameObject).onClick += go => eventOnStartOverflyButtonClick?.Invoke();
        UIEventListener.Get(JingMaiChongXueButton.gameObject).onClick += go => eventOnJingMaiChongXueButtonClick?.Invoke();
        UIEventListener.Get(ChangeCardButton.gameObject).onClick += go => eventOnChangeCardButtonClick?.Invoke();
        UIEventListener.Get(IntoBattleButton.gameObject).onClick += go => eventOnIntoBattleButtonClick?.Invoke();
        UIEventListener.Get(FindButton.gameObject).onClick += go => eventOnFindButtonClick?.Invoke();
        // The show area always reports true on click.
        UIEventListener.Get(CharacterShowArea).onClick += go => EventOnCharacterShowClick?.Invoke(true);
        // Both gain labels start hidden; in this class only SetEnhanceEffect and
        // SetJingMaiPropertyAddEffect show them.
        EnhanceEffect.SetActive(false);
        JingMaiPropertyAddLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Drops all subscribers, including the character show events; widget states are left
    /// unchanged.
    /// </summary>
    public override void ClearContext()
    {
        eventOnBackButtonClick = null;
        eventOnMainSceneButtonClick = null;
        eventOnCultivationButtonClick = null;
        eventOnLockButtonClick = null;
        eventOnUnlockButtonClick = null;
        eventOnCardBGButtonClick = null;
        eventOnCardInfoTabButtonClick = null;
        eventOnLinkInfoTabButtonClick = null;
        eventOnPassiveSkillTabButtonClick = null;
        eventOnEnhanceTabButtonClick = null;
        eventOnEvolutionTabButtonClick = null;
        eventOnOverflyTabButtonClick = null;
        eventOnJingMaiTabButtonClick = null;
        eventOnStartEvolutionButtonClick = null;
        eventOnStartEnhanceButtonClick = null;
        eventOnStartAutoEnhanceButtonClick = null;
        eventOnStartOverflyButtonClick = null;
        eventOnJingMaiChongXueButtonClick = null;
        eventOnChangeCardButtonClick = null;
        eventOnIntoBattleButtonClick = null;
        eventOnFindButtonClick = null;
        EventOnCharacterShowDrag = null;
        EventOnCharacterShowPress = null;
        EventOnCharacterShowClick = null;
    }

    public void SetAttackValue(int value) { AttackLabel.text = value.ToString(); }
    public void SetCardHPValue(int value) { HPLabel.text = value.ToString(); }
    public void SetCardLVValue(int value) { LVLabel.text = value.ToString(); }
    public void SetCardName(string cardName) { NameLabel.text = cardName; }
    /// <summary>
    /// Evolution 0 shows nothing; 2 shows "+2".
    /// </summary>
    public void SetCardEvolutionInfo(int evolutionLevel) { EvolutionLabel.text = evolutionLevel > 0 ? "+" + evolutionLevel : string.Empty; }
    public void SetOverflyLevel(int overflyLevel) { OverflyLabel.text = overflyLevel.ToString(); }

    public void SetCardBackground(SpriteInfo sprite) { UIViewHelper.SetSprite(CardSprite, sprite); }

    /// <summary>
    /// The change, join-team and find buttons show only when their names are in the caller's list; the
    /// owned card's actions (lock, cultivation, enhance, evolution, overfly, meridians) only on a card owned.
    /// </summary>
    public void SetVisibleButtons(string buttons, bool owned)
    {
        // A null list is treated as empty, so then only the owned-card buttons can show.
        buttons = buttons ?? string.Empty;
        // These follow ownership alone and ignore the list.
        foreach (UIButton action in new[] { CultivationButton, StartEvolutionButton, StartEnhanceButton, StartAutoEnhanceButton, StartOverflyButton, JingMaiChongXueButton })
        {
            action.gameObject.SetActive(owned);
        }
        // On an owned card the lock buttons are left to SetCardLock; on any other card both are
        // hidden, and a later SetCardLock would show one again, so call this after it.
        if (!owned)
        {
            LockButton.gameObject.SetActive(false);
            UnlockButton.gameObject.SetActive(false);
        }
        // Plain substring test: "ChangeCardButton,FindButton" shows those two and hides the
        // join-team button, and a name also counts when it appears inside longer text.
        ChangeCardButton.gameObject.SetActive(buttons.Contains("ChangeCardButton"));
        IntoBattleButton.gameObject.SetActive(buttons.Contains("IntoBattleButton"));
        FindButton.gameObject.SetActive(buttons.Contains("FindButton"));
    }

    /// <summary>
    /// Toggles rather than shows: each call flips the card art's own active flag.
    /// </summary>
    public void ShowCardSprit() { CardSprite.gameObject.SetActive(!CardSprite.gameObject.activeSelf); }
    /// <summary>
    /// Hides both gain labels together, so the enhance and meridian gains clear with one call.
    /// </summary>
    public void HideEnhanceEffect() { EnhanceEffect.SetActive(false); JingMaiPropertyAddLabel.gameObject.SetActive(false); }

    /// <summary>
    /// A locked card shows the unlock button, an unlocked one the lock button.
    /// </summary>
    public void SetCardLock(bool isLock)
    {
        LockButton.gameObject.SetActive(!isLock);
        UnlockButton.gameObject.SetActive(isLock);
    }

    public void SetEnhanceEffect(int attackAdd, int hpAdd, int levelAdd)
    {
        // Each value gets a leading plus, so 0 reads "+0".
        EnhanceAttackAddLabel.text = "+" + attackAdd;
        EnhanceHPAddLabel.text = "+" + hpAdd;
        EnhanceLevelAddLabel.text = "+" + levelAdd;
        EnhanceEffect.SetActive(true);
    }

    public void SetJingMaiPropertyAddEffect(string propertyName, int value)
    {
        // For example "Attack" and 12 give "Attack +12".
        JingMaiPropertyAddLabel.text = propertyName + " +" + value;
        JingMaiPropertyAddLabel.gameObject.SetActive(true);
    }

    public void SetFrameGroupForDetail() { ShowGroup(DetailGroup); }
    public void SetFrameGroupForLinkInfo() { ShowGroup(LinkInfoGroup); }
    public void SetFrameGroupForPassiveSkill() { ShowGroup(PassiveSkillGroup); }
    public void SetFrameGroupForEnhance() { ShowGroup(EnhanceGroup); }
    public void SetFrameGroupForEvolution() { ShowGroup(EvolutionGroup); }
    public void SetFrameGroupForOverfly() { ShowGroup(OverflyGroup); }
    public void SetFrameGroupForJingMai() { ShowGroup(JingMaiGroup); }

    public void SetCardInfoTabSelected() { SelectTab(CardInfoTabButton); }
    public void SetLinkInfoTabSelected() { SelectTab(LinkInfoTabButton); }
    public void SetPassiveSkillTabSelected() { SelectTab(PassiveSkillTabButton); }
    public void SetEnhanceTabSelected() { SelectTab(EnhanceTabButton); }
    public void SetEvolutionTabSelected() { SelectTab(EvolutionTabButton); }
    public void SetOverflyTabSelected() { SelectTab(OverflyTabButton); }
    public void SetJingMaiTabSelected() { SelectTab(JingMaiTabButton); }

    /// <summary>
    /// Leaves exactly the passed group active; a component that is not one of the seven leaves them
    /// all hidden.
    /// </summary>
    private void ShowGroup(Component group)
    {
        foreach (Component g in new Component[] { DetailGroup, LinkInfoGroup, PassiveSkillGroup, EnhanceGroup, EvolutionGroup, OverflyGroup, JingMaiGroup })
        {
            g.gameObject.SetActive(g == group);
        }
    }

    /// <summary>
    /// Sets each toggle's value so that only the given tab reads as selected.
    /// </summary>
    private void SelectTab(UIToggle tab)
    {
        foreach (UIToggle t in new[] { CardInfoTabButton, LinkInfoTabButton, PassiveSkillTabButton, EnhanceTabButton, EvolutionTabButton, OverflyTabButton, JingMaiTabButton })
        {
            t.value = t == tab;
        }
    }
}
