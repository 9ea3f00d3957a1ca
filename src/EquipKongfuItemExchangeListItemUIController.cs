/*
 * Renders one row of an exchange shop list from a ClientShopItemInfo and forwards its icon and
 * exchange-button clicks to subscribers. InitWithCardShopItem sets the icon and fragment marker
 * and stores the item in ShopItemInfo. It then calls UpdateWithShopItem, which can also be called
 * alone to refresh the title, price, exchange count, limit text, button state and corner mark.
 * Most setters show or hide child objects by a value or by a fixed string key, so the keys passed
 * to SetTitle, SetMark and SetExchangeDesc must match their switch cases exactly. Awake wires the
 * clicks once, and ClearContext drops the subscribers along with the base icon state.
 */
using UnityEngine;
using System.Collections.Generic;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Config;

public class EquipKongfuItemExchangeListItemUIController : EquipKongfuItemListItemUIControllerBase
{
	#region UI Object
	
	/// <summary>
	/// Overlay on the icon; SetMark hides it, or shows it with one of the two labels below.
	/// </summary>
	[AutoBindAttribute]
	public GameObject IconMark;
	[AutoBindAttribute("IconMark/NotAvialableLabel")]
	public GameObject NotAvialableLabel;
	[AutoBindAttribute("IconMark/TodayLimitedLabel")]
	public GameObject TodayLimitedLabel;
	/// <summary>
	/// Price groups: UpdateWithShopItem makes at most one of Credit, CardSoul, Gold and Guild
	/// visible, each paired with its value label.
	/// </summary>
	[AutoBindAttribute]
	public GameObject Credit;
	[AutoBindAttribute("Credit/CreditValueLabel")]
	public UILabel CreditValueLabel;
	[AutoBindAttribute]
	public GameObject CardSoul;
	[AutoBindAttribute]
	public GameObject Gold;
	[AutoBindAttribute("Gold/GoldValueLabel")]
	public UILabel GoldValueLabel;
	[AutoBindAttribute]
	public GameObject Guild;	
	[AutoBindAttribute("Guild/GuildValueLabel")]
	public UILabel GuildValueLabel;
	[AutoBindAttribute("CardSoul/CardSoulValueLabel")]
	public UILabel CardSoulValueLabel;
	[AutoBindAttribute]
	public GameObject ExchangeCount;
	[AutoBindAttribute("ExchangeCount/ExchangeCountValueLabel")]
	public UILabel ExchangeCountValueLabel;
	/// <summary>
	/// Limit descriptions: SetExchangeDesc shows at most one of these four, and
	/// ExchangeLimitValueLabel carries the remaining count.
	/// </summary>
	[AutoBindAttribute]
	public UILabel ExchangeDescCountLimit;
	[AutoBindAttribute]
	public UILabel ExchangeDescLevelLimited;
	[AutoBindAttribute]
	public UILabel ExchangeDescLevelLimitedValueLable;
	[AutoBindAttribute]
	public UILabel ExchangeDescNoLimit;
	[AutoBindAttribute]
	public UILabel ExchangeDescTodayCountLimit;
	[AutoBindAttribute]
	public UILabel ExchangeLimitValueLabel;
	[AutoBindAttribute]
	public UIButton ExchangeButton;
	
	#endregion
	
	
	#region Callback Event
	
	[HideInInspector]
	public event System.Action<EquipKongfuItemExchangeListItemUIController> EventOnIconSpriteClick;
	[HideInInspector]
	public event System.Action<EquipKongfuItemExchangeListItemUIController> EventOnExchangeButtonClick;
	
	#endregion
	
	
	#region UI Property

	[HideInInspector]
	public ClientShopItemInfo ShopItemInfo {get; private set;}
	
	
	#endregion
	
	void Awake()
	{
		// Clicks are subscribed once per component here; IconSprite comes from the base class.
		UIEventListener.Get(ExchangeButton.gameObject).onClick += OnExchangeButtonClick;
		UIEventListener.Get(IconSprite.gameObject).onClick += OnIconSpriteClick;
	}
	
	#region Interface For Menu Purpose Only
	
	public override void ClearContext()
	{
		// The base clears the icon; nulling the events afterwards means earlier subscribers stop
		// receiving clicks from this row.
		base.ClearContext();

		EventOnIconSpriteClick = null;
		EventOnExchangeButtonClick = null;
	}
	
	public void InitWithCardShopItem(ClientShopItemInfo shopItemInfo, Dictionary<string, SpriteInfo> spriteDict)
	{
		// Throws KeyNotFoundException if spriteDict has no entry for IconRes, and then
		// ShopItemInfo is not assigned.
		SetIconSprite(spriteDict[shopItemInfo.IconRes]);
		SetIsFragment(shopItemInfo.IsFragment());
		this.ShopItemInfo = shopItemInfo;
		UpdateWithShopItem(shopItemInfo);
	}	

	public void UpdateWithShopItem(ClientShopItemInfo shopItemInfo)
	{
		// Gem and Mirror read the equipment subtype, while Kongfu and KongfuManual read the kongfu
		// subtype. An unmatched subtype leaves the current title as it was, while an unmatched
		// item type hides every title.
		switch (shopItemInfo.ItemType)
		{
		case ItemType.Gem:
		case ItemType.Mirror:
			switch (shopItemInfo.confEquipInfo.SubType)
			{
			case EquipSubType.Armor:
				SetTitle("Armor");
				break;
			case EquipSubType.Jewelry:
				SetTitle("Jewelry");
				break;
			case EquipSubType.Weapon:
				SetTitle("Weapon");
				break;
			default:
				break;
			}
			break;
		case ItemType.Kongfu:
		case ItemType.KongfuManual:
			switch (shopItemInfo.confKongfuInfo.SubType)
			{
			case KongfuSubType.NeiGong:
				SetTitle("NeiGong");
				break;
			case KongfuSubType.QingGong:
				SetTitle("QingGong");
				break;
			case KongfuSubType.WaiGong:
				SetTitle("WaiGong");
				break;
			case KongfuSubType.QiTaGong:
				SetTitle("QiTaGong");
				break;
			default:
				break;
			}
			break;
		case ItemType.RandomCaipu:
			SetTitle("Item");
			break;
		default:
			SetTitle(string.Empty);
			break;
		}
		
		// The mark is hidden first and set again only at the end, once the item's limits are
		// known.
		SetMark(string.Empty);
		
		SetBackBoard(shopItemInfo.Star);
		SetName(shopItemInfo.Name);
		// All four prices are zeroed so a row refreshed from a different item shows only the new
		// currency. A nonzero gold price takes precedence over CurrencyPrice; e.g. GoldMoneyPrice
		// 50 with CurrencyType Credit shows only Gold 50.
		SetCredit(0);
		SetCardSoul(0);
		SetGold(0);
		SetGuild(0);
		if (shopItemInfo.GoldMoneyPrice != 0)
		{
			SetGold(shopItemInfo.GoldMoneyPrice);
		}
		else
		{
			switch (shopItemInfo.CurrencyType)
			{
			case CurrencyType.CardSoul:
				SetCardSoul(shopItemInfo.CurrencyPrice);
				break;
			case CurrencyType.Credit:
				SetCredit(shopItemInfo.CurrencyPrice);
				break;
			case CurrencyType.Guild:
				SetGuild(shopItemInfo.CurrencyPrice);
				break;
			default:
				break;
			}
		}
		
		// Only fragments and RandomCaipu items show a count; a count of zero hides the group.
		if (shopItemInfo.IsFragment() || shopItemInfo.ItemType == ItemType.RandomCaipu)
		{
			SetExchangeCount(shopItemInfo.ItemCount);
		}
		else
		{
			SetExchangeCount(0);
		}
		
		// Priority is level limit, then daily limit, then total limit, then none. A max of 0 means
		// no limit of that kind and hides the number; e.g. TodayExchangeCount 2 of
		// TodayExchangeMax 5 shows 3.
		if (shopItemInfo.IsLevelLimited())
		{
			SetExchangeDesc("LevelLimited");
			SetExchangeValue(0, 0);
		}
		else if (shopItemInfo.TodayExchangeMax != 0)
		{
			SetExchangeDesc("TodayCountLimit");
			SetExchangeValue(shopItemInfo.TodayExchangeCount, shopItemInfo.TodayExchangeMax);
		}
		else
		{	
			if (shopItemInfo.TotalExchangeMax != 0)
			{
				SetExchangeDesc("CountLimit");
				SetExchangeValue(shopItemInfo.TotalExchangeCount, shopItemInfo.TotalExchangeMax);
			}
			else
			{
				SetExchangeDesc("NoLimit");
				SetExchangeValue(0, 0);
			}
		}
		
		ClientShopItemInfo.ExchangeableCondType result = shopItemInfo.IsExchangeable();
		// The button is enabled only for ExchangeEnabled; any other condition disables it.
		SetExchangeButtonEnable(result == ClientShopItemInfo.ExchangeableCondType.ExchangeEnabled? true : false);
		
		// Sold-out items use the same TodayLimited mark as daily-limited ones.
		if (shopItemInfo.IsTodayLimited() || shopItemInfo.IsSellout)
		{
			SetMark("TodayLimited");
		}
	}
	
	public void SetMark(string mark)
	{
		Debug.Log("SetMark " + mark);
		
		// An empty mark hides the overlay, and so does an unknown key; a known key shows the
		// overlay with its one label.
		if (mark == string.Empty)
		{
			IconMark.gameObject.SetActive(false);
			return;
		}
		
		IconMark.gameObject.SetActive(true);
		NotAvialableLabel.gameObject.SetActive(false);
		TodayLimitedLabel.gameObject.SetActive(false);
		switch (mark)
		{
		case "NotAvialable":
			NotAvialableLabel.gameObject.SetActive(true);
			break;
		case "TodayLimited":
			TodayLimitedLabel.gameObject.SetActive(true);
			break;
		default:
			IconMark.gameObject.SetActive(false);
			break;
		}
		
	}
	
	public void SetCredit(int value)
	{
		// Zero hides the price group and leaves the old label text in place; the three setters
		// below follow the same rule.
		Credit.SetActive(value == 0 ? false : true);
		if (value != 0)
		{
			CreditValueLabel.text = value == 0 ? "-" : value.ToString();
		}
	}
	
	public void SetCardSoul(int value)
	{
		CardSoul.SetActive(value == 0 ? false : true);
		if (value != 0)
		{
			CardSoulValueLabel.text = value == 0 ? "-" : value.ToString();
		}
	}
	public void SetGold(int value)
	{
		Gold.SetActive(value == 0 ? false : true);
		if (value != 0)
		{
			GoldValueLabel.text = value == 0 ? "-" : value.ToString();
		}
	}
	
	
	public void SetGuild(int value)
	{
		Guild.SetActive(value == 0 ? false : true);
		if (value != 0)
		{
			GuildValueLabel.text = value == 0 ? "-" : value.ToString();
		}
	}
	
	public void SetExchangeCount(int value)
	{
		// Unlike the price setters, this one writes the label text even when the group is hidden.
		ExchangeCount.SetActive(value == 0 ? false : true);
		ExchangeCountValueLabel.text = value.ToString();
	}
	
	public void SetExchangeDesc(string type)
	{
		// All four are hidden first, so switching type never leaves two shown; an unknown type
		// leaves none shown.
		ExchangeDescCountLimit.gameObject.SetActive(false);
		ExchangeDescLevelLimited.gameObject.SetActive(false);
		ExchangeDescNoLimit.gameObject.SetActive(false);
		ExchangeDescTodayCountLimit.gameObject.SetActive(false);
		
		switch (type)
		{
		case "CountLimit":
			ExchangeDescCountLimit.gameObject.SetActive(true);
			break;
		case "LevelLimited":
			ExchangeDescLevelLimited.gameObject.SetActive(true);
			break;
		case "NoLimit":
			ExchangeDescNoLimit.gameObject.SetActive(true);
			break;
		case "TodayCountLimit":
			ExchangeDescTodayCountLimit.gameObject.SetActive(true);
			break;
		default:
			break;
		}
	}
	
	public void SetExchangeValue(int curr, int max)
	{
		// Shows the remaining count, max minus curr; a max of 0 hides the label whatever curr is.
		if (max == 0)
		{
			ExchangeLimitValueLabel.gameObject.SetActive(false);
			return;
		}
		ExchangeLimitValueLabel.gameObject.SetActive(true);
		ExchangeLimitValueLabel.text = string.Format("{0}", max - curr);
	}
	
	public void SetExchangeButtonEnable(bool enable)
	{
		ExchangeButton.isEnabled = enable;
	}
	
	private void OnIconSpriteClick(GameObject go)
	{
		Debug.Log("OnIconSpriteClick");
		// The null check covers the case where no one has subscribed.
		if (EventOnIconSpriteClick != null)
		{
			EventOnIconSpriteClick(this);
		}

	}
	
	private void OnExchangeButtonClick(GameObject go)
	{
		if (EventOnExchangeButtonClick != null)
		{
			EventOnExchangeButtonClick(this);
		}
	}
	
	#endregion
	
}
