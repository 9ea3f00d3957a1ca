/*
 * Keeps this PlayerContext's card state in step with the server and answers team-building
 * questions from it. Server acks and notifications rewrite clientCardInfoDict, the fragment list
 * and card fields. They stamp LastBattleTeamInfoUpdateTime, LastCardPackageUpdateTime or
 * LastCardFragmentListUpdateTime, some call RecalcFightPower, and then they raise the matching
 * Event delegate, so listeners read state that is already updated. Request methods only build a
 * message and send it through _serverConnection, and their outcome arrives later through the ack
 * handlers. The team helpers read battleTeamCardList, battleTeamGridList, clientEquipDict and
 * clientKongfuDict to vet a placement, build link info or a PlayerBattleTeamInfo, and test whether
 * auto-equip would change a card.
 */
using System;
using System.Collections.Generic;
using Quaterex;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.BattleSimulater;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.LibClient;
using Quaterex.ProjectM.Protocol;

namespace Quaterex.ProjectM.Core
{
    using NameIdList = List<int>;
    using CardList = List<ClientCardInfo>;
    using FragmentInfoList = List<ClientCardFragmentInfo>;
    using Protocol;

    public partial class PlayerContext : IClientEventHandler
    {
        // 已经上线的 含守灵的个数
        public int BattleTeamFightingCurrCountMax
        {
            // Walks slot indices from 0 and returns one past the last slot of the unbroken
            // unlocked run. For example, with unlock levels 1, 5 and 10 and bjLevel 7, slots 0 and
            // 1 pass, slot 2 fails, and the result is 2.
            get
            {
                // Starts at 1, so the result is at least 1 even when slot 0 has no config or is
                // still locked.
                int retCount = 1;
                for (int i = 0; i < ConstDefine.BattleTeamFightingCount; i++)
                {
                    ConfBattleTeamSlotUnlock conf = LogicDataHelper.ConfigDataLoader.GetBattleTeamSlotUnlock(i);
                    if (conf != null && (long)conf.UnlockPlayerLevel <= bjLevel)
                    {
                        retCount = i + 1;
                    }
                    else
                    {
                        // Stops at the first missing or locked slot, so an unlocked slot after a
                        // locked one is never counted.
                        break;
                    }
                }

                return retCount;
            }
        }

        /// <summary>
        /// Counts the non-null team entries whose slot index is at most 4. The instance id is not
        /// checked, so an empty placeholder entry in such a slot is counted too.
        /// </summary>
        public int GetBattleTeamFightingCurrCount()
        {
            // 上阵的个数
            int currFightCount = 0;
            foreach (var cardInfo in battleTeamCardList)
            {
                if (cardInfo == null || cardInfo.BattleTeamSlotIndex > 4)
                {
                    continue;
                }
                currFightCount += 1;
            }

            return currFightCount;
        }

        /// <summary>
        /// Works in two passes. The first gathers the NameId of every placed card and of every
        /// accompany card into one list, keeping duplicates. The second gives that complete list to
        /// each card's UpdateCardLink. The passes must stay separate, because a card updated during
        /// the first pass would only see the cards gathered so far.
        /// </summary>
        public void UpdateBattleTeamCardLinkInfo()
        {
            NameIdList idList = new NameIdList();
            for (int i = 0; i < battleTeamCardList.Count; i++)
            {
                ClientCardInfo cardInfo = battleTeamCardList[i];
                if (cardInfo != null && cardInfo.CardInstanceId != 0)
                {
                    idList.Add(cardInfo.ConfCardInfo.NameId);
                }
                // An accompany card is collected whenever it is non-null, even if its host entry
                // has instance id 0.
                if (cardInfo != null && cardInfo.AccompanyCard != null)
                {
                    idList.Add(cardInfo.AccompanyCard.ConfCardInfo.NameId);
                }
            }

            // Runs only after idList holds the whole team, so every card and accompany card
            // evaluates its links against the same full set.
            battleTeamCardList.ForEach(c =>
            {
                if (c != null && c.CardInstanceId != 0)
                {
                    c.UpdateCardLink(idList);
                }
                if (c != null && c.AccompanyCard != null)
                {
                    c.AccompanyCard.UpdateCardLink(idList);
                }
            });
        }

        // 将protocol转换为list，保留protocol中的项
        public static NameIdList GetCardNameIdList(List<ProBattleSlotInfo> battleTeam)
        {
            // Order of the result follows the slot list, with each main card followed by its
            // accompany card. A card id with no config entry is dropped without leaving a gap.
            NameIdList nameIdList = new NameIdList();
            foreach (ProBattleSlotInfo slotInfo in battleTeam)
            {
                ConfCardInfo conf = LogicDataHelper.ConfigDataLoader.GetCardInfo(slotInfo.Card.Card.CardId);
                if (conf != null)
                {
                    nameIdList.Add(conf.NameId);
                }
                if (slotInfo.Card.AccompanyCard != null)
                {
                    conf = LogicDataHelper.ConfigDataLoader.GetCardInfo(slotInfo.Card.AccompanyCard.CardId);
                    if (conf != null)
                    {
                        nameIdList.Add(conf.NameId);
                    }
                }
            }

            return nameIdList;
        }

        /// <summary>
        /// Returns true only when the caller's time is strictly earlier than
        /// LastBattleTeamInfoUpdateTime, meaning the caller's snapshot predates the last refresh.
        /// An equal time returns false.
        /// </summary>
        public bool IsBattleTeamUpdate(System.DateTime time)
        {
            if (time < LastBattleTeamInfoUpdateTime)
            {
                return true;
            }

            return false;
        }

        // 0 ok
        // 1 有相同的卡牌或者有相同的伴星
        // 2 未找到指定的卡牌
        public int CheckBattleTeamCardChange(int srcCardIndex, ulong srcCardInstanceId, ulong cardInstanceId)
        {
            // The candidate card is resolved from clientCardInfoDict by instance id. Code 2 covers
            // both a missing key and a null entry.
            ClientCardInfo cardInfo = null;
            if (!clientCardInfoDict.TryGetValue(cardInstanceId, out cardInfo) || cardInfo == null)
            {
                return 2;
            }

            for (int i = 0; i < battleTeamCardList.Count; i++)
            {
                ClientCardInfo dstCard = battleTeamCardList[i];
                if (dstCard == null || dstCard.CardInstanceId == 0)
                {
                    continue;
                }

                // Runs before the skip of the card being replaced, so an accompany card with the
                // candidate's NameId blocks the move even in the slot being switched.
                if (dstCard.AccompanyCard != null)
                {
                    if (dstCard.AccompanyCard.NameId == cardInfo.NameId)
                    {
                        return 1;
                    }
                }

                // The card that the candidate would replace is skipped by instance id, so it never
                // conflicts with its own replacement.
                if (dstCard.CardInstanceId == srcCardInstanceId)
                {
                    continue;
                }

                // 当前手动卡牌在switch时，卡牌id相同的，允许切换
                if ((i != srcCardIndex) &&
                    dstCard.NameId == cardInfo.NameId)
                {
                    return 1;
                }
            }
            // For example, take a candidate with NameId 7. If slot srcCardIndex holds another copy
            // of NameId 7, the switch is allowed and 0 is returned. If slot 3 holds NameId 7, the
            // result is 1.
            return 0;
        }

        /// <summary>
        /// Returns 1 when the candidate accompany card shares a CharacterNameSpell with any placed
        /// main card, or with an accompany card other than the one being replaced. Otherwise it
        /// returns 0. It compares CharacterNameSpell, not the NameId that CheckBattleTeamCardChange
        /// uses, and it never returns 2.
        /// </summary>
        public int CheckAccompanyCardChange(ulong srcCardInstanceId, ulong cardInstanceId)
        {
            // Looks the card up through GameClient.instance.playerContext rather than reading this
            // instance's dictionary directly.
            ClientCardInfo cardInfo = GameClient.instance.playerContext.GetClientCardInfoById(cardInstanceId);
            for (int i = 0; i < battleTeamCardList.Count; i++)
            {
                ClientCardInfo dstCard = battleTeamCardList[i];
                if (dstCard == null || dstCard.CardInstanceId == 0)
                {
                    continue;
                }

                // Main cards get no exemption. A main card of the same character blocks the
                // accompany card even in the slot being edited.
                if (dstCard.ConfCardInfo.CharacterNameSpell == cardInfo.ConfCardInfo.CharacterNameSpell)
                {
                    return 1;
                }
                // Only the accompany card being swapped out is exempt, identified by
                // srcCardInstanceId.
                if (dstCard.AccompanyCard != null &&
                    dstCard.AccompanyCard.CardInstanceId != srcCardInstanceId &&
                    dstCard.AccompanyCard.ConfCardInfo.CharacterNameSpell == cardInfo.ConfCardInfo.CharacterNameSpell)
                {
                    return 1;
                }
            }

            return 0;
        }

        /// <summary>
        /// Maps only code 1 to the localized string from the string table. Codes 0, 2 and any other
        /// value return an empty string.
        /// </summary>
        public string GetReasonForCheckBattleTeamCardChange(int retOfCheckBattleTeamCardChange)
        {
            string reason = string.Empty;
            switch (retOfCheckBattleTeamCardChange)
            {
                case 1:
                    //csv：提示:<color=red>上阵勇士不可重复喔</color>
                    reason = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("BattleTeamUI_SameCardId", string.Empty).Value;
                    break;
            }
            return reason;
        }

        /// <summary>
        /// Builds a new PlayerBattleTeamInfo whose lists are new. The card entries are the same
        /// ClientCardInfo objects that battleTeamCardList holds, so changing one of them changes
        /// the live team.
        /// </summary>
        public PlayerBattleTeamInfo GetPlayerBattleTeamInfo()
        {
            PlayerBattleTeamInfo team = new PlayerBattleTeamInfo();
            foreach (ClientCardInfo cardInfo in battleTeamCardList)
            {
                team.CardInfoList.Add(cardInfo);
            }
            foreach (Vector2D v in battleTeamGridList)
            {
                team.ActorInitGridIndex.Add(v);
            }
            return team;
        }

        /// <summary>
        /// Rebuilds the team in place from protocol slots. Both lists are cleared first, so
        /// anything already held in team is lost.
        /// </summary>
        public static void InitTeamInfoFromSlotInfo(PlayerBattleTeamInfo team, List<ProBattleSlotInfo> slotInfoList)
        {
            team.CardInfoList.Clear();
            team.ActorInitGridIndex.Clear();

            // The full name list is built before any card is created, so each
            // ClientCardInfo.InitClientCardInfo call sees the whole team's NameIds for link
            // evaluation.
            NameIdList nameIdList = GetCardNameIdList(slotInfoList);
            foreach (ProBattleSlotInfo s in slotInfoList)
            {
                ClientCardInfo cardInfo = ClientCardInfo.InitClientCardInfo(s, nameIdList);

                team.CardInfoList.Add(cardInfo);
                // Grid positions are added only for fighting slots. ActorInitGridIndex can
                // therefore be shorter than CardInfoList, and it follows the order of
                // slotInfoList, not the slot index.
                if (cardInfo.BattleTeamSlotIndex < ConstDefine.BattleTeamFightingCount)
                {
                    team.ActorInitGridIndex.Add(new Vector2D { X = s.Grid.X, Y = s.Grid.Y });
                }
            }
        }


        /// <summary>
        /// For the card in the given slot, this picks, for each equip slot and then each kongfu
        /// slot, the best candidate among owned items of that slot's subtype that are unowned or
        /// already owned by this card. It returns true if any slot's current item differs from that
        /// pick in id or enhance level. Items linked in the card's config are preferred. Other
        /// wearable items are used only when no linked item exists.
        /// </summary>
        public bool TestBattleTeamSlotNeedAutoEquip(int battleTeamIndex)
        {
            ClientCardInfo cardInfo = battleTeamCardList.Find(c => c != null && c.BattleTeamSlotIndex == battleTeamIndex);
            // An empty slot, or a card with CardId 0, never needs auto-equip.
            if (cardInfo == null || cardInfo.CardId == 0)
            {
                return false;
            }

            ConfCardInfo cardConfigInfo = cardInfo.ConfCardInfo;

            int changeCount = 0;

            for (int i = 0; i < ConstDefine.CardEquipMax; i++)
            {
                // Each equip index maps to one subtype, and only items of that subtype compete for
                // the index.
                var currSubType = GetEquipSubType(i);

                // These hold the id and instance id of the item currently being examined, and they
                // are overwritten on every iteration.
                UInt64 bestEquipInstanceId = 0; int bestEquipId = 0;
                List<MyTuple> linkEquipInstanceIdList = new List<MyTuple>();

                // This is set once any linked item is seen in the scan for this slot and is not
                // reset, so later unlinked items stop entering the fallback list. That does not
                // alter the result, because the fallback list is read only when the linked list
                // stays empty.
                UInt64 justWearableEquipInstanceId = 0;
                List<MyTuple> justWearableEquipInstanceIdList = new List<MyTuple>();

                foreach (var equipDictInfo in clientEquipDict)
                {
                    ClientEquipInfo equipInfo = equipDictInfo.Value;

                    bestEquipInstanceId = equipInfo.InstanceId;
                    bestEquipId = equipInfo.EquipId;
                    ConfEquip equipConfInfo = equipInfo.ConfEquipInfo;
                    if (bestEquipId == 0 || bestEquipInstanceId == 0 || equipConfInfo == null)
                    {
                        continue;
                    }
                    if (equipConfInfo.SubType != currSubType)
                    {
                        continue;
                    }
                    // Skips an item worn by another card. An item already on this card stays in
                    // the running, so the currently worn item is compared with the alternatives.
                    if (equipInfo.OwnerCard != null && equipInfo.OwnerCard.CardInstanceId != 0 && equipInfo.OwnerCard.CardInstanceId != cardInfo.CardInstanceId)
                    {
                        continue;
                    }

                    // An item is linked when its EquipId appears in the card config's EquipLink.
                    // Tuples hold instance id, SubStar, enhance level and EquipId in that order.
                    foreach (CardInfoEquipLink cardInfoEquipLink in cardConfigInfo.EquipLink)
                    {
                        if (cardInfoEquipLink.EquipId == bestEquipId)
                        {
                            linkEquipInstanceIdList.Add(new MyTuple(bestEquipInstanceId, equipConfInfo.SubStar, equipInfo.EnhanceLevel, equipInfo.EquipId));
                            justWearableEquipInstanceId = bestEquipInstanceId;
                            break;
                        }
                    }

                    if (justWearableEquipInstanceId == 0)
                    {
                        justWearableEquipInstanceIdList.Add(new MyTuple(bestEquipInstanceId, equipConfInfo.SubStar, equipInfo.EnhanceLevel, equipInfo.EquipId));
                    }
                }

                // Linked items are sorted by enhance level, highest first, and ties go to the
                // larger instance id. SubStar is ignored here.
                if (linkEquipInstanceIdList.Count > 0)
                {
                    //！！！Tuple类的方法
                    linkEquipInstanceIdList.Sort((a, b) =>
                    {
                        if (b.Item3 != a.Item3)
                            return (int)(b.Item3 - a.Item3);
                        return b.Item1.CompareTo(a.Item1);
                    });

                    // Counts a change when the slot is empty or the worn item differs from the top
                    // pick in EquipId or enhance level. Instance id is not compared, so a
                    // different copy of the same equip at the same level counts as no change.
                    if (cardInfo.CardEquipList[i] == null || cardInfo.CardEquipList[i].EquipId != linkEquipInstanceIdList[0].Item4 || cardInfo.CardEquipList[i].EnhanceLevel != linkEquipInstanceIdList[0].Item3)
                    {
                        changeCount += 1;
                    }
                }
                else if (justWearableEquipInstanceIdList.Count > 0)
                {
                    //！！！Tuple类的方法
                    justWearableEquipInstanceIdList.Sort((a, b) =>
                    {
                        // Fallback items are sorted by SubStar first, then enhance level, then
                        // instance id, all descending. For example, SubStar 3 at level 1 ranks
                        // above SubStar 2 at level 9.
                        if (b.Item2 != a.Item2)
                        {
                            return b.Item2 - a.Item2;
                        }
                        else
                        {
                            if (b.Item3 != a.Item3)
                                return (int)(b.Item3 - a.Item3);
                            return b.Item1.CompareTo(a.Item1);
                        }
                    });

                    // Same change test as for linked items, applied to the top fallback item.
                    if (cardInfo.CardEquipList[i] == null || cardInfo.CardEquipList[i].EquipId != justWearableEquipInstanceIdList[0].Item4 || cardInfo.CardEquipList[i].EnhanceLevel != justWearableEquipInstanceIdList[0].Item3)
                    {
                        changeCount += 1;
                    }
                }
            }


            /*
            * 
            //kongfu///////
            */


            for (int i = 0; i < ConstDefine.CardKongfuMax; i++)
            {
                // The kongfu pass repeats the equip logic with GetKongfuSubType, clientKongfuDict,
                // the config's KongfuLink and CardKongfuList, and adds to the same changeCount.
                var currSubType = GetKongfuSubType(i);

                UInt64 bestKongfuInstanceId = 0; int bestKongfuId = 0;
                List<MyTuple> linkKongfuInstanceIdList = new List<MyTuple>();

                UInt64 justWearableKongfuInstanceId = 0;
                List<MyTuple> justWearableKongfuInstanceIdList = new List<MyTuple>();

                foreach (var kongfuDictInfo in clientKongfuDict)
                {
                    ClientKongfuInfo kongfuInfo = kongfuDictInfo.Value;

                    bestKongfuInstanceId = kongfuInfo.InstanceId;
                    bestKongfuId = kongfuInfo.KongfuId;
                    ConfKongfu kongfuConfInfo = kongfuInfo.ConfKongfuInfo;
                    if (bestKongfuId == 0 || bestKongfuInstanceId == 0 || kongfuConfInfo == null)
                    {
                        continue;
                    }
                    if (kongfuConfInfo.SubType != currSubType)
                    {
                        continue;
                    }
                    if (kongfuInfo.OwnerCard != null && kongfuInfo.OwnerCard.CardInstanceId != 0 && kongfuInfo.OwnerCard.CardInstanceId != cardInfo.CardInstanceId)
                    {
                        continue;
                    }

                    // A kongfu is linked when its KongfuId appears in the card config's
                    // KongfuLink.
                    foreach (CardInfoKongfuLink cardInfoKongfuLink in cardConfigInfo.KongfuLink)
                    {
                        if (cardInfoKongfuLink.KongfuId == bestKongfuId)
                        {
                            linkKongfuInstanceIdList.Add(new MyTuple(bestKongfuInstanceId, kongfuConfInfo.SubStar, kongfuInfo.EnhanceLevel, kongfuInfo.KongfuId));
                            justWearableKongfuInstanceId = bestKongfuInstanceId;
                            break;
                        }
                    }

                    if (justWearableKongfuInstanceId == 0)
                    {
                        justWearableKongfuInstanceIdList.Add(new MyTuple(bestKongfuInstanceId, kongfuConfInfo.SubStar, kongfuInfo.EnhanceLevel, kongfuInfo.KongfuId));
                    }
                }

                // Linked kongfu are ranked by enhance level, then instance id, both descending.
                if (linkKongfuInstanceIdList.Count > 0)
                {
                    //！！！Tuple类的方法
                    linkKongfuInstanceIdList.Sort((a, b) =>
                    {
                        if (b.Item3 != a.Item3)
                            return (int)(b.Item3 - a.Item3);
                        return b.Item1.CompareTo(a.Item1);
                    });

                    if (cardInfo.CardKongfuList[i] == null || cardInfo.CardKongfuList[i].KongfuId != linkKongfuInstanceIdList[0].Item4 || cardInfo.CardKongfuList[i].EnhanceLevel != linkKongfuInstanceIdList[0].Item3)
                    {
                        changeCount += 1;
                    }
                }
                else if (justWearableKongfuInstanceIdList.Count > 0)
                {
                    //！！！Tuple类的方法
                    justWearableKongfuInstanceIdList.Sort((a, b) =>
                    {
                        // Fallback kongfu are ranked by SubStar, then enhance level, then instance
                        // id, all descending.
                        if (b.Item2 != a.Item2)
                        {
                            return b.Item2 - a.Item2;
                        }
                        else
                        {
                            if (b.Item3 != a.Item3)
                                return (int)(b.Item3 - a.Item3);
                            return b.Item1.CompareTo(a.Item1);
                        }
                    });

                    // Counts a change when the kongfu slot is empty or differs from the top pick
                    // in KongfuId or enhance level.
                    if (cardInfo.CardKongfuList[i] == null || cardInfo.CardKongfuList[i].KongfuId != justWearableKongfuInstanceIdList[0].Item4 || cardInfo.CardKongfuList[i].EnhanceLevel != justWearableKongfuInstanceIdList[0].Item3)
                    {
                        changeCount += 1;
                    }
                }
            }

            // True if any equip or kongfu slot counted a change.
            return changeCount == 0 ? false : true;
        }

        /// <summary>
        /// Runs the same best-item test as TestBattleTeamSlotNeedAutoEquip on the slot's accompany
        /// card, not the host card. It also skips each equip or kongfu index whose accompany unlock
        /// entry is missing or whose required level is above the playerLevel passed in. bjLevel is
        /// not used.
        /// </summary>
        public bool TestBattleTeamAccompanyNeedAutoEquip(int battleTeamIndex, int playerLevel)
        {
            ClientCardInfo cardInfo = battleTeamCardList.Find(c => c != null && c.BattleTeamSlotIndex == battleTeamIndex);
            if (cardInfo == null || cardInfo.CardId == 0 || cardInfo.AccompanyCard == null)
            {
                return false;
            }

            // From here on cardInfo is the accompany card, so its own EquipLink, KongfuLink and
            // worn lists drive the test, and ownership checks compare against its instance id.
            cardInfo = cardInfo.AccompanyCard;

            ConfCardInfo cardConfigInfo = cardInfo.ConfCardInfo;

            int changeCount = 0;

            for (int i = 0; i < ConstDefine.CardEquipMax; i++)
            {
                // Equip index i counts only if an unlock entry exists and EquipUnlockPlayerLevel
                // is at most playerLevel. For example, a requirement of 30 with playerLevel 25
                // skips the index entirely.
                var unlockInfo = LogicDataHelper.ConfigDataLoader.GetAccompanyEquipKongfuUnlock(i);
                if (unlockInfo == null || unlockInfo.EquipUnlockPlayerLevel > playerLevel)
                {
                    continue;
                }

                var currSubType = GetEquipSubType(i);

                UInt64 bestEquipInstanceId = 0; int bestEquipId = 0;
                List<MyTuple> linkEquipInstanceIdList = new List<MyTuple>();

                UInt64 justWearableEquipInstanceId = 0;
                List<MyTuple> justWearableEquipInstanceIdList = new List<MyTuple>();

                // The scan, ranking and change test below match the host-card version step for
                // step.
                foreach (var equipDictInfo in clientEquipDict)
                {
                    ClientEquipInfo equipInfo = equipDictInfo.Value;

                    bestEquipInstanceId = equipInfo.InstanceId;
                    bestEquipId = equipInfo.EquipId;
                    ConfEquip equipConfInfo = equipInfo.ConfEquipInfo;
                    if (bestEquipId == 0 || bestEquipInstanceId == 0 || equipConfInfo == null)
                    {
                        continue;
                    }
                    if (equipConfInfo.SubType != currSubType)
                    {
                        continue;
                    }
                    if (equipInfo.OwnerCard != null && equipInfo.OwnerCard.CardInstanceId != 0 && equipInfo.OwnerCard.CardInstanceId != cardInfo.CardInstanceId)
                    {
                        continue;
                    }

                    foreach (CardInfoEquipLink cardInfoEquipLink in cardConfigInfo.EquipLink)
                    {
                        if (cardInfoEquipLink.EquipId == bestEquipId)
                        {
                            linkEquipInstanceIdList.Add(new MyTuple(bestEquipInstanceId, equipConfInfo.SubStar, equipInfo.EnhanceLevel, equipInfo.EquipId));
                            justWearableEquipInstanceId = bestEquipInstanceId;
                            break;
                        }
                    }

                    if (justWearableEquipInstanceId == 0)
                    {
                        justWearableEquipInstanceIdList.Add(new MyTuple(bestEquipInstanceId, equipConfInfo.SubStar, equipInfo.EnhanceLevel, equipInfo.EquipId));
                    }
                }

                if (linkEquipInstanceIdList.Count > 0)
                {
                    //！！！Tuple类的方法
                    linkEquipInstanceIdList.Sort((a, b) =>
                    {
                        if (b.Item3 != a.Item3)
                            return (int)(b.Item3 - a.Item3);
                        return b.Item1.CompareTo(a.Item1);
                    });

                    if (cardInfo.CardEquipList[i] == null || cardInfo.CardEquipList[i].EquipId != linkEquipInstanceIdList[0].Item4 || cardInfo.CardEquipList[i].EnhanceLevel != linkEquipInstanceIdList[0].Item3)
                    {
                        changeCount += 1;
                    }
                }
                else if (justWearableEquipInstanceIdList.Count > 0)
                {
                    //！！！Tuple类的方法
                    justWearableEquipInstanceIdList.Sort((a, b) =>
                    {
                        if (b.Item2 != a.Item2)
                        {
                            return b.Item2 - a.Item2;
                        }
                        else
                        {
                            if (b.Item3 != a.Item3)
                                return (int)(b.Item3 - a.Item3);
                            return b.Item1.CompareTo(a.Item1);
                        }
                    });

                    if (cardInfo.CardEquipList[i] == null || cardInfo.CardEquipList[i].EquipId != justWearableEquipInstanceIdList[0].Item4 || cardInfo.CardEquipList[i].EnhanceLevel != justWearableEquipInstanceIdList[0].Item3)
                    {
                        changeCount += 1;
                    }
                }
            }


            /*
            * 
            //kongfu///////
            */


            for (int i = 0; i < ConstDefine.CardKongfuMax; i++)
            {
                // Kongfu indices use the same unlock entry as equip indices but check
                // KongfuUnlockPlayerLevel, so an index can be open for equip and closed for
                // kongfu.
                var unlockInfo = LogicDataHelper.ConfigDataLoader.GetAccompanyEquipKongfuUnlock(i);
                if (unlockInfo == null || unlockInfo.KongfuUnlockPlayerLevel > playerLevel)
                {
                    continue;
                }

                var currSubType = GetKongfuSubType(i);

                UInt64 bestKongfuInstanceId = 0; int bestKongfuId = 0;
                List<MyTuple> linkKongfuInstanceIdList = new List<MyTuple>();

                UInt64 justWearableKongfuInstanceId = 0;
                List<MyTuple> justWearableKongfuInstanceIdList = new List<MyTuple>();

                foreach (var kongfuDictInfo in clientKongfuDict)
                {
                    ClientKongfuInfo kongfuInfo = kongfuDictInfo.Value;

                    bestKongfuInstanceId = kongfuInfo.InstanceId;
                    bestKongfuId = kongfuInfo.KongfuId;
                    ConfKongfu kongfuConfInfo = kongfuInfo.ConfKongfuInfo;
                    if (bestKongfuId == 0 || bestKongfuInstanceId == 0 || kongfuConfInfo == null)
                    {
                        continue;
                    }
                    if (kongfuConfInfo.SubType != currSubType)
                    {
                        continue;
                    }
                    if (kongfuInfo.OwnerCard != null && kongfuInfo.OwnerCard.CardInstanceId != 0 && kongfuInfo.OwnerCard.CardInstanceId != cardInfo.CardInstanceId)
                    {
                        continue;
                    }

                    foreach (CardInfoKongfuLink cardInfoKongfuLink in cardConfigInfo.KongfuLink)
                    {
                        if (cardInfoKongfuLink.KongfuId == bestKongfuId)
                        {
                            linkKongfuInstanceIdList.Add(new MyTuple(bestKongfuInstanceId, kongfuConfInfo.SubStar, kongfuInfo.EnhanceLevel, kongfuInfo.KongfuId));
                            justWearableKongfuInstanceId = bestKongfuInstanceId;
                            break;
                        }
                    }

                    if (justWearableKongfuInstanceId == 0)
                    {
                        justWearableKongfuInstanceIdList.Add(new MyTuple(bestKongfuInstanceId, kongfuConfInfo.SubStar, kongfuInfo.EnhanceLevel, kongfuInfo.KongfuId));
                    }
                }

                if (linkKongfuInstanceIdList.Count > 0)
                {
                    //！！！Tuple类的方法
                    linkKongfuInstanceIdList.Sort((a, b) =>
                    {
                        if (b.Item3 != a.Item3)
                            return (int)(b.Item3 - a.Item3);
                        return b.Item1.CompareTo(a.Item1);
                    });

                    if (cardInfo.CardKongfuList[i] == null || cardInfo.CardKongfuList[i].KongfuId != linkKongfuInstanceIdList[0].Item4 || cardInfo.CardKongfuList[i].EnhanceLevel != linkKongfuInstanceIdList[0].Item3)
                    {
                        changeCount += 1;
                    }
                }
                else if (justWearableKongfuInstanceIdList.Count > 0)
                {
                    //！！！Tuple类的方法
                    justWearableKongfuInstanceIdList.Sort((a, b) =>
                    {
                        if (b.Item2 != a.Item2)
                        {
                            return b.Item2 - a.Item2;
                        }
                        else
                        {
                            if (b.Item3 != a.Item3)
                                return (int)(b.Item3 - a.Item3);
                            return b.Item1.CompareTo(a.Item1);
                        }
                    });

                    if (cardInfo.CardKongfuList[i] == null || cardInfo.CardKongfuList[i].KongfuId != justWearableKongfuInstanceIdList[0].Item4 || cardInfo.CardKongfuList[i].EnhanceLevel != justWearableKongfuInstanceIdList[0].Item3)
                    {
                        changeCount += 1;
                    }
                }
            }

            // True if any unlocked accompany equip or kongfu slot would change.
            return changeCount == 0 ? false : true;
        }

        // 卡牌
        protected void OnCardsListAck(CardsListAck msg)
        {
            // Handles a full card list. Both card containers are cleared and rebuilt from
            // msg.Cards through AddCard. Then both the team and package timestamps are refreshed,
            // and listeners are notified last so they read the new state.
            Debug.Log(string.Format("PlayerContext OnCardsListAck"));
            clientCardInfoList.Clear();
            clientCardInfoDict.Clear();
            foreach (ProCardInfo cardInfo in msg.Cards)
            {
                // Entries whose instance id is already a key of clientCardInfoDict are skipped, so
                // the first occurrence of a duplicate is kept.
                if (clientCardInfoDict.ContainsKey(cardInfo.InstanceId))
                {
                    continue;
                }
                ClientCardInfo clientCardInfo = new ClientCardInfo(cardInfo);
                this.AddCard(clientCardInfo);
            }
            // Refreshing these times makes IsBattleTeamUpdate report true for any snapshot taken
            // before this list arrived.
            LastBattleTeamInfoUpdateTime = System.DateTime.Now;
            LastCardPackageUpdateTime = System.DateTime.Now;
            if (EventOnCardsListAck != null)
            {
                EventOnCardsListAck();
            }
        }

        void OnCardFragmentsInfoAck(CardFragmentsInfoAck cardFragmentsInfoAck)
        {
            // Replaces the fragment list wholesale with the server's, then stamps the fragment
            // update time.
            clientCardFragmentList.Clear();
            foreach (var fragment in cardFragmentsInfoAck.Fragment)
            {
                ClientCardFragmentInfo info = new ClientCardFragmentInfo(fragment);
                clientCardFragmentList.Add(info);
            }
            LastCardFragmentListUpdateTime = System.DateTime.Now;
        }

        void OnCardGetNtf(CardGetNtf msg)
        {
            // Adds each card incrementally through AddCard. Unlike the full list ack, this path
            // does no duplicate check of its own.
            foreach (var card in msg.Cards)
            {
                ClientCardInfo info = new ClientCardInfo(card);
                AddCard(info);
            }
            LastCardPackageUpdateTime = System.DateTime.Now;
        }

        void OnCardRemoveNtf(CardRemoveNtf msg)
        {
            // Removes each listed instance id through RemoveCard and stamps the package time, but
            // not the team time.
            foreach (var card in msg.CardInstanceId)
            {
                RemoveCard(card);
            }
            LastCardPackageUpdateTime = System.DateTime.Now;
        }

        void OnCardFragmentUpdateNtf(CardFragmentUpdateNtf msg)
        {
            // Updates the count of an existing fragment entry with the same CardId, even when it
            // becomes 0, which leaves a zero-count entry in the list. A new entry is added only
            // for an unknown CardId with a nonzero count, so for example an update of CardId 12 to
            // count 0 with no entry adds nothing.
            bool findFragment = false;
            foreach (var fragment in clientCardFragmentList)
            {
                if (fragment.CardId == msg.Fragment.CardId)
                {
                    findFragment = true;
                    fragment.CurrCount = msg.Fragment.CollectCount;
                    break;
                }
            }
            if (!findFragment && msg.Fragment.CollectCount != 0)
            {
                ClientCardFragmentInfo info = new ClientCardFragmentInfo((msg.Fragment));
                clientCardFragmentList.Add(info);
            }
            LastCardFragmentListUpdateTime = System.DateTime.Now;
        }

        protected void OnCardSellAck(CardSellAck msg)
        {
            // Only forwards the ack to listeners and changes no local card state.
            if (EventOnCardSellAck != null)
            {
                EventOnCardSellAck(msg);
            }
        }

        protected void OnCardSetLockAck(CardSetLockAck msg)
        {
            ClientCardInfo cardInfo = null;
            // Updates the lock flag only if the card is known locally, but listeners are notified
            // in every case.
            if (clientCardInfoDict.TryGetValue(msg.InstanceId, out cardInfo) && cardInfo != null)
            {
                cardInfo.IsLock = msg.IsLock;
            }
            if (EventOnCardSetLockAck != null)
            {
                EventOnCardSetLockAck(msg);
            }
        }

        protected void OnCardFragmentCombineAck(CardFragmentCombineAck msg)
        {
            if (EventOnCardFragmentCombineAck != null)
            {
                EventOnCardFragmentCombineAck();
            }
        }


        protected void OnCardEnhanceAck(CardEnhanceAck ack)
        {
            // On Result 0 the level (cast to ushort) and exp are applied, and legacyPoint is taken
            // from the ack even when the card instance is not found locally.
            if (ack.Result == 0)
            {
                ClientCardInfo cardInfo = null;
                if (clientCardInfoDict.TryGetValue(ack.CardInstanceId, out cardInfo))
                {
                    if (cardInfo.Level != ack.Level)
                    {
                        cardInfo.Level = (ushort)ack.Level;
                    }
                    cardInfo.Exp = ack.Exp;
                }
                legacyPoint = ack.LegacyPoint;
            }

            // Fight power is recalculated whatever the result, before listeners run, so they see
            // the recalculated value.
            RecalcFightPower();

            if (EventOnCardEnhanceAck != null)
            {
                EventOnCardEnhanceAck(ack);
            }
        }

        protected void OnCardEvolutionAck(CardEvolutionAck ack)
        {
            // Only a zero result applies the new evolution level. The recalculation and event
            // still happen on failure.
            if (ack.Result == 0)
            {
                ClientCardInfo cardInfo = null;
                if (clientCardInfoDict.TryGetValue(ack.CardInstanceId, out cardInfo))
                {
                    cardInfo.EvolutionLevel = (ushort)ack.EvolutionLevel;
                }
            }

            RecalcFightPower();

            if (EventOnCardEvolutionAck != null)
            {
                EventOnCardEvolutionAck(ack);
            }
        }

        protected void OnCardSacrificeAck(CardSacrificeAck ack)
        {
            // Only forwards the sacrifice ack to the decompose listeners and changes no local
            // state.
            if (EventOnCardDecomposeAck != null)
            {
                EventOnCardDecomposeAck(ack);
            }
        }

        void OnCardRebornAck(CardRebornAck ack)
        {
            // On success, evolution level, overfly level, level and exp are all overwritten from
            // the ack, and XueweiId is reset to 0. Unlike the enhance, evolution and overfly
            // handlers, this one does not call RecalcFightPower.
            if (ack.Result == 0)
            {
                ClientCardInfo cardInfo = null;
                if (clientCardInfoDict.TryGetValue(ack.CardInstanceId, out cardInfo))
                {
                    cardInfo.EvolutionLevel = (ushort)ack.EvolutionLevel;
                    cardInfo.OverFlyLevel = (ushort)ack.OverFlyLevel;
                    cardInfo.Level = (ushort)ack.Level;
                    cardInfo.Exp = ack.Exp;

                    cardInfo.XueweiId = 0;
                }
            }

            if (EventOnCardRebornAck != null)
            {
                EventOnCardRebornAck(ack);
            }
        }

        void OnCardOverFlyAck(CardOverFlyAck ack)
        {
            // Only a zero result applies the new overfly level. Fight power is still recalculated
            // and listeners still notified on failure.
            if (ack.Result == 0)
            {
                ClientCardInfo cardInfo = null;
                if (clientCardInfoDict.TryGetValue(ack.CardInstanceId, out cardInfo))
                {
                    cardInfo.OverFlyLevel = (ushort)ack.OverFlyLevel;
                }
            }

            RecalcFightPower();

            if (EventOnCardOverFlyAck != null)
            {
                EventOnCardOverFlyAck(ack);
            }
        }

        /// <summary>
        /// Has no result code. Exp and level are applied whenever the card is known, and fight
        /// power is always recalculated.
        /// </summary>
        void OnCardExpNtf(CardExpNtf msg)
        {
            ClientCardInfo cardInfo = null;
            if (clientCardInfoDict.TryGetValue(msg.CardInstanceId, out cardInfo) && cardInfo != null)
            {
                cardInfo.Exp = msg.Exp;
                cardInfo.Level = (ushort)msg.Level;
            }
            RecalcFightPower();
        }

        void OnSellLowStarCardOrEquipOnceAck(SellLowStarCardOrEquipOnceAck msg)
        {
            // Only forwards the one-click sell ack to listeners.
            if (EventOnSellLowStarCardOrEquipOnceAck != null)
            {
                EventOnSellLowStarCardOrEquipOnceAck(msg);
            }
        }

        /// <summary>
        /// The request methods below only build and send a message. A send failure is logged and
        /// nothing else happens: no retry, and no local state change. Local state changes only when
        /// the matching ack or notification arrives.
        /// </summary>
        public void OnCardSell(System.Collections.Generic.List<ulong> cardInstanceId)
        {
            // A null or empty list sends nothing and logs nothing.
            if (cardInstanceId != null && cardInstanceId.Count > 0)
            {
                CardSellReq req = new CardSellReq();
                req.CardInstanceId.AddRange(cardInstanceId);

                if (!_serverConnection.SendMessage(req))
                {
                    Debug.LogError("PlayerContext SendMessage CardSellReq fail");
                }

            }
        }
        public void OnCardSetLock(ulong cardInstanceId, bool isLock)
        {
            // The lock flag is not set locally here. OnCardSetLockAck applies it once the server
            // answers.
            CardSetLockReq req = new CardSetLockReq();
            req.InstanceId = cardInstanceId;
            req.IsLock = isLock;
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage CardSetLockReq fail");
            }
        }

        public void OnCardFragmentCombine(int cardId)
        {
            // Sends the card id whose fragments are to be combined. OnCardFragmentCombineAck only
            // raises its event.
            CardFragmentCombineReq req = new CardFragmentCombineReq();
            req.FragmentCardId = cardId;
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage CardFragmentCombineReq fail");
            }
        }

        public void OnCardEnhanceReq(ulong instanceId, bool isContinuous)
        {
            // isContinuous is passed through to the server unchanged, and the resulting level and
            // exp come back in OnCardEnhanceAck.
            CardEnhanceReq req = new CardEnhanceReq();
            req.CardInstanceId = instanceId;
            req.IsContinuous = isContinuous;

            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage CardEnhanceReq fail");
            }
        }

        public void OnCardEvolutionReq(ulong instanceId)
        {
            CardEvolutionReq req = new CardEvolutionReq();
            req.CardInstanceId = instanceId;

            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage CardEvolutionReq fail");
            }
        }

        public void OnCardOverFlyReq(ulong instanceId)
        {
            CardOverFlyReq req = new CardOverFlyReq();
            req.CardInstanceId = instanceId;

            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage CardOverFlyReq fail");
            }
        }

        public void OnCardDecomposeReq(System.Collections.Generic.List<ulong> cardList)
        {
            // Decompose is sent as a CardSacrificeReq, and its answer arrives in
            // OnCardSacrificeAck. Unlike OnCardSell, the list is not checked for null or empty.
            CardSacrificeReq req = new CardSacrificeReq();
            req.CardInstanceId.AddRange(cardList);
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage OnCardDecomposeReq fail");
            }
        }

        public void OnCardRebornReq(ulong instanceid)
        {
            // The reset of level, evolution, overfly and XueweiId is applied only when
            // OnCardRebornAck reports success.
            CardRebornReq req = new CardRebornReq();
            req.CardInstanceId = instanceid;
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage OnCardRebornReq fail");
            }
        }

        public void OnSellLowStarCardOrEquipOnceReq(bool card, bool equip)
        {
            // The two flags choose whether low-star cards, equips, or both are sold, and
            // OnSellLowStarCardOrEquipOnceAck forwards the answer.
            SellLowStarCardOrEquipOnceReq req = new SellLowStarCardOrEquipOnceReq();
            req.Card = card;
            req.Equip = equip;
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage OnSellLowStarCardOrEquipOnceReq fail");
            }
        }
    }
}
