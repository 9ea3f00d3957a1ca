/*
 * Handles equipment, gallery, game-money supplement and guild traffic for the player context.
 * Public request methods build a protocol request, send it through _serverConnection and only log
 * an error if sending fails. Private ack handlers update cached state (clientEquipDict,
 * currentEquipReformResult, GuildCtx) and then raise the matching event, so subscribers see the
 * updated cache. A reform takes three calls in order: OnEquipReform takes a copy of the equipment,
 * OnEquipReformAck writes the preview onto that copy, and OnEquipReformSaveResultAck writes the
 * saved values onto the stored equipment and drops the copy.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.LibClient;
using Quaterex.ProjectM.Tasks;




namespace Quaterex.ProjectM.Core
{
    public partial class PlayerContext : IClientEventHandler
    {
        /// <summary>
        /// Passes the decompose ack straight to subscribers; it changes neither clientEquipDict nor
        /// the fragment list.
        /// </summary>
        protected void OnEquipDecomposeAck(EquipDecomposeAck msg)
        {
            if (EventOnEquipDecomposeAck != null)
            {
                EventOnEquipDecomposeAck(msg);
            }
        }

        /// <summary>
        /// Applies a successful enhance to the cached equipment and reports the gains to
        /// subscribers as deltas rather than totals.
        /// </summary>
        private void OnEquipEnhanceAck(EquipEnhanceAck equipEnhanceAck)
        {
            // The three deltas stay 0 when Result is not 0 or the instance id is not cached, and
            // the event is still raised with these zeros.
            int enhanceLevelAdd = 0;
            int hpAdd = 0;
            int attackAdd = 0;
            if (equipEnhanceAck.Result == 0) //成功
            {
                //更新装备信息
                ClientEquipInfo cheqipDatail = null;
                if (clientEquipDict.TryGetValue(equipEnhanceAck.EquipInstanceId, out cheqipDatail))
                {
                    // Level gain is the server's new level minus the cached level before it is
                    // overwritten, e.g. cached 5 and ack 8 give enhanceLevelAdd 3.
                    enhanceLevelAdd = (int)(equipEnhanceAck.EnhanceLevel - cheqipDatail.EnhanceLevel);

                    // HPAdd and AttackAdd are read here, before the level and money are
                    // overwritten, and read again afterwards; the difference is the gain, e.g. 120
                    // before and 150 after give hpAdd 30.
                    hpAdd = cheqipDatail.HPAdd;
                    attackAdd = cheqipDatail.AttackAdd;

                    // The cached level must be written after the delta above is taken, or
                    // enhanceLevelAdd would always be 0.
                    cheqipDatail.EnhanceLevel = equipEnhanceAck.EnhanceLevel;
                    cheqipDatail.EnhanceGameMoney = equipEnhanceAck.EnhanceGameMoney;
                    // Stamps the equipment list as changed so code comparing this time can tell
                    // the cache moved.
                    LastEquipListUpdateTime = System.DateTime.Now;

                    hpAdd = cheqipDatail.HPAdd - hpAdd;
                    attackAdd = cheqipDatail.AttackAdd - attackAdd;

                    //脏标志
                    ClientCardInfo card = cheqipDatail.GetOwner();
                    // Only equipment that has an owning card marks that card's equipment as dirty;
                    // unowned equipment just skips the flag.
                    if (card != null)
                    {
                        card.SetEquipDirtyFlag();    
                    }
                }
            }

            //计算战斗力
            RecalcFightPower();

            //发送事件
            if (EventOnEquipEnhanceAck != null)
            {
                // Raised on success and failure alike; on failure the deltas are 0 and listeners
                // must check Result themselves.
                EventOnEquipEnhanceAck(equipEnhanceAck, enhanceLevelAdd, hpAdd, attackAdd);
            }
        }

        /// <summary>
        /// 回复装备洗练信息消息
        /// </summary>
        /// <param name="equipReformAck"></param>
        private void OnEquipReformAck(EquipReformAck equipReformAck)
        {
            // The preview is applied only when the reform succeeded, OnEquipReform has left a copy
            // in currentEquipReformResult, and the ack carries properties.
            if (equipReformAck.Result == 0
                && currentEquipReformResult != null
                && equipReformAck.ReformProperty != null)
            {
                // The copy may have no reform properties yet, so an empty property object is
                // created before the fields are set.
                if (currentEquipReformResult.ReformInfo == null)
                {
                    currentEquipReformResult.ReformInfo = new Quaterex.ProjectM.LogicData.EquipReformPropertyInfo();
                }

                // Only the copy is changed here; the entry in clientEquipDict keeps its old reform
                // values until a save ack arrives.
                currentEquipReformResult.ReformInfo.Attack = equipReformAck.ReformProperty.Attack;
                currentEquipReformResult.ReformInfo.HP = equipReformAck.ReformProperty.HP;
                currentEquipReformResult.ReformInfo.DamageRecvAdd = equipReformAck.ReformProperty.DamageRecvAdd;
                currentEquipReformResult.ReformInfo.DamageAdd = equipReformAck.ReformProperty.DamageAdd;
                
                // The owner found through the copy is flagged dirty so its equipment is refreshed
                // with the previewed values.
                ClientCardInfo card = currentEquipReformResult.GetOwner();
                if (card != null)
                {
                    card.SetEquipDirtyFlag();    
                }
            }

            // Listeners are told of every reform ack, including failed ones and ones ignored
            // above.
            if (EventOnEquipReformAck != null)
            {
                EventOnEquipReformAck(equipReformAck);
            }
        }

        /// <summary>
        /// Commits a saved reform into the cached equipment and ends the reform session.
        /// </summary>
        private void OnEquipReformSaveResultAck(EquipReformSaveResultAck equipReformSaveResultAck)
        {
            // Acts only when a reform copy exists and belongs to the saved instance; otherwise the
            // cache is left untouched but fight power is still recalculated and the event still
            // fires.
            if (currentEquipReformResult != null && currentEquipReformResult.InstanceId == equipReformSaveResultAck.EquipInstanceId)
            {
                ClientEquipInfo cheqipDatail = null;
                // The copy is not used for the values; they come from the ack and are written to
                // the stored entry found by instance id.
                if (clientEquipDict.TryGetValue(equipReformSaveResultAck.EquipInstanceId, out cheqipDatail))
                {
                    // Reform count is taken from the server rather than incremented locally.
                    cheqipDatail.ReformCount = equipReformSaveResultAck.ReformCount;
                    if (cheqipDatail.ReformInfo == null)
                    {
                        cheqipDatail.ReformInfo = new Quaterex.ProjectM.LogicData.EquipReformPropertyInfo();
                    }

                    // Each of the four reform properties is copied field by field onto the stored
                    // equipment, replacing any earlier reform values.
                    cheqipDatail.ReformInfo.Attack = equipReformSaveResultAck.ReformProperty.Attack;
                    cheqipDatail.ReformInfo.HP = equipReformSaveResultAck.ReformProperty.HP;
                    cheqipDatail.ReformInfo.DamageRecvAdd = equipReformSaveResultAck.ReformProperty.DamageRecvAdd;
                    cheqipDatail.ReformInfo.DamageAdd = equipReformSaveResultAck.ReformProperty.DamageAdd;

                    // Marks the equipment list as changed, as OnEquipEnhanceAck does.
                    LastEquipListUpdateTime = System.DateTime.Now;
                }

                // Dropping the copy ends the session: a later reform ack is ignored by
                // OnEquipReformAck until OnEquipReform is called again.
                currentEquipReformResult = null;
            }

            //计算战斗力
            RecalcFightPower();

            // Raised whether or not the cache was updated, so listeners must compare the instance
            // id or result themselves.
            if (EventOnEquipReformSaveResultAck != null)
            {
                EventOnEquipReformSaveResultAck(equipReformSaveResultAck);
            }
        }

        /// <summary>
        /// 请求装备出售
        /// </summary>
        /// <param name="instanceIdList"></param>
        public void OnEquipSell(List<ulong> instanceIdList)
        {
            // The ids are copied into the request in the given order; nothing local changes here
            // and no event is raised on send failure.
            EquipSellReq req = new EquipSellReq();
            req.EquipInsIdList.AddRange(instanceIdList);
            //流程信息打印
            if (!_serverConnection.SendMessage(req))
                Debug.LogError("PlayerContext SendMessage OnEquipSell fail");
        }

        /// <summary>
        /// 请求合成装备
        /// </summary>
        /// <param name="equipId"></param>
        public void OnEquipFragmentCombine(int equipId)
        {
            // Sends the configuration equipment id, not an instance id, since fragments are looked
            // up by EquipId elsewhere in this class.
            EquipFragmentCombineReq req = new EquipFragmentCombineReq();
            req.EquipId = equipId;
            //流程信息打印
            if (!_serverConnection.SendMessage(req))
                Debug.LogError("PlayerContext SendMessage OnEquipFragmentCombine fail");
        }

        /// <summary>
        /// 请求强化
        /// </summary>
        /// <param name="equipInstanceId"></param>
        /// <param name="isAuto"></param>
        public void OnEquipEnhance(UInt64 equipInstanceId, bool isAuto)
        {
            // The auto flag is forwarded as given; how many levels result is known only from the
            // enhance ack.
            EquipEnhanceReq req = new EquipEnhanceReq();
            req.EquipInsId = equipInstanceId;
            req.IsAuto = isAuto;
            //流程信息打印
            if (!_serverConnection.SendMessage(req))
                Debug.LogError("PlayerContext SendMessage OnEquipEnhance fail");
        }

        /// <summary>
        /// 请求分解
        /// </summary>
        /// <param name="equipInstanceIdList"></param>
        public void OnEquipDecompose(List<UInt64> equipInstanceIdList)
        {
            // Sends every instance id given, with no check that they exist in clientEquipDict.
            EquipDecomposeReq req = new EquipDecomposeReq();
            req.EquipInsIdList.AddRange(equipInstanceIdList);
            //流程信息打印
            if (!_serverConnection.SendMessage(req))
                Debug.LogError("PlayerContext SendMessage OnEquipDecompose fail");
        }

        /// <summary>
        /// 请求洗练
        /// </summary>
        /// <param name="equipInstanceId"></param>
        /// <param name="reformType"></param>
        /// <param name="reformCount"></param>
        public void OnEquipReform(UInt64 equipInstanceId, int reformType, int reformCount)
        {
            // Reform count is cast to uint, so a negative reformCount wraps to a large value in
            // the request.
            EquipReformReq req = new EquipReformReq();
            req.EquipInsId = equipInstanceId;
            req.ReformType = reformType;
            req.ReformCount = (uint)reformCount;
            // A copy of the stored equipment is taken before sending so the ack can preview onto
            // it; the indexer throws KeyNotFoundException for an unknown id, and then nothing is
            // sent.
            currentEquipReformResult = new ClientEquipInfo(clientEquipDict[equipInstanceId]);

            if (!_serverConnection.SendMessage(req))
                Debug.LogError("PlayerContext SendMessage OnEquipReform fail");
        }

        /// <summary>
        /// 请求保存洗练
        /// </summary>
        public void OnEquipReformSave()
        {
            // The save request carries no fields; OnEquipReformSaveResultAck matches the answer to
            // the copy by EquipInstanceId.
            EquipReformSaveResultReq req = new EquipReformSaveResultReq();
            if (!_serverConnection.SendMessage(req))
                Debug.LogError("PlayerContext SendMessage OnEquipReformSave fail");
        }

        /// <summary>
        /// Returns null when the instance id is not cached instead of throwing like the dictionary
        /// indexer.
        /// </summary>
        internal ClientEquipInfo GetClientEquipInfoById(UInt64 instanceId)
        {
            ClientEquipInfo info = null;
            if (!clientEquipDict.TryGetValue(instanceId, out info))
                info = null;

            return info;
        }

        /// <summary>
        /// Linear scan of the fragment list that returns the first entry with the given EquipId, or
        /// null if there is none.
        /// </summary>
        internal ClientEquipFragmentInfo GetClientEquipFragmentInfoById(int equipId)
        {
            foreach (ClientEquipFragmentInfo curFragmentInfo in clientEquipFragmentList)
            {
                if (curFragmentInfo.EquipId == equipId)
                {
                    return curFragmentInfo;
                }
            }

            return null;
        }

        #region 装备排序

        /// <summary>
        /// Sorts the caller's list in place with the comparison chosen by sortType; Default and any
        /// unlisted value both use the default comparison.
        /// </summary>
        internal void SortEquip(List<ClientEquipInfo> equipList, SortType sortType)
        {
            switch (sortType)
            {
                case SortType.Default:
                    {
                        equipList.Sort(SortComparisons.EquipSortByDefault);
                    }
                    break;
                case SortType.Type:
                    {
                        equipList.Sort(SortComparisons.EquipSortByType);
                    }
                    break;
                case SortType.Hp:
                    {
                        equipList.Sort(SortComparisons.EquipSortByHP);
                    }
                    break;
                case SortType.Star:
                    {
                        equipList.Sort(SortComparisons.EquipSortBySubStar);
                    }
                    break;
                case SortType.Level:
                    {
                        equipList.Sort(SortComparisons.EquipSortLevel);
                    }
                    break;
                case SortType.Attack:
                    {
                        equipList.Sort(SortComparisons.EquipSortByAttack);
                    }
                    break;
                case SortType.SubStarDec:
                    {
                        equipList.Sort(SortComparisons.EquipSortBySubStarDec);
                    }
                    break;
                default:
                    {
                        equipList.Sort(SortComparisons.EquipSortByDefault);
                    }
                    break;
            }
        }

        /// <summary>
        /// 装备碎片排序
        /// </summary>
        /// <param name="_cachedEquipFragmentList"></param>
        /// <param name="sortType"></param>
        internal void SortEquipFragment(List<ClientEquipFragmentInfo> _cachedEquipFragmentList, SortType sortType)
        {
            // Sorts in place and ignores sortType: combinable fragments come first, then higher
            // Star, then higher CurrCount.
            _cachedEquipFragmentList.Sort((p1, p2) =>
                {
                    int rt = 0;
                    // Combinability ranks first, e.g. a combinable 3-star fragment sorts before a
                    // non-combinable 5-star one because rt is -1.
                    if (p1.IsCombineable())
                    {
                        if (p2.IsCombineable())
                            rt = 0;
                        else
                            rt = -1;
                    }
                    else
                    {
                        if (p2.IsCombineable())
                            rt = 1;
                        else
                            rt = 0;
                    }

                    // Star is compared in descending order only when combinability ties, e.g. Star
                    // 5 against Star 4 gives -1 so the 5-star one goes first.
                    if (rt == 0)
                        rt = p1.Star < p2.Star ? 1 : p1.Star == p2.Star ? 0 : -1;

                    // Count breaks the remaining tie, also descending, e.g. counts 20 and 10 put
                    // the 20 first; full ties return 0 and their order is not kept stable by
                    // List.Sort.
                    if (rt == 0)
                        rt = p1.CurrCount < p2.CurrCount ? 1 : p1.CurrCount == p2.CurrCount ? 0 : -1;

                    return rt;
                }
            );
        }

        /// <summary>
        /// 根据Id获取装备碎片数量
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int GetEquipFragmentCount(int id)
        {
            // Returns the count of the first fragment entry with this id, or 0 when no entry
            // matches, so callers cannot tell "none owned" from "not listed".
            foreach (ClientEquipFragmentInfo item in clientEquipFragmentList)
            {
                if (item.EquipId == id)
                {
                    return (int)item.CurrCount;
                }
            }
            return 0;
        }

        /// <summary>
        /// Maps a tab index to an equipment sub type; only 0, 1 and 2 are mapped, and every other
        /// index, negatives included, gives None.
        /// </summary>
        public static EquipSubType GetEquipSubType(int index )
        {
            EquipSubType type = EquipSubType.None;
            switch (index )
            { 
                case 0:
                    type = EquipSubType.Mianju;
                break;
                case 1:
                    type = EquipSubType.Yifu;
                break;
                case 2:
                    type = EquipSubType.Wujiang;
                break;
                default:
                break;
            }

            return type;
        }

        /// <summary>
        /// Same mapping scheme as GetEquipSubType for kongfu sub types: 0 to 2 are mapped, any
        /// other index gives None.
        /// </summary>
        public static KongfuSubType GetKongfuSubType(int index)
        {
            KongfuSubType type = KongfuSubType.None;
            switch (index)
            {
                case 0:
                    type = KongfuSubType.Attack;
                    break;
                case 1:
                    type = KongfuSubType.AttackUp;
                    break;
                case 2:
                    type = KongfuSubType.Recover;
                    break;
                default:
                    break;
            }

            return type;
        }

        /// <summary>
        /// Counts cached equipment that is not equipped and whose configured Star is below 3, and
        /// compares that count with a configurable threshold.
        /// </summary>
        public bool HasMoreLowLevelEquip()
        {
            int lowLevelCount = 0;
            foreach (var item in this.clientEquipDict)
            {
                // Equipped items are skipped however low their star, so only spare low-star
                // equipment counts, e.g. stars 1, 2 and 3 unequipped give a count of 2.
                if (!item.Value.IsEquiped() && item.Value.ConfEquipInfo.Star < 3)
                {
                    lowLevelCount++;
                }
            }

            // The threshold is the Value of configurable constant id 104; the method returns true
            // once the count reaches it, equality included.
            return lowLevelCount >= Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetConfigableConst((ConfigableConstId)104).Value;
        }

        #endregion
        /// <summary>
        /// Set to the current time after an enhance or reform save changes cached equipment.
        /// </summary>
        public DateTime LastEquipListUpdateTime { get; set; }



        /// <summary>
        /// Sends an empty gallery request; no handler for its answer is shown in this file.
        /// </summary>
        public void OnGalleryInfoReq()
        {
            GalleryInfoReq req = new GalleryInfoReq();
            if (!_serverConnection.SendMessage(req))
                Debug.LogError("PlayerContext SendMessage OnGalleryInfoReq fail");
        }



        /// <summary>
        /// 所有武将信息
        /// </summary>
        public void FillAllCardInfo()
        {

            // The map reference from the config loader replaces AllCardInfoMap, and the list is
            // rebuilt from scratch on every call.
            AllCardInfoMap = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetCardInfoMap();

            // Cards with BookSort -1 are left out of the list but stay in the map, e.g. BookSort
            // values 3, -1 and 1 give a list ordered 1, 3.
            AllCardInfoList = new List<ConfCardInfo>();
            foreach (KeyValuePair<int, ConfCardInfo> cardInfo in AllCardInfoMap)
            {
                if (cardInfo.Value.BookSort != -1)
                {
                    AllCardInfoList.Add(cardInfo.Value);
                }
            } 
            // Ascending BookSort order; entries with equal BookSort may end up in any order since
            // List.Sort is not stable.
            AllCardInfoList.Sort((elem1, elem2) =>
            {
                if (elem1.BookSort < elem2.BookSort)
                {
                    return -1;
                }
                else if (elem1.BookSort > elem2.BookSort)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            });
        }

        /// <summary>
        /// 所有武功信息
        /// </summary>
        public void FillAllKongfuInfo()
        {
            // Same rebuild as FillAllCardInfo for kongfu: the map is replaced, the list is
            // rebuilt, BookSort -1 is excluded and the rest is sorted ascending.
            AllKongfuInfoMap = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetKongfuMap();
            AllKongfuInfoList = new List<ConfKongfu>();
            foreach (KeyValuePair<int, ConfKongfu> cardInfo in AllKongfuInfoMap)
            {
                if (cardInfo.Value.BookSort != -1)
                {
                    AllKongfuInfoList.Add(cardInfo.Value);
                }
            }
            AllKongfuInfoList.Sort((elem1, elem2) =>
            {
                if (elem1.BookSort < elem2.BookSort)
                {
                    return -1;
                }
                else if (elem1.BookSort > elem2.BookSort)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            });
        }

        internal void FillAllEquipInfo()
        {
            // Same rebuild for equipment configs: entries with BookSort -1 stay only in the map,
            // and the list is ordered by ascending BookSort.
            AllEquipInfoMap = Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetEquipMap();
            AllEquipInfoList = new List<ConfEquip>();
            foreach (KeyValuePair<int, ConfEquip> cardInfo in AllEquipInfoMap)
            {
                if (cardInfo.Value.BookSort != -1)
                {
                    AllEquipInfoList.Add(cardInfo.Value);
                }
            }
            AllEquipInfoList.Sort((elem1, elem2) =>
            {
                if (elem1.BookSort < elem2.BookSort)
                {
                    return -1;
                }
                else if (elem1.BookSort > elem2.BookSort)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            });
        }

        #region GameMoneySupplement

        // 元宝补充回应
        public void OnGameMoneySupplementAck(GameMoneySupplementAck msg)
        {
            // The supplement count is only replaced on success; a failed ack leaves the previous
            // count but is still passed on.
            if (msg.Result == 0)
            {
                GameMoneySupplementCount = msg.GameMoneySupplementCount;
            }

            if (EventOnGameMoneySupplementAck != null)
            {
                EventOnGameMoneySupplementAck(msg);
            }
        }

        // 元宝补充请求
        public void OnGameMoneySupplementReq()
        {
            // The request has no fields; the new count arrives only through
            // OnGameMoneySupplementAck.
            GameMoneySupplementReq req = new GameMoneySupplementReq();
            if (!_serverConnection.SendMessage(req))
                Debug.LogError("PlayerContext SendMessage GameMoneySupplementReq fail");
        }

        /// <summary>
        /// Written only by OnGameMoneySupplementAck; it keeps its default 0 until a successful ack
        /// arrives.
        /// </summary>
        public int GameMoneySupplementCount { get; private set; }

        #endregion

        #region Guild

        /// <summary>
        /// Asks for the player's guild state; the answer is stored by OnGuildInfoAck.
        /// </summary>
        public void OnGuildInfoReq()
        {
            GuildInfoReq req = new GuildInfoReq();
            if (!_serverConnection.SendMessage(req))
                Debug.LogError("PlayerContext SendMessage OnGuildInfoReq fail");
        }

        /// <summary>
        /// The search text is sent as given; results replace GuildCtx.proGuildBriefInfoList in
        /// OnGuildSearchAck.
        /// </summary>
        public void OnGuildSearchReq(string _StrSearch)
        {
            GuildSearchReq req = new GuildSearchReq();
            req.StrSearch = _StrSearch;
            if (!_serverConnection.SendMessage(req))
                Debug.LogError("PlayerContext SendMessage OnGuildSearchReq fail");
        }

        /// <summary>
        /// The guild id is a string here, as it is sent in the request.
        /// </summary>
        public void OnGuildApplyReq(string _guildId)
        {
            GuildApplyReq req = new GuildApplyReq();
            req.GuildId = _guildId;
            if (!_serverConnection.SendMessage(req))
                Debug.LogError("PlayerContext SendMessage OnGuildApplyReq fail");
        }

        /// <summary>
        /// Sends the chosen name; on success OnGuildCreateAck stores the new guild's details.
        /// </summary>
        public void OnGuildCreateReq(string _GuildName)
        {
            GuildCreateReq req = new GuildCreateReq();
            req.GuildName = _GuildName;
            if (!_serverConnection.SendMessage(req))
                Debug.LogError("PlayerContext SendMessage OnGuildCreateReq fail");
        }

        /// <summary>
        /// All four flags are forwarded as given, with no local check that only one of them is set.
        /// </summary>
        public void OnGuildPromotionReq(string _MemberUserId, bool _BSetCEO, bool _BSetVP, bool _BSetStaff, bool _BFire)
        {
            GuildPromotionReq req = new GuildPromotionReq();
            req.MemberUserId = _MemberUserId;
            req.BSetCEO = _BSetCEO;
            req.BSetVP = _BSetVP;
            req.BSetStaff = _BSetStaff;
            req.BFire = _BFire;

            if (!_serverConnection.SendMessage(req))
                Debug.LogError("PlayerContext SendMessage OnGuildPromotionReq fail");
        }

        /// <summary>
        /// The member's battle team from the answer is stored by OnGuildMemberObserveAck.
        /// </summary>
        public void OnGuildMemberObserveReq(string _MemberUserId)
        {
            GuildMemberObserveReq req = new GuildMemberObserveReq();
            req.MemberUserId = _MemberUserId;

            if (!_serverConnection.SendMessage(req))
                Debug.LogError("PlayerContext SendMessage OnGuildMemberObserveReq fail");
        }

        public void OnGuildEventReq()
        {
            GuildEventReq req = new GuildEventReq();

            if (!_serverConnection.SendMessage(req))
                Debug.LogError("PlayerContext SendMessage OnGuildEventReq fail");
        }

        public void OnGuildResignReq()
        {
            GuildResignReq req = new GuildResignReq();

            if (!_serverConnection.SendMessage(req))
                Debug.LogError("PlayerContext SendMessage OnGuildResignReq fail");
        }

        /// <summary>
        /// The new notice is applied locally only when OnGuildNotcieSetAck reports success.
        /// </summary>
        public void OnGuildNotcieSetReq(string _NewNotice)
        {
            GuildNotcieSetReq req = new GuildNotcieSetReq();
            req.NewNotice = _NewNotice;

            if (!_serverConnection.SendMessage(req))
                Debug.LogError("PlayerContext SendMessage OnGuildNotcieSetReq fail");
        }

        public void OnGuildDismissReq()
        {
            GuildDismissReq req = new GuildDismissReq();

            if (!_serverConnection.SendMessage(req))
                Debug.LogError("PlayerContext SendMessage OnGuildDismissReq fail");
        }


        public void OnGuildInstanceInfoReq()
        {
            GuildInstanceInfoReq req = new GuildInstanceInfoReq();

            if (!_serverConnection.SendMessage(req))
                Debug.LogError("PlayerContext SendMessage OnGuildInstanceInfoReq fail");
        }

        /// <summary>
        /// The instance id is forwarded as given; the ack for it is not handled in this file.
        /// </summary>
        public void OnGuildInstanceOpenReq(Int32 instanceID)
        {
            GuildInstanceOpenReq req = new GuildInstanceOpenReq();
            req.InstanceId = instanceID;

            if (!_serverConnection.SendMessage(req))
                Debug.LogError("PlayerContext SendMessage OnGuildInstanceOpenReq fail");
        }

        /// <summary>
        /// Sends the instance id and the chosen reward index together.
        /// </summary>
        public void OnGuildInstancePassRewardChooseReq(Int32 instanceID,Int32 index)
        {
            GuildInstancePassRewardChooseReq req = new GuildInstancePassRewardChooseReq();
            req.InstanceId = instanceID;
            req.Index = index;

            if (!_serverConnection.SendMessage(req))
                Debug.LogError("PlayerContext SendMessage OnGuildInstancePassRewardChooseReq fail");
        }

        public void OnGuildInstanceDamageRankListReq(Int32 instanceID)
        {
            GuildInstanceDamageRankListReq req = new GuildInstanceDamageRankListReq();
            req.InstanceId = instanceID;

            if (!_serverConnection.SendMessage(req))
                Debug.LogError("PlayerContext SendMessage OnGuildInstanceDamageRankListReq fail");
        }

        public void OnGuildInstanceLevelRankListReq(Int32 instanceID, Int32 levelID)
        {
            GuildInstanceLevelRankListReq req = new GuildInstanceLevelRankListReq();
            req.InstanceId = instanceID;
            req.LevelId = levelID;

            if (!_serverConnection.SendMessage(req))
                Debug.LogError("PlayerContext SendMessage OnGuildInstanceLevelRankListReq fail");
        }

        /// <summary>
        /// Starts a guild instance fight with a PVE request type; the guild instance id and level
        /// id are forwarded as given.
        /// </summary>
        public void OnGuildInstanceFightStartReq(Int32 instanceId, Int32 levelId)
        {
            PVEGuildInstanceFightStartReq req = new PVEGuildInstanceFightStartReq();
            req.GuildInstanceId = instanceId;
            req.LevelId = levelId;

            if (!_serverConnection.SendMessage(req))
                Debug.LogError("PlayerContext SendMessage OnGuildInstanceFightStartReq fail");
        }


        #endregion

        #region GuildListener

        /// <summary>
        /// Writes every field from the ack into GuildCtx without checking a result code, replacing
        /// the previous guild id, lists and details.
        /// </summary>
        private void OnGuildInfoAck(GuildInfoAck guildInfoAck)
        {
            GuildCtx.guildId = guildInfoAck.GuildId;
            GuildCtx.proGuildBriefInfoList = guildInfoAck.BriefList;
            GuildCtx.proGuildDetailInfo = guildInfoAck.DetailInfo;
            // Asks whoever reads this flag to refresh the guild title display from the new
            // details.
            GuildCtx.isNeedUpdateGuildTitleInfo = true;
            GuildCtx.GITokenHandIn = guildInfoAck.GITokenHandIn;

            if (EventOnGuildInfoAck != null)
            {
                EventOnGuildInfoAck(guildInfoAck);
            }
        }

        /// <summary>
        /// Replaces the same brief list that OnGuildInfoAck fills, so a search result overwrites
        /// the list from the last info ack.
        /// </summary>
        private void OnGuildSearchAck(GuildSearchAck guildSearchAck)
        {
            GuildCtx.proGuildBriefInfoList = guildSearchAck.BriefList;

            if (EventOnGuildSearchAck != null)
            {
                EventOnGuildSearchAck(guildSearchAck);
            }
        }

        private void OnGuildApplyAck(GuildApplyAck guildApplyAck)
        {
            // On a successful apply the returned details become the current guild; on failure
            // GuildCtx is left as it was.
            if (guildApplyAck.Result == 0)
            {
                GuildCtx.proGuildDetailInfo = guildApplyAck.DetailInfo;
                GuildCtx.isNeedUpdateGuildTitleInfo = true;
                // The remaining pray count is set to 5 locally until OnGuildPrayInfoAck replaces
                // it with the server's value.
                GuildCtx.releasePrayBuyCount = 5;
            }

            

            if (EventOnGuildApplyAck != null)
            {
                EventOnGuildApplyAck(guildApplyAck);
            }
        }

        private void OnGuildCreateAck(GuildCreateAck guildCreateAck)
        {
            // Same handling as a successful apply: store the details, flag the title refresh and
            // reset the pray count to 5.
            if (guildCreateAck.Result == 0)
            {
                GuildCtx.proGuildDetailInfo = guildCreateAck.DetailInfo;
                GuildCtx.isNeedUpdateGuildTitleInfo = true;
                GuildCtx.releasePrayBuyCount = 5;
            }

            if (EventOnGuildCreateAck != null)
            {
                EventOnGuildCreateAck(guildCreateAck);
            }
        }

        private void OnGuildPromotionAck(GuildPromotionAck guildPromotionAck)
        {
            // A successful promotion replaces the whole detail info with the server's copy instead
            // of patching one member.
            if (guildPromotionAck.Result == 0)
            {
                GuildCtx.proGuildDetailInfo = guildPromotionAck.DetailInfo;
                GuildCtx.isNeedUpdateGuildTitleInfo = true;
            }

            if (EventOnGuildPromotionAck != null)
            {
                EventOnGuildPromotionAck(guildPromotionAck);
            }
        }

        private void OnGuildMemberObserveAck(GuildMemberObserveAck guildMemberObserveAck)
        {
            if (guildMemberObserveAck.Result == 0)
            {
                // The observed member's battle team is stored on GuildDetailInfoUITak for display,
                // not in GuildCtx.
                GuildDetailInfoUITak.proBattleSlotInfoList = guildMemberObserveAck.MemberBattleTeam;
            }

            if (EventOnGuildMemberObserveAck != null)
            {
                EventOnGuildMemberObserveAck(guildMemberObserveAck);
            }
        }

        /// <summary>
        /// Guild events are only passed on; nothing is cached here.
        /// </summary>
        private void OnGuildEventAck(GuildEventAck guildEventAck)
        {
            if (EventOnGuildEventAck != null)
            {
                EventOnGuildEventAck(guildEventAck);
            }
        }

        /// <summary>
        /// Resigning changes no local guild state here; listeners handle the outcome.
        /// </summary>
        private void OnGuildResignAck(GuildResignAck guildResignAck)
        {

            if (EventOnGuildResignAck != null)
            {
                EventOnGuildResignAck(guildResignAck);
            }
        }

        public void OnGuildPrayInfoReq()
        {
            GuildPrayInfoReq req = new GuildPrayInfoReq();

            if (!_serverConnection.SendMessage(req))
                Debug.LogError("PlayerContext SendMessage OnGuildPrayInfoReq fail");
        }

        /// <summary>
        /// Stores both pray counters from the info ack without checking a result code.
        /// </summary>
        private void OnGuildPrayInfoAck(GuildPrayInfoAck guildPrayInfoAck)
        {
            GuildCtx.todayPrayBuyCount = guildPrayInfoAck.GoldMoneyBuyPrayCount;
			GuildCtx.releasePrayBuyCount = guildPrayInfoAck.PrayCountLeft;

            if (EventOnGuildPrayAck != null)
            {
                EventOnGuildPrayAck(guildPrayInfoAck);
            }
        }

        public void OnProcessGuildPrayReq()
        {
            GuildPrayReq req = new GuildPrayReq();

            if (!_serverConnection.SendMessage(req))
                Debug.LogError("PlayerContext SendMessage OnGuildPrayInfoReq fail");
        }

        /// <summary>
        /// A successful pray updates the remaining count and the guild level.
        /// </summary>
        private void OnProcessGuildPrayAck(GuildPrayAck ack)
        {
            if (ack.Result == 0)
            {
                GuildCtx.releasePrayBuyCount = ack.PrayCountLeft;
                // Writes into the existing detail info, so it assumes an earlier info, apply or
                // create ack has already set proGuildDetailInfo.
                GuildCtx.proGuildDetailInfo.Level = ack.GuildLevel;
            }

            if (EventProcessGuildPrayAck != null)
            {
                EventProcessGuildPrayAck(ack);
            }
        }

        public void OnGuildPrayCountPurchaseReq()
        {
            GuildPrayCountPurchaseReq req = new GuildPrayCountPurchaseReq();

            if (!_serverConnection.SendMessage(req))
                Debug.LogError("PlayerContext SendMessage OnGuildPrayInfoReq fail");
        }

        private void OnGuildPrayCountPurchasAck(GuildPrayCountPurchaseAck ack)
        {
            // Both counters are replaced from the ack only on success; a failed purchase keeps the
            // old values.
            if (ack.Result == 0)
            {
                GuildCtx.todayPrayBuyCount = ack.GoldMoneyBuyPrayCount;
                GuildCtx.releasePrayBuyCount = ack.PrayCountLeft;
            }

            if (EventGuildPrayCountPurchaseAck != null)
            {
                EventGuildPrayCountPurchaseAck(ack);
            }
        }

        /// <summary>
        /// The flag is sent as IsGuildRankList, choosing between the guild ranking and the other
        /// ranking the server offers.
        /// </summary>
        public void OnGuildPrayRankListReq(Boolean typeReq)
        {
            GuildPrayRankListReq req = new GuildPrayRankListReq();
            req.IsGuildRankList = typeReq;

            if (!_serverConnection.SendMessage(req))
                Debug.LogError("PlayerContext SendMessage OnGuildPrayInfoReq fail");
        }

        /// <summary>
        /// Rank lists are passed to listeners without being cached.
        /// </summary>
        private void OnGuildPrayRankListAck(GuildPrayRankListAck ack)
        {
            if (EventOnGuildPrayRankListAck != null)
            {
                EventOnGuildPrayRankListAck(ack);
            }
        }

        private void OnGuildNotcieSetAck(GuildNotcieSetAck guildNotcieSetAck)
        {
            if (guildNotcieSetAck.Result == 0)
            {
                // The notice is patched into the existing detail info on success, which assumes
                // proGuildDetailInfo is already set.
                GuildCtx.proGuildDetailInfo.Notice = guildNotcieSetAck.NewNotice;
            }

            if (EventOnGuildNotcieSetAck != null)
            {
                EventOnGuildNotcieSetAck(guildNotcieSetAck);
            }
        }

        /// <summary>
        /// Dismissal changes no cached guild state here; only listeners are told.
        /// </summary>
        private void OnGuildDismissAck(GuildDismissAck guildDismissAck)
        {
            if (EventOnGuildDismissAck != null)
            {
                EventOnGuildDismissAck(guildDismissAck);
            }
        }


        #endregion
    }
}
