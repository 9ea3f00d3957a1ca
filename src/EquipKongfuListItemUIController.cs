/*
 * Renders one owned equipment or kongfu item as a list row and forwards five kinds of click to
 * subscribers: icon, equip, equip enhance, kongfu enhance and select. Each event passes the row
 * itself. InitWithEquipInstance fills the title, icon and action button and records InstanceId,
 * then hands the rest to UpdateWithEquipInstanceItem, which can also refresh the stats alone.
 * InitWithKongfuInstance fills everything inline. Equipment rows put attack and hp in the two
 * property slots and hide the reform group, while kongfu rows fill the slots from enhance
 * properties and show the reform level.
 */
using UnityEngine;
using System.Collections.Generic;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Config;

public class EquipKongfuListItemUIController : EquipKongfuItemListItemUIControllerBase 
{
	#region UI Object
	
	/// <summary>
	/// Shown only when the item has an owner card, with that card's name in the label below.
	/// </summary>
	[AutoBindAttribute]
	public GameObject EquipedWithMark;
	[AutoBindAttribute("EquipedWithMark/EquipedWithCardNameLabel")]
	public UILabel EquipedWithCardNameLabel;
	[AutoBindAttribute]
	public GameObject IconMark;
	[AutoBindAttribute("IconMark/SelectedLabel")]
	public GameObject SelectedLabel;
	[AutoBindAttribute]
	public GameObject EquipKongfuInfo;
	/// <summary>
	/// Two stat slots: equipment puts attack in slot 1 and hp in slot 2, while kongfu fills both
	/// from its enhance properties.
	/// </summary>
	[AutoBindAttribute]
	public GameObject Property1;
	[AutoBindAttribute]
	public UILabel Property1NameUILabel;
	[AutoBindAttribute]
	public UILabel Property1ValueUILabel;
	[AutoBindAttribute]
	public GameObject Property2;
	[AutoBindAttribute]
	public UILabel Property2NameUILabel;
	[AutoBindAttribute]
	public UILabel Property2ValueUILabel;
	[AutoBindAttribute]
	public UILabel LVValueLabel;	
	[AutoBindAttribute]
	public GameObject Reform;
	[AutoBindAttribute("Reform/ReformValueUILabel")]
	public UILabel ReformValueUILabel;	
	[AutoBindAttribute]
	public UILabel SubStarValueLabel;
	[AutoBindAttribute]
	public UIButton EquipButton;	
	[AutoBindAttribute]
	public UIButton EquipEnhanceButton;
	[AutoBindAttribute]
	public UIButton KongfuEnhanceButton;
	[AutoBindAttribute]
	public UIButton SelectButton;
	#endregion
	
	#region Callback Event
	
	[HideInInspector]
	public event System.Action<EquipKongfuListItemUIController> EventOnIconSpriteClick;
	[HideInInspector]
	public event System.Action<EquipKongfuListItemUIController> EventOnEquipButtonClick;
	[HideInInspector]
	public event System.Action<EquipKongfuListItemUIController> EventOnEquipEnhanceButtonClick;
	[HideInInspector]
	public event System.Action<EquipKongfuListItemUIController> EventOnKongfuEnhanceButtonClick;
	[HideInInspector]
	public event System.Action<EquipKongfuListItemUIController> EventOnSelectButtonClick;
	
	#endregion
	
	
	#region UI Property
	
	[HideInInspector]
	public ulong InstanceId;
	
	#endregion
	
	void Awake()
	{
		// All five clicks are subscribed once here; SetActiveButton decides which of the four
		// buttons is visible.
		UIEventListener.Get(EquipButton.gameObject).onClick += OnEquipButtonClick;
		UIEventListener.Get(EquipEnhanceButton.gameObject).onClick += OnEquipEnhanceButtonClick;
		UIEventListener.Get(KongfuEnhanceButton.gameObject).onClick += OnKongfuEnhanceButtonClick;
		UIEventListener.Get(SelectButton.gameObject).onClick += OnSelectButtonClick;
		UIEventListener.Get(IconSprite.gameObject).onClick += OnIconSpriteClick;
	}
	
	#region Interface For Menu Purpose Only
	
	public override void ClearContext()
	{
		base.ClearContext();
		
		// Clears the subscribers after the base releases the icon, so a row that is set up again
		// starts with no handlers.
		EventOnEquipButtonClick = null;
		EventOnEquipEnhanceButtonClick = null;
		EventOnIconSpriteClick = null;
		EventOnKongfuEnhanceButtonClick = null;
		EventOnSelectButtonClick = null;
	}
	
	public void InitWithEquipInstance(ClientEquipInfo equip, Dictionary<string, SpriteInfo> spriteDict, string buttonName)
	{
		switch (equip.ConfEquipInfo.SubType)
		{
		case EquipSubType.Weapon:
			SetTitle("Weapon");
			break;
		case EquipSubType.Armor:
			SetTitle("Armor");
			break;
		case EquipSubType.Jewelry:
			SetTitle("Jewelry");
			break;
		default:		
			break;
		}
		
		// Throws KeyNotFoundException if spriteDict has no entry for the item's IconRes.
		SetIconSprite(spriteDict[equip.ConfEquipInfo.IconRes]);
		SetActiveButton(buttonName);

		InstanceId = equip.InstanceId;

		UpdateWithEquipInstanceItem(equip);
	}

	public void UpdateWithEquipInstanceItem(ClientEquipInfo equipInfo) 
	{
		SetMark(string.Empty);
		
		SetBackBoard(equipInfo.ConfEquipInfo.Star);
		SetName(equipInfo.ConfEquipInfo.Name);
		SetATK(equipInfo.AttackAdd);
		SetHP(equipInfo.HPAdd);
		// The level cap for equipment is twice the player's bjLevel; e.g. enhance level 7 with
		// bjLevel 15 reads "7/30".
		SetLevel((int)equipInfo.EnhanceLevel, GameClient.instance.playerContext.bjLevel * 2);
		SetSubStar(equipInfo.ConfEquipInfo.SubStar);
		
		ClientCardInfo cardInfo = equipInfo.GetOwner();
		// No owner passes null, which hides the equipped mark.
		SetEquipedWithMark(cardInfo == null? null : cardInfo.CardName);
		
		// Only kongfu rows use reform, so an equipment row always hides it.
		Reform.SetActive(false);
	}	
	
	public void InitWithKongfuInstance(ClientKongfuInfo kongfu, Dictionary<string, SpriteInfo> spriteDict, string buttonName)
	{
		switch (kongfu.ConfKongfuInfo.SubType)
		{
		case KongfuSubType.NeiGong:
			SetTitle("NeiGong");
			break;
		case KongfuSubType.WaiGong:
			SetTitle("WaiGong");
			break;
		case KongfuSubType.QingGong:
			SetTitle("QingGong");
			break;
		case KongfuSubType.QiTaGong:
			SetTitle("QiTaGong");
			break;
		default:
			break;
		}

		SetIconSprite(spriteDict[kongfu.ConfKongfuInfo.IconRes]);
		SetMark(string.Empty);
		
		SetBackBoard(kongfu.ConfKongfuInfo.Star);
		SetName(kongfu.ConfKongfuInfo.Name);
		
		SetKongfuProperties(kongfu);
		
		// Kongfu rows take their cap from EnhanceLevelMax instead of from the player level.
		SetLevel((int)kongfu.EnhanceLevel, kongfu.EnhanceLevelMax);
		
		SetSubStar(kongfu.ConfKongfuInfo.SubStar);
		
		ClientCardInfo cardInfo = kongfu.GetOwner();
		SetEquipedWithMark(cardInfo == null? null : cardInfo.CardName);
		
		InstanceId = kongfu.InstanceId;

		SetActiveButton(buttonName);
	}
	
	public void SetMark(string mark)
	{
		Debug.Log("SetMark " + mark);
		
		// Only "Selected" is a known key; an empty or unknown key hides the overlay.
		if (mark == string.Empty)
		{
			IconMark.gameObject.SetActive(false);
			return;
		}
		
		IconMark.gameObject.SetActive(true);
		SelectedLabel.gameObject.SetActive(false);
		switch (mark)
		{
		case "Selected":
			SelectedLabel.gameObject.SetActive(true);
			break;
		default:
			IconMark.gameObject.SetActive(false);
			break;
		}
		
	}
	
	public void SetEquipedWithMark(string owner)
	{
		// Null or empty hides the mark and leaves the previous card name in the label.
		if (string.IsNullOrEmpty(owner))
		{
			EquipedWithMark.SetActive(false);
		}
		else
		{
			EquipedWithMark.SetActive(true);
			EquipedWithCardNameLabel.text = owner;
		}
	}
	
	public void SetATK(int value)
	{
		// Zero shows a dash rather than 0.
		Property1ValueUILabel.text = value == 0 ? "-" : value.ToString();
	}
	
	public void SetHP(int value)
	{
		Property2ValueUILabel.text = value == 0 ? "-" : value.ToString();
	}
	
	public void SetLevel(int curr, int max)
	{
		LVValueLabel.text = string.Format("{0}/{1}", curr, max);
	}
	
	/// <summary>
	/// At most two properties are shown. The first goes to slot 2 and the second to slot 1. Slots
	/// with no property are shown empty.
	/// </summary>
	private void SetKongfuProperties(ClientKongfuInfo kongfu)
	{
		// A null list leaves both slots empty. PropertiesValue entries show as whole numbers;
		// other entries are treated as ten-thousandths and shown as a percent with one decimal,
		// e.g. 1250 / 10000 * 100 = 12.5 gives "+12.5%".
		List<KeyValuePair<ConfPropertiesNameInfo, int>> list = kongfu.GetEnhancePropertiesList();
		string[] names = {string.Empty, string.Empty};
		string[] values = {string.Empty, string.Empty};
		if (list != null)
		{
			// At most two entries are read, so a longer list is cut off.
			int count = (list.Count < names.Length) ? list.Count : names.Length;
			for (int i = 0; i < count; i++)
			{
				names[i] = list[i].Key.PropertiesName;
				values[i] = (list[i].Key.PropertiesType == PropertiesType.PropertiesValue) ? 
				string.Format("+{0}", list[i].Value.ToString()) : 
				string.Format("+{0:F1}%", (float)list[i].Value / 10000.0f * 100);
			
				if (i == 0)
				{
					SetProperty2(names[i], values[i]);
				}
				else if (i == 1)
				{
					SetProperty1(names[i], values[i]);
				}
				else
				{
					Debug.LogError("Property Out of Range");
				}
			}
		}
		// Writing both slots after the loop clears any slot with no property; e.g. a one-entry
		// list empties slot 1.
		SetProperty2(names[0], values[0]);
		SetProperty1(names[1], values[1]);
		// Reform is shown every time this runs, even when the list is null.
		Reform.SetActive(true);
		ReformValueUILabel.text = kongfu.ReformLevel.ToString();
	}
	
	public void SetProperty1(string properytyName, string properytyValue)
	{
		SetProperty(Property1NameUILabel, properytyName);
		SetProperty(Property1ValueUILabel, properytyValue);
	}
	
	public void SetProperty2(string properytyName, string properytyValue)
	{
		SetProperty(Property2NameUILabel, properytyName);
		SetProperty(Property2ValueUILabel, properytyValue);
	}
	
	private void SetProperty(UILabel label, string value)
	{
		label.text = value;
	}
	
	public void SetSubStar(int value)
	{
		SubStarValueLabel.text = value.ToString();
	}
	
	public void SetActiveButton(string button)
	{
		// All four buttons are hidden, then at most one is shown; an unknown name leaves no button
		// visible.
		EquipButton.gameObject.SetActive(false);
		EquipEnhanceButton.gameObject.SetActive(false);
		KongfuEnhanceButton.gameObject.SetActive(false);
		SelectButton.gameObject.SetActive(false);
		switch (button)
		{
		case "EquipButton":
			EquipButton.gameObject.SetActive(true);
			break;
		case "EquipEnhanceButton":
			EquipEnhanceButton.gameObject.SetActive(true);
			break;
		case "KongfuEnhanceButton":
			KongfuEnhanceButton.gameObject.SetActive(true);
			break;
		case "SelectButton":
			SelectButton.gameObject.SetActive(true);
			break;
		default:
			break;
		}
	}
	
	private void OnIconSpriteClick(GameObject go)
	{
		Debug.Log("OnIconSpriteClick");
		// Handlers receive this row, so they can read its InstanceId.
		if (EventOnIconSpriteClick != null)
		{
			EventOnIconSpriteClick(this);
		}

	}
	
	private void OnEquipButtonClick(GameObject go)
	{
		if (EventOnEquipButtonClick != null)
		{
			EventOnEquipButtonClick(this);
		}
	}
	
	private void OnEquipEnhanceButtonClick(GameObject go)
	{
		if (EventOnEquipEnhanceButtonClick != null)
		{
			EventOnEquipEnhanceButtonClick(this);
		}
	}
	
	private void OnKongfuEnhanceButtonClick(GameObject go)
	{
		if (EventOnKongfuEnhanceButtonClick != null)
		{
			EventOnKongfuEnhanceButtonClick(this);
		}
	}

	private void OnSelectButtonClick(GameObject go)
	{
		if (EventOnSelectButtonClick != null)
		{
			EventOnSelectButtonClick(this);
		}
	}
	
	#endregion
	
}
