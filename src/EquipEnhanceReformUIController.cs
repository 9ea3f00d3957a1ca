/*
 * Drives a two-tab equipment panel: the enhance tab and the reform tab. The controller only
 * displays data. NGUI clicks are forwarded as plain C# events, so an outside listener decides what
 * each button does. InitWithEquip must run first, because every later Update, Set and Start method
 * reads equipInfo. SwitchMode picks which roots and buttons are visible. Within reform mode,
 * UpdateReformProperty shows the preview state and SetReformResult shows the accept/give-up result
 * state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.ClientLogicData;

/// <summary>
/// Each AutoBind widget below is expected to be filled in before Awake runs, because Awake
/// dereferences every button without a null check.
/// </summary>
public class EquipEnhanceReformUIController : UIControllerBase
{
    [AutoBind]
    public UIButton MainUIButton;
    [AutoBind]
    public UIButton ReturnButton;
    [AutoBind]
    public UIButton EnhaceTab;
    [AutoBind]
    public UIButton AutoEnhaceButton;
    [AutoBind]
    public UIButton EnhaceButton;
    [AutoBind]
    public UIButton ReformTab;
    [AutoBind]
    public UIButton Reform1Button;
    [AutoBind]
    public UIButton Reform5Button;
    [AutoBind]
    public UIButton AcceptButton;
    [AutoBind]
    public UIButton GiveUpButton;

    //基本属性
    [AutoBind]
    public UILabel EquipNameLabel;
    [AutoBind]
    public UISprite EquipIcon;
    [AutoBind]
    public UILabel EquipTypeLabel;
    [AutoBind]
    public UILabel BasicLevelValueLabel;
    [AutoBind]
    public UILabel BasicAttackValueLabel;
    [AutoBind]
    public UILabel BasicHPValueLabel;
    [AutoBind]
    public UILabel BasicDamageValueLabel;
    [AutoBind]
    public UILabel BasicDamageRecvValueLabel;


    //强化信息（右部分）
    [AutoBind]
    public GameObject EnhaceInfoDownRoot;
    [AutoBind("EnhaceInfoDownRoot/DiscribeLabel")]
    public UILabel DiscribeLabel;

    [AutoBind]
    public GameObject EnhaceInfoRightRoot;
    [AutoBind("EnhaceInfoRightRoot/CurrentAttackValueLabel")]
    public UILabel CurrentAttackValueLabel;
    /// <summary>
    /// The label sits under a "NextAttack" parent, so UpdateEnhanceInfo can hide the whole
    /// next-value row through transform.parent.
    /// </summary>
    [AutoBind("EnhaceInfoRightRoot/NextAttack/NextAttackValueLabel")]
    public UILabel NextAttackValueLabel;

    [AutoBind("EnhaceInfoRightRoot/CurrentHPValueLabel")]
    public UILabel CurrentHPValueLabel;
    [AutoBind("EnhaceInfoRightRoot/NextHP/NextHPValueLabel")]
    public UILabel NextHPValueLabel;

    [AutoBind("EnhaceInfoRightRoot/CurrentLVValueLabel")]
    public UILabel CurrentLVValueLabel;
    [AutoBind("EnhaceInfoRightRoot/NextLVValueLabel")]
    public UILabel NextLVValueLabel;

    [AutoBind("EnhaceInfoRightRoot/ConsumeValueLabel")]
    public UILabel ConsumeValueLabel;
    [AutoBind("EnhaceInfoRightRoot/GameMoneyValueLabel")]
    public UILabel GameMoneyValueLabel;


    //换装备信息（右部分）
    [AutoBind]
    public GameObject ReformInfoDownRoot;
    [AutoBind("ReformInfoDownRoot/StoneValueLabel")]
    public UILabel StoneValueLabel;
    [AutoBind("ReformInfoDownRoot/GoldMoneyValueLabel")]
    public UILabel GoldMoneyValueLabel;
    //单、五次换装备预览
    [AutoBind("ReformInfoDownRoot/ReformCheckBox1")]
    public UIToggle ReformCheckBox1;
    [AutoBind("ReformInfoDownRoot/ReformCheckBox2")]
    public UIToggle ReformCheckBox2;

    //换装备（中部分）
    [AutoBind]
    public GameObject ReformInfoRightRoot;
    //换装备预览成功后预览区域
    [AutoBind("ReformInfoRightRoot/ReformPropertyRoot")]
    public GameObject ReformPropertyRoot;
    [AutoBind("ReformInfoRightRoot/ReformPropertyRoot/ReformPropertyAttack")]
    public EquipReformPropertiyUIController ReformPropertyAttack;
    [AutoBind("ReformInfoRightRoot/ReformPropertyRoot/ReformPropertyHP")]
    public EquipReformPropertiyUIController ReformPropertyHP;
    [AutoBind("ReformInfoRightRoot/ReformPropertyRoot/ReformPropertyDemageRecv")]
    public EquipReformPropertiyUIController ReformPropertyDemageRecv;
    [AutoBind("ReformInfoRightRoot/ReformPropertyRoot/ReformPropertyDamageAdd")]
    public EquipReformPropertiyUIController ReformPropertyDamageAdd;
    //确认、取消部分
    [AutoBind("ReformInfoRightRoot/ReformResultRoot")]
    public GameObject ReformResultRoot;
    [AutoBind("ReformInfoRightRoot/ReformResultRoot/ReformResultAttack")]
    public EquipReformResultUIController ReformResultAttack;
    [AutoBind("ReformInfoRightRoot/ReformResultRoot/ReformResultHP")]
    public EquipReformResultUIController ReformResultHP;
    [AutoBind("ReformInfoRightRoot/ReformResultRoot/ReformResultDemageRecv")]
    public EquipReformResultUIController ReformResultDemageRecv;
    [AutoBind("ReformInfoRightRoot/ReformResultRoot/ReformResultDamageAdd")]
    public EquipReformResultUIController ReformResultDamageAdd;

    //强化成功列表
    [AutoBind]
    public GameObject EnhanceResultRoot;
    [AutoBind("EnhanceResultRoot/EnhanceResultCritical")]
    public EquipEnhanceResultUIController EnhanceResultCritical;
    [AutoBind("EnhanceResultRoot/EnhanceResultNormal")]
    public EquipEnhanceResultUIController EnhanceResultNormal;
    [AutoBind]
    public GameObject EquipEnhanceEffectRoot;

    /// <summary>
    /// Loaded from a project asset path rather than a child of this object; not referenced by any
    /// method here.
    /// </summary>
    [UnbindDependence]
    [AutoBind("Assets/ArtistAssets/Effects/UI/5150_equipUpgrade1.prefab", BindRange.InProject)]
    public GameObject EquipEnhanceEffectPrefab;

    [UnbindDependence]
    [AutoBind("Assets/ArtistAssets/Effects/UI/5150_equipUpgrade1.prefab", BindRange.InProject)]
    public GameObject EquipEnhanceReformEffectPrefab;

    /// <summary>
    /// The `new` modifier hides an inherited member of the same name in UIControllerBase, so code
    /// holding a base-class reference reaches the base member, not this event.
    /// </summary>
    [HideInInspector]
    public new event Action EventOnMainUIButtonClick;
    [HideInInspector]
    public event Action EventOnReturnButtonClick;
    [HideInInspector]
    public event Action EventOnEnhaceTabClick;
    [HideInInspector]
    public event Action EventOnAutoEnhaceButtonClick;
    [HideInInspector]
    public event Action EventOnEnhaceButtonClick;
    [HideInInspector]
    public event Action EventOnReformTabClick;
    [HideInInspector]
    public event Action EventOnReform1ButtonClick;
    [HideInInspector]
    public event Action EventOnReform5ButtonClick;
    [HideInInspector]
    public event Action EventOnAcceptButtonClick;
    [HideInInspector]
    public event Action EventOnGiveUpButtonClick;

    /// <summary>
    /// Set only through SwitchMode; the accepted values are "Enhance", "Reform" and "ReformResult".
    /// </summary>
    [HideInInspector]
    public string Mode { get; private set; }

    /// <summary>
    /// Null until InitWithEquip runs.
    /// </summary>
    [HideInInspector]
    public ClientEquipInfo equipInfo { get; private set; }

    /// <summary>
    /// Registers each click handler once for the object's lifetime; the handlers are never removed
    /// here.
    /// </summary>
    void Awake()
    {
        UIEventListener.Get(MainUIButton.gameObject).onClick += OnMainUIButtonClick;
        UIEventListener.Get(ReturnButton.gameObject).onClick += OnReturnButtonClick;
        UIEventListener.Get(EnhaceTab.gameObject).onClick += OnEnhaceTabClick;
        UIEventListener.Get(AutoEnhaceButton.gameObject).onClick += OnAutoEnhaceButtonClick;
        UIEventListener.Get(EnhaceButton.gameObject).onClick += OnEnhaceButtonClick;
        UIEventListener.Get(ReformTab.gameObject).onClick += OnReformTabClick;
        UIEventListener.Get(Reform1Button.gameObject).onClick += OnReform1ButtonClick;
        UIEventListener.Get(Reform5Button.gameObject).onClick += OnReform5ButtonClick;
        UIEventListener.Get(AcceptButton.gameObject).onClick += OnAcceptButtonClick;
        UIEventListener.Get(GiveUpButton.gameObject).onClick += OnGiveUpButtonClick;
    }

    /// <summary>
    /// Every mode-specific root and button is hidden first, so switching modes never leaves parts
    /// of the other tab visible.
    /// </summary>
    public void SwitchMode(string mode)
    {
        Mode = mode;
        EnhaceInfoDownRoot.SetActive(false);
        EnhaceInfoRightRoot.SetActive(false);
        ReformInfoDownRoot.SetActive(false);
        ReformInfoRightRoot.SetActive(false);
        EnhanceResultRoot.SetActive(false);
        AutoEnhaceButton.gameObject.SetActive(false);
        EnhaceButton.gameObject.SetActive(false);
        Reform1Button.gameObject.SetActive(false);
        Reform5Button.gameObject.SetActive(false);
        AcceptButton.gameObject.SetActive(false);
        GiveUpButton.gameObject.SetActive(false);

        // "Reform" and "ReformResult" share one layout and show all four reform buttons;
        // UpdateReformProperty or SetReformResult then narrows this to the pair that fits the
        // state.
        switch (Mode)
        {
            case "Enhance":
                EnhaceInfoDownRoot.SetActive(true);
                EnhaceInfoRightRoot.SetActive(true);
                // Swapping the two normal sprites marks the selected tab.
                EnhaceTab.normalSprite = "Button_B_001";
                ReformTab.normalSprite = "Button_B_002";
                AutoEnhaceButton.gameObject.SetActive(true);
                EnhaceButton.gameObject.SetActive(true);
                // Raises the selected tab's widget depth within this panel so it draws over the
                // other tab.
                NGUITools.BringForwardInRoot(EnhaceTab.gameObject, this.gameObject);
                break;
            case "Reform":
            case "ReformResult":
                ReformInfoDownRoot.SetActive(true);
                ReformInfoRightRoot.SetActive(true);
                EnhaceTab.normalSprite = "Button_B_002";
                ReformTab.normalSprite = "Button_B_001";
                Reform1Button.gameObject.SetActive(true);
                Reform5Button.gameObject.SetActive(true);
                AcceptButton.gameObject.SetActive(true);
                GiveUpButton.gameObject.SetActive(true);
                NGUITools.BringForwardInRoot(ReformTab.gameObject, this.gameObject);
                break;
            default:
                // Mode has already been stored and everything has been hidden by the time this
                // throws, so an unknown or null mode leaves the panel blank.
                throw new Exception("unkonwn mode");
        }
    }

    public void InitWithEquip(ClientEquipInfo equip, Dictionary<string, SpriteInfo> spriteDict)
    {
        // equipInfo is stored before the helpers run, so later update calls see the same
        // equipment.
        equipInfo = equip;
        SetBasicInfo(equipInfo, spriteDict);
        SetDesc(equip);
    }

    void SetBasicInfo(ClientEquipInfo equip, Dictionary<string, SpriteInfo> spriteDict)
    {
        EquipNameLabel.text = equip.ConfEquipInfo.Name;
        // A plain indexer is used, so an icon name missing from spriteDict throws
        // KeyNotFoundException.
        var spriteInfo = spriteDict[equip.ConfEquipInfo.IconRes];
        EquipIcon.atlas = spriteInfo.atlas;
        EquipIcon.spriteName = spriteInfo.spriteName;
        EquipTypeLabel.text = equip.GetTypeName();
        // Shows the current enhance level over a cap of bjLevel * 2; for example, EnhanceLevel 7
        // with bjLevel 5 shows "7/10".
        BasicLevelValueLabel.text = string.Format("{0}/{1}", equip.EnhanceLevel, GameClient.instance.playerContext.bjLevel * 2);
        BasicAttackValueLabel.text = equip.AttackAdd.ToString();
        BasicHPValueLabel.text = equip.HPAdd.ToString();
        BasicDamageRecvValueLabel.text = equip.DamageRecvAdd.ToString();
        BasicDamageValueLabel.text = equip.DamageAdd.ToString();
    }

    void SetDesc(ClientEquipInfo equip)
    {
        DiscribeLabel.text = equip.ConfEquipInfo.BriefDesc;
    }

    /// <summary>
    /// Each next-value row is hidden when the next-level property is 0 and shown otherwise;
    /// gameMoney is only displayed, never compared with the cost.
    /// </summary>
    public void UpdateEnhanceInfo(int gameMoney)
    {
        if(equipInfo.GetPropertiesByIdForNextEnhanceLevel(Quaterex.ProjectM.Config.PropertiesId.DmgAdd) == 0)
        {
            // transform.parent is the row object containing the label, so the whole row
            // disappears, not just the text.
            NextAttackValueLabel.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            NextAttackValueLabel.transform.parent.gameObject.SetActive(true);
        }
        if (equipInfo.GetPropertiesByIdForNextEnhanceLevel(Quaterex.ProjectM.Config.PropertiesId.HP) == 0)
        {
            NextHPValueLabel.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            NextHPValueLabel.transform.parent.gameObject.SetActive(true);
        }

        // The current values come from the equipment's totals, while the next values come from the
        // next-level property lookup.
        CurrentAttackValueLabel.text = equipInfo.AttackAdd.ToString();
        NextAttackValueLabel.text = equipInfo.GetPropertiesByIdForNextEnhanceLevel(Quaterex.ProjectM.Config.PropertiesId.DmgAdd).ToString();
        CurrentHPValueLabel.text = equipInfo.HPAdd.ToString();
        NextHPValueLabel.text = equipInfo.GetPropertiesByIdForNextEnhanceLevel(Quaterex.ProjectM.Config.PropertiesId.HP).ToString();
        CurrentLVValueLabel.text = equipInfo.EnhanceLevel.ToString();
        // Always shows one level above the current one; for example, 7 shows 8.
        NextLVValueLabel.text = (equipInfo.EnhanceLevel + 1u).ToString();
        GameMoneyValueLabel.text = gameMoney.ToString();
        // The cost is computed by the equipment info itself, not passed in by the caller.
        ConsumeValueLabel.text = equipInfo.GetEnhanceCost().ToString();
    }

    /// <summary>
    /// 换武器右方的下面两个属性
    /// </summary>
    public void UpdateReformDownPart(int stoneCount, int goldMoney)
    {
        StoneValueLabel.text = stoneCount.ToString();
        GoldMoneyValueLabel.text = goldMoney.ToString();
    }

    /// <summary>
    /// Preview state: each row gets the current reform-only value of its property and the reform
    /// maximum for that property.
    /// </summary>
    public void UpdateReformProperty()
    {
        ReformPropertyRoot.SetActive(true);
        ReformResultRoot.SetActive(false);
        // These button toggles mirror SetReformResult exactly, so the two methods can alternate
        // without calling SwitchMode again.
        Reform1Button.gameObject.SetActive(true);
        Reform5Button.gameObject.SetActive(true);
        AcceptButton.gameObject.SetActive(false);
        GiveUpButton.gameObject.SetActive(false);

        ReformPropertyAttack.SetValue(equipInfo.GetPropertiesByIdForOnlyReform(Quaterex.ProjectM.Config.PropertiesId.DmgAdd), 
            equipInfo.GetMaxPropertiesByIdForReform(Quaterex.ProjectM.Config.PropertiesId.DmgAdd));
        ReformPropertyHP.SetValue(equipInfo.GetPropertiesByIdForOnlyReform(Quaterex.ProjectM.Config.PropertiesId.HP),
            equipInfo.GetMaxPropertiesByIdForReform(Quaterex.ProjectM.Config.PropertiesId.HP));
        ReformPropertyDemageRecv.SetValue(equipInfo.GetPropertiesByIdForOnlyReform(Quaterex.ProjectM.Config.PropertiesId.DmgDec),
            equipInfo.GetMaxPropertiesByIdForReform(Quaterex.ProjectM.Config.PropertiesId.DmgDec));
        ReformPropertyDamageAdd.SetValue(equipInfo.GetPropertiesByIdForOnlyReform(Quaterex.ProjectM.Config.PropertiesId.DmgAddPct),
            equipInfo.GetMaxPropertiesByIdForReform(Quaterex.ProjectM.Config.PropertiesId.DmgAddPct));
    }

    /// <summary>
    /// Result state: each row gets three values, in this order: the property without reform, the
    /// current reform part, and the newly rolled value from reformResult.
    /// </summary>
    public void SetReformResult(EquipReformPropertyInfo reformResult)
    {
        ReformPropertyRoot.SetActive(false);
        ReformResultRoot.SetActive(true);
        Reform1Button.gameObject.SetActive(false);
        Reform5Button.gameObject.SetActive(false);
        AcceptButton.gameObject.SetActive(true);
        GiveUpButton.gameObject.SetActive(true);

        // The attack row uses PropertiesId.DmgAdd, the same id used for attack in
        // UpdateReformProperty.
        ReformResultAttack.SetValue(equipInfo.GetPropertiesByIdForWithOutReform(Quaterex.ProjectM.Config.PropertiesId.DmgAdd),
            equipInfo.GetPropertiesByIdForOnlyReform(Quaterex.ProjectM.Config.PropertiesId.DmgAdd), reformResult.Attack);
        ReformResultHP.SetValue(equipInfo.GetPropertiesByIdForWithOutReform(Quaterex.ProjectM.Config.PropertiesId.HP),
            equipInfo.GetPropertiesByIdForOnlyReform(Quaterex.ProjectM.Config.PropertiesId.HP), reformResult.HP);
        ReformResultDemageRecv.SetValue(equipInfo.GetPropertiesByIdForWithOutReform(Quaterex.ProjectM.Config.PropertiesId.DmgDec),
            equipInfo.GetPropertiesByIdForOnlyReform(Quaterex.ProjectM.Config.PropertiesId.DmgDec), reformResult.DamageRecvAdd);
        ReformResultDamageAdd.SetValue(equipInfo.GetPropertiesByIdForWithOutReform(Quaterex.ProjectM.Config.PropertiesId.DmgAddPct),
            equipInfo.GetPropertiesByIdForOnlyReform(Quaterex.ProjectM.Config.PropertiesId.DmgAddPct), reformResult.DamageAdd);
    }

    /// <summary>
    /// Advanced reform is on exactly when the second checkbox is ticked.
    /// </summary>
    public bool IsAdvanceReform()
    {
        return ReformCheckBox2.value;
    }

    /// <summary>
    /// Redraws the basic labels from equipInfo, so the caller must update the equipment data before
    /// calling it.
    /// </summary>
    public void StartEnhanceResult(int enhanceLevelInc, int hpInc, int attackInc)
    {
        BasicLevelValueLabel.text = string.Format("{0}/{1}", equipInfo.EnhanceLevel.ToString(), GameClient.instance.playerContext.bjLevel * 2);
        BasicHPValueLabel.text = equipInfo.HPAdd.ToString();
        BasicAttackValueLabel.text = equipInfo.AttackAdd.ToString();
        BasicDamageRecvValueLabel.text = equipInfo.DamageRecvAdd.ToString();
        BasicDamageValueLabel.text = equipInfo.DamageAdd.ToString();
    }

    /// <summary>
    /// 正常说来强化训播放完成后要更新数据的
    /// </summary>
    public void StartReformResult()
    {
        // Same refresh as StartEnhanceResult, with the same requirement that equipInfo is already
        // updated.
        BasicLevelValueLabel.text = string.Format("{0}/{1}", equipInfo.EnhanceLevel.ToString(), GameClient.instance.playerContext.bjLevel * 2);
        BasicHPValueLabel.text = equipInfo.HPAdd.ToString();
        BasicAttackValueLabel.text = equipInfo.AttackAdd.ToString();
        BasicDamageRecvValueLabel.text = equipInfo.DamageRecvAdd.ToString();
        BasicDamageValueLabel.text = equipInfo.DamageAdd.ToString();
    }

    #region Button Handler
    /// <summary>
    /// Every handler checks for null before raising, because an event with no subscribers is null
    /// in C#; a click with no listener does nothing.
    /// </summary>
    void OnMainUIButtonClick(GameObject go)
    {
        if (EventOnMainUIButtonClick != null)
        {
            EventOnMainUIButtonClick();
        }
    }

    void OnReturnButtonClick(GameObject go)
    {
        if (EventOnReturnButtonClick != null)
        {
            EventOnReturnButtonClick();
        }
    }

    /// <summary>
    /// Tab clicks only raise events; the listener is expected to call SwitchMode itself.
    /// </summary>
    void OnEnhaceTabClick(GameObject go)
    {
        if (EventOnEnhaceTabClick != null)
        {
            EventOnEnhaceTabClick();
        }
    }

    void OnAutoEnhaceButtonClick(GameObject go)
    {
        if (EventOnAutoEnhaceButtonClick != null)
        {
            EventOnAutoEnhaceButtonClick();
        }
    }

    void OnEnhaceButtonClick(GameObject go)
    {
        if (EventOnEnhaceButtonClick != null)
        {
            EventOnEnhaceButtonClick();
        }
    }

    void OnReformTabClick(GameObject go)
    {
        if (EventOnReformTabClick != null)
        {
            EventOnReformTabClick();
        }
    }

    void OnReform1ButtonClick(GameObject go)
    {
        if (EventOnReform1ButtonClick != null)
        {
            EventOnReform1ButtonClick();
        }
    }

    void OnReform5ButtonClick(GameObject go)
    {
        if (EventOnReform5ButtonClick != null)
        {
            EventOnReform5ButtonClick();
        }
    }

    void OnAcceptButtonClick(GameObject go)
    {
        if (EventOnAcceptButtonClick != null)
        {
            EventOnAcceptButtonClick();
        }
    }

    void OnGiveUpButtonClick(GameObject go)
    {
        if (EventOnGiveUpButtonClick != null)
        {
            EventOnGiveUpButtonClick();
        }
    }
    #endregion
}
