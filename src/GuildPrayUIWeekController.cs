/*
 * Fills a weekly best-prayer panel from either of two protocol result types whose
 * BestPrayResultOfWeek members are read the same way. Each kongfu item id in the result becomes a
 * reward entry with its icon path looked up through PlayerContext. SetActivityRewardItemInfo then
 * spreads those entries over five fixed reward slots. The pray point, contribution and name labels
 * are filled and the panel is shown, while a null result hides the whole panel instead. The slot
 * array is built lazily on first access, and ClearContext hides the slots only once that array
 * exists.
 */
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class GuildPrayUIWeekController : UIControllerBase
{
    /// <summary>
    /// The five slots in declaration order become RewardItemList, so list entry 0 goes to Kongfu01
    /// and entry 4 to Kongfu05.
    /// </summary>
    [AutoBind]
    public GetItemUIItemController Kongfu01;
    [AutoBind]
    public GetItemUIItemController Kongfu02;
    [AutoBind]
    public GetItemUIItemController Kongfu03;
    [AutoBind]
    public GetItemUIItemController Kongfu04;
    [AutoBind]
    public GetItemUIItemController Kongfu05;
    [AutoBind]
    public UILabel CountPray;
    [AutoBind]
    public UILabel CountGetReward;
    [AutoBind]
    public UILabel NameLabel;

    /// <summary>
    /// Stays null until RewardItemList is first read, which is how ClearContext knows whether there
    /// are slots to hide.
    /// </summary>
    private GetItemUIItemController[] _rewardItemList;

    /// <summary>
    /// Handles the GuildPrayInfoAck form of the weekly result; the other overload repeats the same
    /// steps for the GuildPrayAck form, so a change to one usually belongs in both.
    /// </summary>
    internal void SetUpForStart(GuildPrayInfoAck.BestPrayResultOfWeek bestPrayResultOfWeek, Dictionary<string, SpriteInfo> spriteDict)
    {
        if (bestPrayResultOfWeek != null)
        {
            var RewardKongfu = new List<ClientDaoChangActivity.DaoChangRewardItemInfo>();
            foreach (var itemId in bestPrayResultOfWeek.KongfuList)
            {
                var rewardKongfu = new ClientDaoChangActivity.DaoChangRewardItemInfo();
                rewardKongfu.ItemId = itemId;
                rewardKongfu.ItemName = null;
                rewardKongfu.ItemNum = 0;
                rewardKongfu.ItemType = ItemType.Kongfu;

                string iconPath;
                string iconResPath;
                bool isFragment = false;
                // The icon path is set only when the lookup succeeds; on failure the entry keeps
                // whatever IconPath a new object starts with.
                if (PlayerContext.GetDetailFromItemIdAndType(ItemType.Kongfu, itemId, out iconPath, out iconResPath, ref isFragment))
                {
                    rewardKongfu.IconPath = iconPath;
                }

                // The entry is marked as not a fragment whatever the lookup wrote into isFragment.
                rewardKongfu.IsFragment = false;

                RewardKongfu.Add(rewardKongfu);
            }

            // Null is passed as the click action for every shown slot.
            this.SetActivityRewardItemInfo(RewardKongfu, spriteDict, null);

            setCountPray(bestPrayResultOfWeek.PrayPoint.ToString());
            setCountGetReward(bestPrayResultOfWeek.ContributeOfferToAll.ToString());
            setBestName(bestPrayResultOfWeek.Name.ToString());

            // The panel is activated only after all slots and labels are filled.
            ShowAllSprite();
        }
        else
        {
            HideAllSprite();
        }
    }

    /// <summary>
    /// Same steps as the GuildPrayInfoAck overload, reading the matching fields from the
    /// GuildPrayAck result.
    /// </summary>
    internal void SetUpForStart(GuildPrayAck.BestPrayResultOfWeek bestPrayResultOfWeek, Dictionary<string, SpriteInfo> spriteDict)
    {
        if (bestPrayResultOfWeek != null)
        {
            var RewardKongfu = new List<ClientDaoChangActivity.DaoChangRewardItemInfo>();
            foreach (var itemId in bestPrayResultOfWeek.KongfuList)
            {
                var rewardKongfu = new ClientDaoChangActivity.DaoChangRewardItemInfo();
                rewardKongfu.ItemId = itemId;
                rewardKongfu.ItemName = null;
                rewardKongfu.ItemNum = 0;
                rewardKongfu.ItemType = ItemType.Kongfu;

                string iconPath;
                string iconResPath;
                bool isFragment = false;
                if (PlayerContext.GetDetailFromItemIdAndType(ItemType.Kongfu, itemId, out iconPath, out iconResPath, ref isFragment))
                {
                    rewardKongfu.IconPath = iconPath;
                }

                rewardKongfu.IsFragment = false;

                RewardKongfu.Add(rewardKongfu);
            }

            this.SetActivityRewardItemInfo(RewardKongfu, spriteDict, null);

            setCountPray(bestPrayResultOfWeek.PrayPoint.ToString());
            setCountGetReward(bestPrayResultOfWeek.ContributeOfferToAll.ToString());
            setBestName(bestPrayResultOfWeek.Name.ToString());

            ShowAllSprite();
        }
        else
        {
            HideAllSprite();
        }
    }

    /// <summary>
    /// Built on first read from the five bound slots and reused afterwards; its length of five caps
    /// how many reward items can show.
    /// </summary>
    public GetItemUIItemController[] RewardItemList
    {
        get
        {
            if (_rewardItemList == null)
            {
                _rewardItemList = new GetItemUIItemController[]
                {
                    Kongfu01,

                    Kongfu02,

                    Kongfu03,

                    Kongfu04,

                    Kongfu05
                };
            }

            return _rewardItemList;
        }
    }

    /// <summary>
    /// Slot i shows dropItemList[i] and gets the click action, and slots past the list's end are
    /// hidden. For example, three items leave slots 0 to 2 active and slots 3 and 4 hidden, while
    /// seven items show only the first five.
    /// </summary>
    public void SetActivityRewardItemInfo(List<ClientDaoChangActivity.DaoChangRewardItemInfo> dropItemList, Dictionary<string, SpriteInfo> spriteDic, Action<ItemType, int> onClick)
    {
        for (int i = 0; i < RewardItemList.Length; i++)
        {
            if (i < dropItemList.Count)
            {
                RewardItemList[i].gameObject.SetActive(true);
                RewardItemList[i].SetDaoChangRewardItem(dropItemList[i], spriteDic, false);
                RewardItemList[i].SetIconSpriteClickAction(onClick);
            }
            else
            {
                RewardItemList[i].gameObject.SetActive(false);
            }
        }
    }

    public void setCountPray(string value)
    {
        this.CountPray.text = value;
    }

    public void setCountGetReward(string value)
    {
        this.CountGetReward.text = value;
    }

    public void setBestName(string name)
    {
        this.NameLabel.text = name;
    }

    // 加载数据加载中
    public void HideAllSprite()
    {
        // Deactivates the panel's whole GameObject, not just its sprites.
        this.gameObject.SetActive(false);
    }

    // 加载数据完成 显示数据
    public void ShowAllSprite()
    {
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the reward slots but leaves the labels holding their last text.
    /// </summary>
    public override void ClearContext()
    {
        if (_rewardItemList != null)
        {
            foreach (var item in _rewardItemList)
            {
                item.gameObject.SetActive(false);
            }
        }
    }
}
