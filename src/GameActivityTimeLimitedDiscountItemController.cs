/*
 * Shows one discounted mall item: icon, name, count, original and current gold price, purchase
 * limit, and sold-out and fragment marks, each set by its own setter. It keeps the mall ID,
 * purchase limit and current price, and passes itself through its click events so a subscriber can
 * read them. SetMaxPurchaseCount must be called before SetIsSoldOut, because SetIsSoldOut reads
 * the stored limit.
 */
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using UnityEngine;

/// <summary>
/// 单个礼包的控制器.
/// </summary>
public class GameActivityTimeLimitedDiscountItemController : UIControllerBase
{
    [AutoBind]
    public UISprite SpriteItem;

    [AutoBind]
    public UILabel LabelItemName;

    [AutoBind]
    public UILabel LabelItemCount;

    [AutoBind]
    public UILabel LabelOriginalGoldValue;

    [AutoBind]
    public UILabel LabelCurrentGoldValue;

    [AutoBind]
    public UILabel LabelMaxPurchaseCount;

    [AutoBind]
    public UILabel LabelLimited;

    [AutoBind]
    public UIButton PriceButton;

    [AutoBind]
    public GameObject SoldOutRoot;

    [AutoBind]
    public UISprite SpriteFragment;

    public event System.Action<GameActivityTimeLimitedDiscountItemController> EventOnDiscountItemPurchaseButtonClick;
    public event System.Action<GameActivityTimeLimitedDiscountItemController> EventOnDiscountItemSpriteClick;

    // 商城ID
    [HideInInspector]
    public int MallItemId
    {
        get;
        private set;
    }

    // 商城最大限购数目
    public int ItemMaxPurchaseCount
    {
        get;
        private set;
    }

    // 商城现价
    public int ItemCurrentPrice
    {
        get;
        private set;
    }

    void Awake()
    {
        UIEventListener.Get(SpriteItem.gameObject).onClick += OnItemSpriteClick;
        UIEventListener.Get(PriceButton.gameObject).onClick += OnPriceButtonClick;
    }

    public void SetMallItemId(int itemId)
    {
        MallItemId = itemId;
    }

    public void SetSprite(SpriteInfo spriteInfo)
    {
        SpriteItem.spriteName = spriteInfo.spriteName;
        SpriteItem.atlas = spriteInfo.atlas;
    }

    public void SetItemName(string name)
    {
        LabelItemName.text = name;
    }

    public void SetItemCount(int itemCount)
    {
        LabelItemCount.text = itemCount.ToString();
    }

    /// <summary>
    /// A limit above 0 shows both limit labels; for example, 3 shows them with the text "3". A
    /// limit of 0 or less hides both labels.
    /// </summary>
    public void SetMaxPurchaseCount(int num)
    {
        ItemMaxPurchaseCount = num;
        NGUITools.SetActive(LabelLimited.gameObject, ItemMaxPurchaseCount > 0);
        NGUITools.SetActive(LabelMaxPurchaseCount.gameObject, ItemMaxPurchaseCount > 0);
        LabelMaxPurchaseCount.text = num.ToString();
    }

    public void SetPrice(int oriPrice, int currPrice)
    {
        // Only the current price is stored, for a subscriber to read on purchase; the original
        // price is used for display only.
        ItemCurrentPrice = currPrice;
        LabelOriginalGoldValue.text = oriPrice.ToString();
        LabelCurrentGoldValue.text = currPrice.ToString();
    }

    public void SetIsSoldOut(bool isSoldOut)
    {
        NGUITools.SetActive(SoldOutRoot, isSoldOut);
		// LabelLimited is toggled only for a limited item: it is hidden while sold out and shown
		// again otherwise.
		if (ItemMaxPurchaseCount > 0)
		{
	        NGUITools.SetActive(LabelLimited.gameObject, !isSoldOut);
		}
    }

    public void SetIsFragment(bool isFragment)
    {
        NGUITools.SetActive(SpriteFragment.gameObject, isFragment);
    }

    public void OnPriceButtonClick(GameObject go)
    {
        if (EventOnDiscountItemPurchaseButtonClick != null)
        {
            // Passes this controller so the subscriber can read MallItemId, ItemMaxPurchaseCount
            // and ItemCurrentPrice.
            EventOnDiscountItemPurchaseButtonClick(this);
        }
    }

    public void OnItemSpriteClick(GameObject go)
    {
        if (EventOnDiscountItemSpriteClick != null)
        {
            EventOnDiscountItemSpriteClick(this);
        }
    }

    /// <summary>
    /// Removes both event subscribers when the item is reset.
    /// </summary>
    public override void ClearContext()
    {
        EventOnDiscountItemPurchaseButtonClick = null;
        EventOnDiscountItemSpriteClick = null;
    }
}
