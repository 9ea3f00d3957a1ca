/*
 * Keeps the client's copy of the player's arena state, level and experience, strength and energy,
 * money and currencies, and battle team, and keeps it current from server messages. Handlers for
 * notifications and acknowledgements overwrite fields from the message, and many of them then
 * raise a matching event. The public On...Req-style methods build a protocol request, send it
 * through _serverConnection and log an error if sending fails. Unequip requests are also kept in
 * kongfuUnSet, equipUnSet, accompanyKongfuUnSet or accompanyEquipUnSet, so the matching
 * acknowledgement can find the slot to clear. Most team-changing acknowledgements call
 * RecalcFightPower before they raise their event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Quaterex.ProjectM.LibClient;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.BattleSimulater;
using Quaterex.ProjectM.Tasks;

namespace Quaterex.ProjectM.Core
{
    public partial class PlayerContext : IClientEventHandler
    {
        #region Arena

        /// <summary>
        /// Finds the reward band that holds currentArenaRank, then looks up the rank just above
        /// that band's best rank. That gives the next better band. For example, at rank 57 in a
        /// band of 51 to 100, the lookup uses rank 50.
        /// </summary>
        public ConfArenaReward GetNextRankArenaReward()
        {
            // If the current rank has no configured band, the method returns null and never does
            // the second lookup.
            ConfArenaReward currReward = GetArenaRewardByRank(currentArenaRank);
            if (currReward == null)
            {
                return null;
            }

            return GetArenaRewardByRank(currReward.RankMin - 1);
        }

        public int arenaRemainChallengeCount { get; set; }

        public int arenaMaxChallengeCount
        {
            get
            {
                // Read from configuration on every access, so a change to the configuration shows
                // up at once.
                return LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.ArenaChallengeMax).Value;
            }
        }

        /// <summary>
        /// Counts the refreshes already used. It is subtracted from the VIP allowance and is also
        /// the index into the VIP refresh cost list.
        /// </summary>
        public int arenaRefreshChallengeCount { get; set; }

        public int GetReleaseArenaRefreshCount()
        {
            ConfVIPPrivilege confVIPPrivilege = LogicDataHelper.ConfigDataLoader.GetVIPPrivilege(VIPLevel);
            // The VIP allowance minus the refreshes used, with a negative result clamped to zero.
            // With an allowance of 3 and 5 used, the raw value is -2 and 0 is returned.
            int releaseChallengeRefreshCount = confVIPPrivilege.ArenaChallengeRefreshCount - arenaRefreshChallengeCount;
            releaseChallengeRefreshCount = releaseChallengeRefreshCount > 0 ? releaseChallengeRefreshCount : 0;
            return releaseChallengeRefreshCount;
        }

        public int GetArenaRefreshCost()
        {
            ConfVIPPrivilege confVIPPrivilege = LogicDataHelper.ConfigDataLoader.GetVIPPrivilege(VIPLevel);
            // The used count indexes the cost list, so the first refresh costs element 0 and,
            // after two refreshes, element 2 is the price. The count must be within the list's
            // bounds.
            return confVIPPrivilege.ArenaChallengeRefreshCost[arenaRefreshChallengeCount];
        }

        public int currentArenaRank { get; set; }

        public int oldRank { get; set; }
        public int newRank { get; set; }

        public int oldHighestRank { get; set; }        
        
        /// <summary>
        /// 是否已经领取过最高排名奖励
        /// </summary>
        public int highestRankAward { get; set; }

        /// <summary>
        /// bool是否已经达成将要领取的最高排名奖励的条件
        /// </summary>
        public bool isExistHighestRankReward { get; set; }

        public bool IsExistNewArenaRecord { get; private set; }

        #endregion 
    
        #region PlayerInfo

        /// <summary>
        /// The level is compared before bjLevel is overwritten, so OnPlayerLevelUp gets both the
        /// old and the new level. Any change counts, not only an increase.
        /// </summary>
        private void OnPlayerExpNtf(PlayerExpNtf msg)
        {
            if (bjLevel != (int)msg.CurrentLevel)
            {
                // The user guide trigger is built from the new level reported by the server.
                UserGuideUITask.TriggerUserGuide(UserGuideUITask.CreateTriggerCondByPlayerLevel((int)msg.CurrentLevel));
                OnPlayerLevelUp(bjLevel, (int)msg.CurrentLevel);
            }
            // Unlike the strength and money handlers, this one raises no EventOnPlayerInfoUpdate.
            bjExp = msg.Exp;
            bjLevel = (int)msg.CurrentLevel;
        }

        private void OnPlayerStrengthEnergyNtf(PlayerStrengthEnergyNtf msg)
        {
            strength = msg.Strength;
            energy = msg.Energy;

            // The server sends countdowns in seconds. They are stored as absolute server times, so
            // the remaining wait can be worked out later from CurrentServerTime alone.
            strengthIncTime = CurrentServerTime.AddSeconds(msg.StrengthCountdown);
            energyIncTime = CurrentServerTime.AddSeconds(msg.EnergyCountdown);

            strengthSupplementCount = msg.StrengthSupplementCount;
            energySupplementCount = msg.EnergySupplementCount;

            // Raised only after every field is written, so listeners read a consistent set of
            // values.
            if (EventOnPlayerInfoUpdate != null) { EventOnPlayerInfoUpdate(); }
        }

        private void OnPlayerMoneyInfoNtf(PlayerMoneyInfoNtf msg)
        {
            gameMoney = msg.CurrentGameMoney;
            goldMoney = msg.CurrentGoldMoney;

            // Both balances are replaced before listeners are told.
            if (EventOnPlayerInfoUpdate != null) { EventOnPlayerInfoUpdate(); }
        }

        private void OnPlayerLegacyPointNtf(PlayerLegacyPointNtf msg)
        {
            // Replaced without raising any event.
            legacyPoint = msg.LegacyPoint;
        }

        private void OnPlayerCurrencyInfoNtf(PlayerCurrencyInfoNtf msg)
        {
            // Each entry overwrites one currency type. Types missing from the message keep their
            // earlier values.
            foreach (var item in msg.Currency)
            {
                this.SetCurrencyValue(item.Type, item.Value);
            }
        }

        /// <summary>
        /// 花钱补充体力精力返回
        /// </summary>
        private void OnStrengthEnergySupplementAck(StrengthEnergySupplementAck ack)
        {
            if (EventOnStrengthEnergySupplementAck != null) { EventOnStrengthEnergySupplementAck(ack); }
        }

        public void OnStrengthEnergySupplementReq(bool strength, bool energy)
        {
            // The two flags choose which resource to buy. The outcome comes back through
            // OnStrengthEnergySupplementAck.
            StrengthEnergySupplementReq req = new StrengthEnergySupplementReq();
            req.BuyEnergy = energy;
            req.BuyStrength = strength;
            if (!_serverConnection.SendMessage(req)) 
            {
                Debug.LogError("PlayerContext SendMessage OnStrengthEnergySupplementReq fail");
            }
        }

        public int GetCurrencyValue(int type)
        {
            // A currency type that was never set reads as 0, the same as a stored zero.
            int iRtnValue = 0;
            if (currencyDict.TryGetValue(type, out iRtnValue))
            {
                return iRtnValue;
            }
            else
            {
                return 0;
            }
        }
        public void SetCurrencyValue(int type, int value)
        {
            // Adds the type if it is new, otherwise replaces its value.
            currencyDict[type] = value;
        }
        /// <summary>
        /// 获得体力补充full时间
        /// </summary>
        public DateTime GetStrengthFullTime()
        {
            // The next tick adds one point, so only (max - current - 1) further full cooldowns are
            // needed. With a max of 100, strength of 97 and a cooldown of 300, this adds 600
            // seconds.
            int strengthFullTime = (strengthMax - strength - 1) * strengthCD;
            if (strengthFullTime <= 0)
            {
                // At max - 1 or above, the product is zero or negative and is clamped, so the
                // result is just the time to the next tick.
                strengthFullTime = 0;
            }
            // The base is the value from GetStrengthIncTimeDateTime, whose time of day holds the
            // remaining wait. The result therefore also carries a duration as a time of day.
            return GetStrengthIncTimeDateTime().AddSeconds(strengthFullTime);
        }
        /// <summary>
        /// 获得体力下一次补充的时间
        /// </summary>
        public DateTime GetStrengthIncTimeDateTime()
        {            
            // A default DateTime has a time of day of 00:00:00. It stays that way when the next
            // tick is already due.
            DateTime time = new DateTime();
            if (strengthIncTime > CurrentServerTime)
            {                
                // Convert.ToDateTime parses the TimeSpan text, such as "00:04:30", as that time of
                // day on the current date. The remaining wait becomes the result's TimeOfDay.
                time = Convert.ToDateTime((strengthIncTime - CurrentServerTime).ToString());
            }
            // Full strength overrides any countdown, so a full bar always shows 00:00:00.
            if (strengthMax <= strength)
            {
                time = DateTime.Parse("00:00:00");
            }
            return time;
        }
        /// <summary>
        /// 获得精力补充full时间
        /// </summary>
        public DateTime GetEnergyFullTime()
        {
            // Same rule as for strength. With a max of 50, energy of 48 and a cooldown of 600, one
            // extra cooldown of 600 seconds follows the next tick.
            int energyFullTime = (energyMax - energy - 1) * energyCD;
            if (energyFullTime <= 0)
            {
                energyFullTime = 0;
            }
            return GetEnergyIncTimeDateTime().AddSeconds(energyFullTime);
        }
        /// <summary>
        /// 获得精力下一次补充的时间
        /// </summary>
        public DateTime GetEnergyIncTimeDateTime()
        {            
            // The default value has a time of day of zero, which is the result when the energy
            // tick is already due.
            DateTime time = new DateTime();
            if (energyIncTime > CurrentServerTime)
            {                
                // The remaining wait is carried as the time of day of a DateTime on the current
                // date.
                time = Convert.ToDateTime((energyIncTime - CurrentServerTime).ToString());
            }            
            // The same as energyMax <= energy: a full bar shows 00:00:00 whatever the countdown
            // says.
            if (energyMax - energy <= 0)
            {
                time = DateTime.Parse("00:00:00");
            }
            return time;
        }

        public int GetReleaseStrengthSupplementCount()
        {
            ConfVIPPrivilege confVIPPrivilege = LogicDataHelper.ConfigDataLoader.GetVIPPrivilege(VIPLevel);
            // The VIP purchase allowance minus the purchases already made, clamped at zero.
            int releaseSupplementCount = confVIPPrivilege.StrengthSupplementCount - strengthSupplementCount;
            releaseSupplementCount = releaseSupplementCount > 0 ? releaseSupplementCount : 0;
            return releaseSupplementCount;
        }

        /// <summary>
        /// 获得下一次补充体力的消耗
        /// </summary>
        /// <returns>没有数据返回-1</returns>
        public int GetStrengthSupplementCost()
        {
            // The table is keyed by the ordinal of the next purchase. With 2 purchases made, row 3
            // gives the price. Strength and energy share this table but use their own counters and
            // columns.
            ConfStrengthEnergySupplement tempConf = LogicDataHelper.ConfigDataLoader.GetStrengthEnergySupplement(strengthSupplementCount + 1);
            return tempConf != null ? tempConf.StrengthSupplementCost : -1;
        }

        public int GetReleaseEnergySupplementCount()
        {
            ConfVIPPrivilege confVIPPrivilege = LogicDataHelper.ConfigDataLoader.GetVIPPrivilege(VIPLevel);
            // Same clamped difference as for strength, using the energy allowance and counter.
            int releaseSupplementCount = confVIPPrivilege.EnergySupplementCount - energySupplementCount;
            releaseSupplementCount = releaseSupplementCount > 0 ? releaseSupplementCount : 0;
            return releaseSupplementCount;
        }

        /// <summary>
        /// 获得下一次补充精力的消耗
        /// </summary>
        /// <returns>没有数据返回-1</returns>
        public int GetEnergySupplementCost()
        {
            // The row for the next energy purchase is energySupplementCount + 1, read from the
            // same table as strength.
            ConfStrengthEnergySupplement tempConf = LogicDataHelper.ConfigDataLoader.GetStrengthEnergySupplement(energySupplementCount + 1);
            return tempConf != null ? tempConf.EnergySupplementCost : -1;
        }
        #endregion

        public void SetBjName(string name)
        {
            bjName = name;
        }

        public void OnPlayerLevelUp(int oldLevel, int newLevel)
        {
            // Only the new level is passed on, to refresh the level-dependent profit information.
            UpdateBiaoJuProfitInfoForLevelUp(newLevel);
        }

        public string bjName { get; protected set; }
        public int bjLevel { get; protected set; }
        public int bjExp { get; protected set; }
        public int bjLevelUpExp
        {
            get
            {
                // Looked up for the current bjLevel on every access, so it follows level changes
                // without being stored.
                return (int)LogicDataHelper.ConfigDataLoader.GetPlayerLevelInfo(bjLevel).LevelUpExp;
            }
        }
        public int strength { get; protected set; }

        /// <summary>
        /// Maximum and cooldown values here are read from configuration each time. The Full time
        /// methods combine them with the current amounts.
        /// </summary>
        public int strengthMax { get { return LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.strengthMax).Value; } }
        public int strengthSupplementCount { get; protected set; }

        public int energy { get; protected set; }

        public int energyMax { get { return LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.EnergyMax).Value; } }
        public int energySupplementCount { get; protected set; }

        public int fightPower { get; protected set; }
        public int gameMoney { get; protected set; }
        public int goldMoney { get; protected set; }
        public int legacyPoint { get; protected set; }

        public int VIPLevel { get; protected set; }

        /// <summary>
        /// Unlike energyIncTime, this setter is public, so code outside the class can move the next
        /// strength tick.
        /// </summary>
        public DateTime strengthIncTime { get; set; }
        public int strengthCD { get { return LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.StrengthCD).Value; } }
        public DateTime energyIncTime { get; protected set; }
        public int energyCD { get { return LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.EnergyCD).Value; } }

        public int pvpCredit
        {
            get
            {
                // Reads the currency dictionary with a default of 0, the same as GetCurrencyValue.
                return currencyDict.ContainsKey((int)MoneyItemID.MONEY_ITEM_ID_CHICKEN) ? currencyDict[(int)MoneyItemID.MONEY_ITEM_ID_CHICKEN] : 0;
            }
        }

        public int CardSoul
        {
            get
            {
                return currencyDict.ContainsKey((int)MoneyItemID.MONEY_ITEM_ID_CardSoul) ? currencyDict[(int)MoneyItemID.MONEY_ITEM_ID_CardSoul] : 0;
            }
        }
        public int guildContribute
        {
            get
            {
                return currencyDict.ContainsKey((int)MoneyItemID.MONEY_ITEM_ID_GUILD_CONTRIBUTION) ? currencyDict[(int)MoneyItemID.MONEY_ITEM_ID_GUILD_CONTRIBUTION] : 0;
            }
        }

        public int Zhenqi
        {
            get
            {
                return currencyDict.ContainsKey(4) ? currencyDict[4] : 0;
            }
        }

        protected void OnCardBattleTeamInfoAck(CardBattleTeamInfoAck msg)
        {
            Debug.Log(string.Format("PlayerContext OnCardBattleTeamInfoAck"));
            // Cards from the previous team are released before the lists are cleared. Otherwise a
            // card left out of the new team would keep its team state.
            battleTeamCardList.ForEach(c => c.ClearForLeaveBattleTeam());
            battleTeamCardList.Clear();
            battleTeamGridList.Clear();
            foreach (var item in msg.Cards)
            {
                ClientCardInfo TempCardInfo = null;
                ClientCardInfo TempAccompanyClientCardInfo = null;
                ulong cardInstanceId = item.Card.Card.InstanceId;
                // A card the client doesn't know is logged and skipped, so the local team can hold
                // fewer cards than the message.
                clientCardInfoDict.TryGetValue(cardInstanceId, out TempCardInfo);
                
                if (TempCardInfo == null)
                {
                    Debug.LogError(string.Format("OnCardBattleTeamInfoAck can not find card in clientCardInfoDict CardInstanceId={0}", cardInstanceId));
                    continue;
                }
                // The slot index set here is what GetCardInfoByBattleTeamIndex and the grid filter
                // below rely on.
                TempCardInfo.BattleTeamSlotIndex = (int)item.Index;
                
                // The same two lists serve the partner card first and then the main card. Clearing
                // them after the partner's Init calls keeps the partner's items out of the main
                // card's lists.
                List<ClientEquipInfo> TempEquipList = new List<ClientEquipInfo>();
                List<ClientKongfuInfo> TempKongfuList = new List<ClientKongfuInfo>();

                if (item.Card.AccompanyCard != null
                    && clientCardInfoDict.TryGetValue(item.Card.AccompanyCard.InstanceId, out TempAccompanyClientCardInfo))
                {
                    // The partner card is only read once it is known to be in clientCardInfoDict.
                    // A partner instance id missing from the dictionary leaves the main card
                    // without a partner.
                    foreach (var equip in item.Card.AccompanyEquip)
                    {
                        ClientEquipInfo equipInfo = null;
                        clientEquipDict.TryGetValue(equip.InstanceId, out equipInfo);
                        // An instance id missing from clientEquipDict still adds a null entry, so
                        // the id keeps its position in the list.
                        TempEquipList.Add(equipInfo);
                    }
                    TempAccompanyClientCardInfo.InitEquip(TempEquipList);
                    TempEquipList.Clear();

                    foreach (var kongfu in item.Card.AccompanyKongfu)
                    {
                        ClientKongfuInfo kongfuInfo = null;
                        clientKongfuDict.TryGetValue(kongfu.InstanceId, out kongfuInfo);
                        TempKongfuList.Add(kongfuInfo);
                    }
                    TempAccompanyClientCardInfo.InitKongfu(TempKongfuList);
                    TempKongfuList.Clear();                    
                }

                foreach (var equip in item.Card.Equip)
                {
                    ClientEquipInfo equipInfo = null;
                    clientEquipDict.TryGetValue(equip.InstanceId, out equipInfo);
                    TempEquipList.Add(equipInfo);
                }
                // The main card's equipment and kongfu are set up whether or not a partner was
                // found.
                TempCardInfo.InitEquip(TempEquipList);

                foreach (var kongfu in item.Card.Kongfu)
                {
                    ClientKongfuInfo kongfuInfo = null;
                    clientKongfuDict.TryGetValue(kongfu.InstanceId, out kongfuInfo);
                    TempKongfuList.Add(kongfuInfo);
                }
                TempCardInfo.InitKongfu(TempKongfuList);
                //加入伙伴
                TempCardInfo.InitAccompanyCard(TempAccompanyClientCardInfo);
                battleTeamCardList.Add(TempCardInfo);
                // A grid position is recorded only for cards whose slot is below
                // BattleTeamFightingCount, in message order. With a fighting count of 5 and slots
                // 0 to 7, five positions are stored.
                if (TempCardInfo.BattleTeamSlotIndex < ConstDefine.BattleTeamFightingCount)
                {
                    battleTeamGridList.Add(new Vector2D() { X = item.Grid.X, Y = item.Grid.Y });
                }                
            }
            //设置主卡与伙伴卡的链接关系，为了方便主卡使用伙伴卡的一些属性
            UpdateBattleTeamCardLinkInfo();

            // Fight power is recomputed after the list is rebuilt, so the total covers only the
            // new team.
            LastBattleTeamInfoUpdateTime = DateTime.Now;
            RecalcFightPower();
            if (EventOnCardBattleTeamInfoAck != null) { EventOnCardBattleTeamInfoAck(); }
        }
        /// <summary>
        /// 更改上阵卡牌返回
        /// </summary>
        /// <param name="msg"></param>
        protected void OnBattleTeamChangeCardAck(BattleTeamChangeAck msg)
        {
            Debug.Log("OnBattleTeamChangeCardAck");
            // The team list is not rebuilt here. Power is summed again over the current
            // battleTeamCardList before listeners get the server's result code.
            LastBattleTeamInfoUpdateTime = DateTime.Now;
            RecalcFightPower();

            if (EventOnBattleTeamChangeCardAck != null) { EventOnBattleTeamChangeCardAck(msg.Result); }
        }
        /// <summary>
        /// 更改副将阵返回
        /// </summary>
        /// <param name="msg"></param>
        protected void OnBattleTeamChangeAccompanyCardAck(BattleTeamChangeAccompanyCardAck msg)
        {
            Debug.Log("BattleTeamChangeAccompanyCardAck");
            // Updates the same timestamp and power total as the main card change, and then passes
            // on the result code.
            LastBattleTeamInfoUpdateTime = DateTime.Now;
            RecalcFightPower();
            if (EventOnBattleTeamChangeAccompanyCardAck != null) { EventOnBattleTeamChangeAccompanyCardAck(msg.Result); }
        }

        protected void OnBattleTeamChangeFormationAck(CardEmbattleAck msg)
        {
            Debug.Log("OnBattleTeamChangeFormationAck");
            // Unlike the card changes, a formation change updates only the timestamp and leaves
            // fightPower as it is.
            LastBattleTeamInfoUpdateTime = DateTime.Now;
            if (EventOnBattleTeamChangeFormationAck != null) { EventOnBattleTeamChangeFormationAck(msg.Result); }
        }

        protected void OnKongfuSetAck(KongfuSetAck msg)
        {
            RecalcFightPower();
            if (EventOnKongfuSetAck != null) { EventOnKongfuSetAck(msg); }
        }

        protected void OnKongfuUnSetAck(KongfuUnSetAck msg)
        {
            // Local slots are cleared only when an unequip request was recorded and the server
            // returned 0. The slot comes from the stored request, not from the acknowledgement.
            if (kongfuUnSet != null && msg.Result == 0)
            {
                ClientCardInfo tempClientCardInfo = GetCardInfoByBattleTeamIndex((int)kongfuUnSet.BattleTeamSlotIndex);
                if (tempClientCardInfo != null)
                {
                    // The kongfu object is marked unequipped and detached from its card before the
                    // slot is nulled, because it can't be reached once the reference is gone.
                    tempClientCardInfo.kongfuList[(int)kongfuUnSet.KongfuSlotIndex].IsEquip = false;
                    tempClientCardInfo.kongfuList[(int)kongfuUnSet.KongfuSlotIndex].OwnerCard = null;
                    tempClientCardInfo.kongfuList[(int)kongfuUnSet.KongfuSlotIndex] = null;
                    // Both per-slot lists are cleared at the same index, and the dirty flag marks
                    // the card's kongfu data for rebuilding.
                    tempClientCardInfo.CardKongfuList[(int)kongfuUnSet.KongfuSlotIndex] = null;
                    tempClientCardInfo.SetKongfuDirtyFlag();
                }
            }
            // Reset for any result, so a later acknowledgement without a new request changes no
            // slot.
            kongfuUnSet = null;
            RecalcFightPower();
            if (EventOnKongfuUnSetAck != null) { EventOnKongfuUnSetAck(msg); }
        }

        protected void OnEquipSetAck(EquipSetAck msg)
        {
            RecalcFightPower();
            if (EventOnEquipSetAck != null) { EventOnEquipSetAck(msg); }
        }

        protected void OnEquipUnSetAck(EquipUnSetAck msg)
        {
            // Same pattern as the kongfu unequip. It acts only on a stored request and a result of
            // 0, using the stored slot indexes.
            if (equipUnSet != null && msg.Result == 0)
            {
                ClientCardInfo tempClientCardInfo = GetCardInfoByBattleTeamIndex((int)equipUnSet.BattleTeamSlotIndex);
                if (tempClientCardInfo != null)
                {
                    // The equipment is marked unequipped and detached from its card before its
                    // slot entries are nulled.
                    tempClientCardInfo.equipList[(int)equipUnSet.EquipSlotIndex].IsEquip = false;
                    tempClientCardInfo.equipList[(int)equipUnSet.EquipSlotIndex].OwnerCard = null;
                    tempClientCardInfo.equipList[(int)equipUnSet.EquipSlotIndex] = null;
                    tempClientCardInfo.CardEquipList[(int)equipUnSet.EquipSlotIndex] = null;
                    tempClientCardInfo.SetEquipDirtyFlag();
                }
            }
            // The pending request is dropped even when the server refused it.
            equipUnSet = null;
            RecalcFightPower();
            if (EventOnEquipUnSetAck != null) { EventOnEquipUnSetAck(msg); }
        }

        protected void OnAccompanyKongfuSetAck(AccompanyKongfuSetAck msg)
        {
            RecalcFightPower();
            if (EventOnAccompanyKongfuSetAck != null) { EventOnAccompanyKongfuSetAck(msg); }
        }

        protected void OnAccompanyKongfuUnSetAck(AccompanyKongfuUnSetAck msg)
        {
            // A partner unequip needs both a card in that team slot and a partner card on it.
            // Otherwise only the pending request is cleared.
            if (accompanyKongfuUnSet != null && msg.Result == 0)
            {
                ClientCardInfo tempClientCardInfo = GetCardInfoByBattleTeamIndex((int)accompanyKongfuUnSet.BattleTeamSlotIndex);
                if (tempClientCardInfo != null && tempClientCardInfo.AccompanyCard != null)
                {
                    tempClientCardInfo.AccompanyCard.kongfuList[(int)accompanyKongfuUnSet.KongfuSlotIndex].IsEquip = false;
                    tempClientCardInfo.AccompanyCard.kongfuList[(int)accompanyKongfuUnSet.KongfuSlotIndex].OwnerCard = null;
                    tempClientCardInfo.AccompanyCard.kongfuList[(int)accompanyKongfuUnSet.KongfuSlotIndex] = null;
                    tempClientCardInfo.AccompanyCard.CardKongfuList[(int)accompanyKongfuUnSet.KongfuSlotIndex] = null;
                    tempClientCardInfo.AccompanyCard.SetKongfuDirtyFlag();
                    // The main card is marked dirty too, not just the partner, so data the main
                    // card draws from its partner is refreshed.
                    tempClientCardInfo.SetKongfuDirtyFlag();
                }
            }
            accompanyKongfuUnSet = null;
            RecalcFightPower();
            if (EventOnAccompanyKongfuUnSetAck != null) { EventOnAccompanyKongfuUnSetAck(msg); }
        }

        protected void OnAccompanyEquipSetAck(AccompanyEquipSetAck msg)
        {
            RecalcFightPower();
            if (EventOnAccompanyEquipSetAck != null) { EventOnAccompanyEquipSetAck(msg); }
        }

        protected void OnAccompanyEquipUnSetAck(AccompanyEquipUnSetAck msg)
        {
            if (accompanyEquipUnSet != null && msg.Result == 0)
            {
                ClientCardInfo tempClientCardInfo = GetCardInfoByBattleTeamIndex((int)accompanyEquipUnSet.BattleTeamSlotIndex);
                // Same guards as the partner kongfu case: the slot must hold a card and that card
                // must have a partner.
                if (tempClientCardInfo != null && tempClientCardInfo.AccompanyCard != null)
                {
                    tempClientCardInfo.AccompanyCard.equipList[(int)accompanyEquipUnSet.EquipSlotIndex].IsEquip = false;
                    tempClientCardInfo.AccompanyCard.equipList[(int)accompanyEquipUnSet.EquipSlotIndex].OwnerCard = null;
                    tempClientCardInfo.AccompanyCard.equipList[(int)accompanyEquipUnSet.EquipSlotIndex] = null;
                    tempClientCardInfo.AccompanyCard.CardEquipList[(int)accompanyEquipUnSet.EquipSlotIndex] = null;
                    tempClientCardInfo.AccompanyCard.SetEquipDirtyFlag();
                    // Dirties both cards for the same reason as the partner kongfu unequip.
                    tempClientCardInfo.SetEquipDirtyFlag();
                }
            }
            accompanyEquipUnSet = null;
            RecalcFightPower();
            if (EventOnAccompanyEquipUnSetAck != null) { EventOnAccompanyEquipUnSetAck(msg); }
        }

        private void OnAutoEquipAck(AutoEquipAck ack)
        {
            RecalcFightPower();
            if (EventOnAutoEquipAck != null) { EventOnAutoEquipAck(ack); }
        }

        private void OnAccompanyAutoEquipAck(AccompanyAutoEquipAck ack)
        {
            RecalcFightPower();
            if (EventOnAccompanyAutoEquipAck != null) { EventOnAccompanyAutoEquipAck(ack); }
        }

        public void OnBattleTeamChangeCard(uint index, ulong srcCardInstanceId, ulong destCardInstanceId)
        {
            Debug.Log("OnBattleTeamChangeCard");
            BattleTeamChangeCardReq req = new BattleTeamChangeCardReq();
            // The index is the team slot. The leave and enter ids name the card going out and the
            // card coming in.
            req.Index = index;
            req.LeaveCardInstanceId = srcCardInstanceId;
            req.EnterCardInstanceId = destCardInstanceId;
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage BattleTeamChangeCardReq fail");
            }
        }


        /// <summary>
        /// The first parameter has the same name as the field, so inside this method
        /// battleTeamCardList means the argument.
        /// </summary>
        public void OnBattleTeamChangeFormation(List<ulong> battleTeamCardList, List<uint> battleTeamIndexList, List<Vector2D> battleGridList)
        {
            Debug.Log("OnBattleTeamChangeFormation");
            if (battleTeamCardList == null
            || battleGridList == null)
            {
                Debug.LogError("PlayerContext SendMessage input fail");
                return;
            }
            CardEmbattleReq req = new CardEmbattleReq();
            // The card and index lists are copied in their given order. Each Vector2D is converted
            // to a ProVector2D one by one.
            req.CardInstanceId.AddRange(battleTeamCardList);
            req.BattleTeamIndex.AddRange(battleTeamIndexList);
            foreach (Vector2D item in battleGridList)
            {
                req.CardGrid.Add(new ProVector2D() { X = item.X, Y = item.Y });
            }

            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage OnBattleTeamChangeFormation fail");
            }
        }

        public void OnBattleTeamChangeKongfu(int slotIndex, int kongfuIndex, ulong gongfuInstanceId)
        {
            KongfuSetReq req = new KongfuSetReq();

            req.KongfuInsId = gongfuInstanceId;
            req.KongfuSlotIndex = (uint)kongfuIndex;
            req.BattleTeamSlotIndex = (uint)slotIndex;

            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage OnBattleTeamChangeKongfu fail");
            }
        }

        public void OnBattleTeamChangeEquip(int slotIndex, int equipIndex, ulong equipInstanceId)
        {
            EquipSetReq req = new EquipSetReq();

            req.EquipInsId = equipInstanceId;
            req.EquipSlotIndex = (uint)equipIndex;
            req.BattleTeamSlotIndex = (uint)slotIndex;

            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage OnBattleTeamChangeEquip fail");
            }
        }

        public void OnAutoEquipReq(uint slotIndex)
        {
            AutoEquipReq req = new AutoEquipReq();
            req.BattleTeamSlotIndex = slotIndex;
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage OnBattleTeamChangeEquip fail");
            }
        }

        public void OnBattleTeamKongfuUnSet(int slotIndex, int kongfuIndex)
        {
            KongfuUnSetReq req = new KongfuUnSetReq();
            req.KongfuSlotIndex = (uint)kongfuIndex;
            req.BattleTeamSlotIndex = (uint)slotIndex;
            // The request is stored before sending so the acknowledgement can find the slot. It
            // stays stored even if sending fails. Only one pending kongfu unequip is kept, so a
            // second call replaces the first.
            kongfuUnSet = req;
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage OnBattleTeamKongfuUnSet fail");
            }
        }

        public void OnBattleTeamEquipUnSet(int battleTeamSlotIndex, int equipIndex)
        {
            EquipUnSetReq req = new EquipUnSetReq();
            req.EquipSlotIndex = (uint)equipIndex;
            req.BattleTeamSlotIndex = (uint)(battleTeamSlotIndex);
            // Stored the same way as the kongfu unequip request. A later call before the
            // acknowledgement overwrites it.
            equipUnSet = req;
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage OnBattleTeamEquipUnSet fail");
            }
        }

        /// <summary>
        /// 发送更改副将阵请求
        /// </summary>
        /// <param name="index">阵型上的卡牌坐标</param>
        /// <param name="srcCardInstanceId">离开的卡牌InstanceId</param>
        /// <param name="destCardInstanceId">进入的卡牌InstanceId</param>
        public void OnBattleTeamChangeAccompanyCard(uint index, ulong srcCardInstanceId, ulong destCardInstanceId)
        {
            Debug.Log("OnBattleTeamChangeAccompanyCard");
            BattleTeamChangeAccompanyCardReq req = new BattleTeamChangeAccompanyCardReq();
            req.Index = index;
            req.LeaveCardInstanceId = srcCardInstanceId;
            req.EnterCardInstanceId = destCardInstanceId;
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage BattleTeamChangeAccompanyCardReq fail");
            }
        }

        public void OnBattleTeamChangeAccompanyKongfu(int slotIndex, int kongfuIndex, ulong gongfuInstanceId)
        {
            Debug.Log("OnBattleTeamChangeAccompanyKongfu");
            AccompanyKongfuSetReq req = new AccompanyKongfuSetReq();

            req.KongfuInsId = gongfuInstanceId;
            req.KongfuSlotIndex = (uint)kongfuIndex;
            req.BattleTeamSlotIndex = (uint)slotIndex;

            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage AccompanyKongfuSetReq fail");
            }
        }

        public void OnBattleTeamChangeAccompanyEquip(int slotIndex, int equipIndex, ulong equipInstanceId)
        {
            Debug.Log("OnBattleTeamChangeAccompanyEquip");
            AccompanyEquipSetReq req = new AccompanyEquipSetReq();

            req.EquipInsId = equipInstanceId;
            req.EquipSlotIndex = (uint)equipIndex;
            req.BattleTeamSlotIndex = (uint)slotIndex;

            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage AccompanyEquipSetReq fail");
            }
        }

        public void OnAccompanyAutoEquipReq(uint slotIndex)
        {
            Debug.Log("OnAccompanyAutoEquipReq");
            AccompanyAutoEquipReq req = new AccompanyAutoEquipReq();
            req.BattleTeamSlotIndex = slotIndex;
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage AccompanyAutoEquipReq fail");
            }
        }

        public void OnBattleTeamAccompanyKongfuUnSet(int slotIndex, int kongfuIndex)
        {
            Debug.Log("OnBattleTeamAccompanyKongfuUnSet");
            AccompanyKongfuUnSetReq req = new AccompanyKongfuUnSetReq();
            req.KongfuSlotIndex = (uint)kongfuIndex;
            req.BattleTeamSlotIndex = (uint)slotIndex;
            // Kept so OnAccompanyKongfuUnSetAck knows which partner kongfu slot to clear. Only the
            // latest request is held.
            accompanyKongfuUnSet = req;
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage AccompanyKongfuUnSetReq fail");
            }
        }

        public void OnBattleTeamAccompanyEquipUnSet(int battleTeamSlotIndex, int equipIndex)
        {
            Debug.Log("OnBattleTeamAccompanyEquipUnSet");
            AccompanyEquipUnSetReq req = new AccompanyEquipUnSetReq();
            req.EquipSlotIndex = (uint)equipIndex;
            req.BattleTeamSlotIndex = (uint)(battleTeamSlotIndex);
            // Kept so OnAccompanyEquipUnSetAck knows which partner equipment slot to clear. Only
            // the latest request is held.
            accompanyEquipUnSet = req;
            if (!_serverConnection.SendMessage(req))
            {
                Debug.LogError("PlayerContext SendMessage AccompanyEquipUnSetReq fail");
            }
        }


        //*************获取卡片立绘信息
        public ConfCardPictureInfo GetCardPictureInfo(int slot)
        {
            // slot is a position in battleTeamCardList, not a BattleTeamSlotIndex. Any position at
            // or past the end gives null.
            if (slot >= battleTeamCardList.Count) return null;
            else return battleTeamCardList[slot].confCardPictureInfo;
        }
        /// <summary>
        /// 重算战斗力
        /// </summary>
        public void RecalcFightPower()
        {
            // Reset first so repeated calls don't add up. An empty team gives 0.
            fightPower = 0;
            foreach (var card in battleTeamCardList)
            {
                fightPower += card.Power;
            }
        }
        public bool IsBattleTeamSlotUnlocked(int index)
        {
            // A slot unlocks when the player's level reaches the configured level. With an unlock
            // level of 10, level 10 already qualifies.
            return LogicDataHelper.ConfigDataLoader.GetBattleTeamSlotUnlock(index).UnlockPlayerLevel <= bjLevel;
        }
        public ClientCardInfo GetCardInfoByBattleTeamIndex(int index)
        {
            // Linear search that skips null entries and returns the first card with that slot
            // index, or null for an empty slot.
            foreach(var item in battleTeamCardList)
            {
                if (item == null)
                    continue;
                if (item.BattleTeamSlotIndex == index)
                {
                    return item;
                }
            }
            return null;
        }
        
        public ClientCardInfo GetCardInfoByInstanceIdInBattleTeamIndex(ulong cardInstanceId)
        {
            // Same search keyed by card instance id. It gives null when the card isn't in the
            // team.
            foreach (var item in battleTeamCardList)
            {
                if (item == null)
                    continue;
                if (item.CardInstanceId == cardInstanceId)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
