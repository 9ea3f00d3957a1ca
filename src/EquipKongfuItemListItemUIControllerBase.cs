/*
 * Shared base for equipment and kongfu list rows. It holds the icon, fragment marker, title, name
 * and rarity-board widgets, along with the setters that drive them. Subclasses call these setters
 * while filling a row and chain their own ClearContext to the one here, which releases the icon
 * sprite.
 */
using UnityEngine;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Config;

public class EquipKongfuItemListItemUIControllerBase : AnyItemListItemUIControllerBase 
{
	#region UI Object
	
	[AutoBindAttribute]
	public GameObject  CopperBoard;
	[AutoBindAttribute]
	public GameObject  GoldBoard;
	[AutoBindAttribute]
	public GameObject  SilverBoard;
	
	[AutoBindAttribute]
	public UISprite IconSprite;
	[AutoBindAttribute]
	public UISprite PuzzleIcon;
	
	[AutoBindAttribute]
	public GameObject ItemTitle;
	[AutoBindAttribute]
	public GameObject KongfuTitle;
	[AutoBindAttribute]
	public GameObject EquipTitle;
	
	[AutoBindAttribute("EquipTitle/EquipTitleLabel")]
	public UILabel EquipTitleLabel;
	[AutoBindAttribute("KongfuTitle/KongfuTitleLabel")]
	public UILabel KongfuTitleLabel;
	[AutoBindAttribute]
	public UILabel NameLabel;
	
	#endregion
	
	#region Interface For Other Controller
	
	public override void ClearContext()
	{
		// Clearing both atlas and name leaves the icon blank until SetIconSprite is called again.
		IconSprite.atlas = null;
		IconSprite.spriteName = null;
	}
	
	public void SetTitle(string title)
	{
		if (ItemTitle != null) ItemTitle.SetActive(false);
		if (KongfuTitle != null) KongfuTitle.SetActive(false);
		if (EquipTitle != null) EquipTitle.SetActive(false);
		
		// Every title is hidden, then at most one is shown. Equipment and kongfu titles take their
		// text from the string table by key. "Item" only shows ItemTitle without setting any text,
		// and any other string, empty included, leaves all titles hidden.
		switch (title)
		{
		case "Item":
			ItemTitle.SetActive(true);
			break;
		case "Weapon":
			EquipTitle.SetActive(true);
			var equipWeaponInfo = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("Weapon", "ST:Weapon");
			EquipTitleLabel.text = equipWeaponInfo.Value;
			break;
		case "Armor":
			EquipTitle.SetActive(true);
			var equipArmorInfo = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("Armor", "ST:Armor");
			EquipTitleLabel.text = equipArmorInfo.Value;
			break;
		case "Jewelry":
			EquipTitle.SetActive(true);
			var equipJewelryInfo = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("Jewelry", "ST:Jewelry");
			EquipTitleLabel.text = equipJewelryInfo.Value;
			break;
		case "NeiGong":
			KongfuTitle.SetActive(true);
			var equipNeiGongInfo = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NeiGong", "ST:NeiGong");
			KongfuTitleLabel.text = equipNeiGongInfo.Value;
			break;
		case "WaiGong":
			KongfuTitle.SetActive(true);
			var equipWaiGongInfo = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("WaiGong", "ST:WaiGong");
			KongfuTitleLabel.text = equipWaiGongInfo.Value;
			break;
		case "QingGong":
			KongfuTitle.SetActive(true);
			var equipQingGongInfo = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("QingGong", "ST:QingGong");
			KongfuTitleLabel.text = equipQingGongInfo.Value;
			break;
		case "QiTaGong":
			KongfuTitle.SetActive(true);
			var equipQiTaGongInfo = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("QiTaGong", "ST:QiTaGong");
			KongfuTitleLabel.text = equipQiTaGongInfo.Value;
			break;
		default:
			break;
		}
				
	}
	
	public void SetIconSprite(SpriteInfo sprite)
	{
		// Atlas and sprite name are replaced together from the same SpriteInfo.
		IconSprite.atlas = sprite.atlas;
		IconSprite.spriteName = sprite.spriteName;
	}

	public void SetIsFragment(bool isFragment)
	{
		PuzzleIcon.gameObject.SetActive(isFragment);
	}

	public void SetBackBoard(int starCount)
	{
		CopperBoard.gameObject.SetActive(false);
		SilverBoard.gameObject.SetActive(false);
		GoldBoard.gameObject.SetActive(false);
		
		// Four or more stars use the gold board and exactly three use silver; anything lower,
		// including 0 or a negative, uses copper.
		if (starCount >= 4)
		{
			GoldBoard.gameObject.SetActive(true);
		}
		else if (starCount == 3)
		{
			SilverBoard.gameObject.SetActive(true);
		}
		else
		{
			CopperBoard.gameObject.SetActive(true);
		}
		
	}
	
	public void SetName(string name)
	{
		NameLabel.text = name;
	}
	
	public void SetAlpha(int value)
	{
		// Does nothing if this object has no UIWidget.
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
		{
			widget.alpha = value;
		}
	}
	
	#endregion
}
