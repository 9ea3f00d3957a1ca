/*
 * Keeps the client's record of PVE instance progress and of the item bag in step with the server.
 * Request methods send a message and, for refresh and sweep, first store the instance, difficulty
 * and level they target in fields that the matching ack handler reads back to find the level to
 * update. Starting a fight likewise records the current instance, difficulty and level for the
 * result ack. Ack handlers update the ClientPveLevelInfo objects held in clientInstanceDict, then
 * raise the matching event when it has subscribers. Item notifications rebuild, add to or subtract
 * from clientItemDict, which the count getters read, and FillInstanceDropInfoData builds reverse
 * maps from an item id to the levels that drop it.
 */
#define RELEASE

using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using Quaterex.ProjectM.LibClient;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Tasks;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.BattleSimulater;

using Object = UnityEngine.Object;

namespace Quaterex.ProjectM.Core
{
    public partial class PlayerContext : IClientEventHandler
    {
        #region PVE相关

        #region network msg
        #region ack
        /// <summary>
        /// Applies a verified fight result to the level that OnPveInstanceLevelStart recorded in
        /// currInstanceId, currInstanceDifficulty and currInstanceLevelId, so those three must
        /// still describe the fight that produced this ack.
        /// </summary>
        protected void OnPVECommonFightResultVerifyAck(PVECommonFightResultVerifyAck msg)
        {
            // Local progress changes only on a won fight (it earns stars). The level-up report and
            // the event below run for every result.
            if (msg.Result == (int)ResultCode.Success && msg.StarNum > 0)
            {
                // Set when this win opens a later level or a later instance; it is read further
                // down to decide whether to fire the user guide trigger.
                bool unlockNextInstance = false;
                // The name aside, this flag is set both when the next level of the same difficulty
                // opens and when the next instance opens.
                bool unlockHardLevel = false;

                ClientPveInstanceInfo instanceInfo = null;

                // A missing key or a null entry both count as failure; the return leaves the whole
                // method, so neither the level-up report nor the event below runs for this ack.
                if (!clientInstanceDict.TryGetValue(currInstanceId, out instanceInfo) || instanceInfo == null)
                {
                    Debug.LogError("PlayerContext Can't find InstanceId in clientInstanceDict", currInstanceId);
                    return;
                }

                // GetDifficultInfo is looked up by the enum's name string, the same form the
                // refresh and sweep requests store.
                ClientPveInstanceDifficultInfo difficultInfo = instanceInfo.GetDifficultInfo(currInstanceDifficulty.ToString());
                if (difficultInfo == null)
                {
                    Debug.LogError("PlayerContext currInstanceDifficulty error ", currInstanceDifficulty);
                    return;
                }

                ClientPveLevelInfo levelInfo = difficultInfo.GetLevelById(currInstanceLevelId);
                if (levelInfo == null)
                {
                    Debug.LogError("PlayerContext currInstanceLevelId error ", currInstanceLevelId);
                    return;
                }

                // Marks the level as unlocked and completed even if it was somehow still locked
                // locally, and counts one more clear toward today's limit.
                levelInfo.IsLock = false;
                levelInfo.IsCompleted = true;
                ++(levelInfo.CompletedCountToday);
                // Keeps the best result ever reached: with a stored 3 and a new 2 the level stays
                // at 3; with a stored 1 and a new 2 it becomes 2.
                levelInfo.StarNum = msg.StarNum > levelInfo.StarNum ? msg.StarNum : levelInfo.StarNum;

                //解锁奖励判定--
                for (int i = 0; i < difficultInfo.ConfPveLevelListInfo.Reward.Count; i++)
                {
                    // Reward i and boxState[i] share the same index, so the two lists must stay
                    // aligned; a box moves from NotUnlock to UnlockNotGet once its threshold is at
                    // most StarNumCurr, and boxes in any other state are left alone. Example:
                    // thresholds 5, 10 and 15 with StarNumCurr at 10 flip the first two boxes if
                    // they were still NotUnlock.
                    if (difficultInfo.ConfPveLevelListInfo.Reward[i].StarNum <= difficultInfo.StarNumCurr && difficultInfo.boxState[i] ==(byte)BoxState.NotUnlock)
                    {
                        difficultInfo.boxState[i] = (byte)BoxState.UnlockNotGet;
                    }
                }
                //解锁奖励判定--
                ClientPveLevelInfo nextLevelInfo = difficultInfo.GetNextLevelById(currInstanceLevelId);
                // Only a next level that exists and is still locked is opened here; an already
                // open next level changes nothing.
                if (nextLevelInfo != null && nextLevelInfo.IsLock)
                {
                    nextLevelInfo.IsLock = false;
                    unlockHardLevel = true;
                }
                else
                { 
                    // A null next level means the cleared level was the last of its difficulty;
                    // only on Easy does that lead to opening the following instance.
                    if(nextLevelInfo == null && currInstanceDifficulty == InstanceDifficultType.InstanceDifficultType_Easy)
                    {
                        unlockNextInstance =true;
                    }
                }

                //被通关的新手副本需解锁对应难度的首层
                if (currInstanceDifficulty == InstanceDifficultType.InstanceDifficultType_Easy)
                {
                    ClientPveInstanceDifficultInfo diffHardInfo = instanceInfo.DifficultHardInfo;
                    // The harder difficulty's first level opens only when the Easy difficulty has
                    // all its stars, that is StarNumMax equals StarNumCurr, and that first level
                    // is still locked; LevelList must hold at least one level.
                    if (diffHardInfo != null && diffHardInfo.LevelList[0].IsLock && difficultInfo.StarNumMax == difficultInfo.StarNumCurr)
                    {
                        diffHardInfo.LevelList[0].IsLock = false;
                    }
                }

                if (unlockNextInstance)
                {
                    // The next instance is the one whose config names the current instance as its
                    // unlock prerequisite; it is opened only if it is still locked and has Easy
                    // data.
                    ClientPveInstanceInfo nextInstanceInfo = GetNextInstanceInfo(currInstanceId);
                    if (nextInstanceInfo != null && nextInstanceInfo.DifficultEasyInfo != null && nextInstanceInfo.IsLock)
                    {
                        nextInstanceInfo.IsLock = false;
                        // Opening an instance also opens its first Easy level, so the player can
                        // enter it at once.
                        nextInstanceInfo.DifficultEasyInfo.LevelList[0].IsLock = false;

                        // Stores the id in PlayerPrefs so a later screen can play the unlock
                        // effect for it; ReadNextUnlockInstanceInfo and
                        // DeleteNextUnlockInstanceInfo use the same key.
                        SaveNextUnlockInstanceInfo(nextInstanceInfo.InstanceId);

                        unlockHardLevel = true;
                    }
                }

                if (unlockHardLevel)
                {
                    // Guide triggers fire only for Easy progress, keyed by the instance and the
                    // cleared level's index plus one.
                    if (difficultInfo.diffcultType == InstanceDifficultType.InstanceDifficultType_Easy)
                    {
                        UserGuideUITask.TriggerUserGuide(UserGuideUITask.CreateTriggerCondByPveLevel(currInstanceId, difficultInfo.GetLevelIndex(levelInfo.LevelId) + 1));
                    }
                }
            }

            // Reports the player's level to the analytics manager when the drop info says this
            // fight raised it.
            if (msg.DropInfo != null && msg.DropInfo.IsPlayerLevelUp)
            {
                DataEyeManger.instance.OnLevelUp(GameClient.instance.playerContext.bjLevel);
            }

            // Listeners receive the raw ack after local state has been updated, so they can read
            // the new star and lock values.
            if (EventOnPVECommonFightResultVerifyAck != null)
            {
                EventOnPVECommonFightResultVerifyAck(msg);
            }
        }

        /// <summary>
        /// Only forwards the ack; the box state in difficultInfo.boxState is not changed by this
        /// handler.
        /// </summary>
        protected void OnInstanceChestRewardAck(InstanceChestRewardAck ack)
        {
            if (EventOnInstanceChestRewardAck != null)
            {
                EventOnInstanceChestRewardAck(ack);
            }
        }

        /// <summary>
        /// Reads back the instance, difficulty name and level stored by
        /// OnInstanceChallengeRefreshReq; if another refresh request was sent in between, those
        /// fields describe the newer one.
        /// </summary>
        protected void OnInstanceChallengeRefreshAck(InstanceChallengeRefreshAck ack)
        {
            ClientPveInstanceInfo instanceInfo = GetInstanceInfoById(_currRefreshInstanceId);
            ClientPveInstanceDifficultInfo difficultInfo = instanceInfo.GetDifficultInfo(_currRefreshDifficulty);
            ClientPveLevelInfo levelInfo = difficultInfo.GetLevelById(_currRefreshLevelId);

            if (ack.Result == (int)ResultCode.Success)
            {
                // A successful refresh resets today's clear count to zero and takes the server's
                // value as the new refresh count, which GetPveLevelReleaseRefreshCount and
                // GetPveLevelRefreshCost then read.
                levelInfo.CompletedCountToday = 0;
                levelInfo.RefreshCountToday = ack.ChallengeNumSupply;
            }

            if (EventOnInstanceChallengeRefreshAck != null)
            {
                EventOnInstanceChallengeRefreshAck(ack);
            }
        }

        /// <summary>
        /// Reads back the target stored by OnInstanceSweepReq, in the same way the refresh ack
        /// does.
        /// </summary>
        protected void OnInstanceSweepAck(InstanceSeepAck ack)
        {
            ClientPveInstanceInfo instanceInfo = GetInstanceInfoById(_currSweepInstanceId);
            ClientPveInstanceDifficultInfo difficultInfo = instanceInfo.GetDifficultInfo(_currSweepDifficulty);
            ClientPveLevelInfo levelInfo = difficultInfo.GetLevelById(_currSweepLevelId);

			if (ack.Result == (int)ResultCode.Success)
			{
                // On success the server's clear count replaces the local one rather than adding
                // the swept number to it.
                levelInfo.CompletedCountToday = ack.CompletedCountToday;
			}

            if (EventOnInstanceSweepAck != null)
            {
                EventOnInstanceSweepAck(ack);
            }
        }

        /// <summary>
        /// Finds the guild instance by the player context's current guild instance id and the level
        /// by the id in the ack, then copies the run and progress values; these are applied without
        /// checking a result code.
        /// </summary>
        protected void OnPVEGuildInstanceFightResultVerifyAck(PVEGuildInstanceFightResultVerifyAck ack)
        {
            ProGuildInstanceInfo instance = GameClient.instance.playerContext.GetGuildInstanceInfoForInstanceID(GameClient.instance.playerContext.CurrGuildInstanceId);

            ProGuildInstanceLevelInfo level = GameClient.instance.playerContext.GetGuildInstanceLevelInfoForID(instance, ack.GuildInstanceLevelId);

            level.CurrentRun = ack.LevelCurrentRun;
            level.ProgressPercent = ack.ProcessCurrent;

            if (EventOnPVEGuildInstanceFightResultVerifyAck != null)
            {
                EventOnPVEGuildInstanceFightResultVerifyAck(ack);
            }
        }
        #endregion

        /// <summary>
        /// Sends a fight start request carrying only the level id, then records instance,
        /// difficulty and level as the current fight for OnPVECommonFightResultVerifyAck.
        /// </summary>
        public void OnPveInstanceLevelStart(
              int instanceId
            , InstanceDifficultType difficulty
            , ClientPveLevelInfo levelInfo)
        {
            PVECommonFightStartReq msg = new PVECommonFightStartReq();
            msg.LevelId = levelInfo.LevelId;

            bool sendSuccess = _serverConnection.SendMessage(msg);
            if (!sendSuccess)
            {
                Debug.LogError("PlayerContext SendMessage PVECommonFightStartReq fail");
            }

            // These fields are set even when the send fails, so they always reflect the last level
            // the player tried to start.
            currInstanceId = instanceId;
            currInstanceDifficulty = difficulty;
            currInstanceLevelId = levelInfo.LevelId;
        }

        /// <summary>
        /// Packs the finished fight's random seed, winning team and every player input into a
        /// verify request; OnPVEGuildInstanceFightResultVerifyReq builds its sim context field by
        /// field the same way.
        /// </summary>
        public void OnPveInstanceLevelComplete(
              int instanceId
            , InstanceDifficultType difficulty
            , ClientPveLevelInfo levelInfo
            , PveBattleSimCtx simCtx)
        {
            PVECommonFightResultVerifyReq msg = new PVECommonFightResultVerifyReq();
            msg.PveInstanceId = instanceId;
            msg.PveLevelId = levelInfo.LevelId;
            // The enum is sent as its numeric value, while the refresh and sweep requests take
            // that number directly from the caller.
            msg.InstanceDifficulty =(uint)difficulty;
            msg.RandomSeed = simCtx.RandomSeed;
            msg.SimCtx = new ProPveBattleSimCtx();
            msg.SimCtx.Result = simCtx.WinTeam;

            // Inputs are copied in list order, one ProPlayerInputCmd per recorded command.
            foreach (var playerInput in simCtx.PlayerInputCmdList)
            {
                ProPlayerInputCmd input = new ProPlayerInputCmd();
                input.SrcActor = (uint)playerInput.SrcActor;
                input.Param = (int)playerInput.Param;        
                input.InputTime = playerInput.InputTime;
                // The command type travels as the enum's name string, not its number.
                input.CmdType = playerInput.CmdType.ToString();
                // Grid index and location are copied into fresh ProVector2D objects, one per
                // input.
                input.DestGridIndex = new ProVector2D();
                input.DestGridIndex.X = playerInput.DestGridIndex.X;
                input.DestGridIndex.Y = playerInput.DestGridIndex.Y;
                input.DestLocation = new ProVector2D();
                input.DestLocation.X = playerInput.DestLocation.X;
                input.DestLocation.Y = playerInput.DestLocation.Y;

                msg.SimCtx.PlayerInput.Add(input);
            }

            bool sendSuccess = _serverConnection.SendMessage(msg);
            if (!sendSuccess)
            {
                Debug.LogError("PlayerContext SendMessage PVECommonFightResultVerifyReq fail");
            }
        }

        /// <summary>
        /// Asks for the star chest at boxIndex; the index goes out as StarBonusIndex and the reply
        /// arrives in OnInstanceChestRewardAck.
        /// </summary>
        public void OnInstanceChestRewardReq(int pveInstanceId, int difficulty, int boxIndex)
        {
            InstanceChestRewardReq msg = new InstanceChestRewardReq();
            msg.InstanceId = pveInstanceId;
            msg.InstanceDifficulty = (uint)difficulty;
            msg.StarBonusIndex = (uint)boxIndex;

            bool sendSuccess = _serverConnection.SendMessage(msg);
            if (!sendSuccess)
            {
                Debug.LogError("PlayerContext SendMessage InstanceChestRewardReq fail");
            }
        }

        /// <summary>
        /// Stores the target before sending so the ack handler can find the level again.
        /// </summary>
        public void OnInstanceChallengeRefreshReq(int instanceId, uint difficulty, int levelId)
        {
            // Maps the numeric difficulty to the enum name that GetDifficultInfo expects: the Easy
            // value gives the Easy name, the Hard value gives the Hard name, and any other value,
            // including unknown ones, gives the Hell name.
            _currRefreshDifficulty = difficulty == (int)InstanceDifficultType.InstanceDifficultType_Easy ? InstanceDifficultType.InstanceDifficultType_Easy.ToString()
                : (difficulty == (int)InstanceDifficultType.InstanceDifficultType_Hard ? InstanceDifficultType.InstanceDifficultType_Hard.ToString() : InstanceDifficultType.InstanceDifficultType_Hell.ToString());
            _currRefreshInstanceId = instanceId;
            _currRefreshLevelId = levelId;

            InstanceChallengeRefreshReq msg = new InstanceChallengeRefreshReq();
            msg.InstanceDifficulty = difficulty;
            msg.InstanceId = instanceId;
            msg.LevelId = levelId;

            bool sendSuccess = _serverConnection.SendMessage(msg);
            if (!sendSuccess)
            {
                Debug.LogError("PlayerContext SendMessage InstanceChallengeRefreshReq fail");
            }
        }

        /// <summary>
        /// Records the sweep target and sends the request; OnInstanceSweepAck reads these fields
        /// back when the reply arrives.
        /// </summary>
        public void OnInstanceSweepReq(int instanceId, uint difficulty, int levelId, uint sweepNum)
        {
            // Same number-to-name mapping as the refresh request, with any value that is neither
            // Easy nor Hard treated as Hell.
            _currSweepDifficulty = difficulty == (int)InstanceDifficultType.InstanceDifficultType_Easy ? InstanceDifficultType.InstanceDifficultType_Easy.ToString()
                : (difficulty == (int)InstanceDifficultType.InstanceDifficultType_Hard ? InstanceDifficultType.InstanceDifficultType_Hard.ToString() : InstanceDifficultType.InstanceDifficultType_Hell.ToString());
            _currSweepInstanceId = instanceId;
            _currSweepLevelId = levelId;

            InstanceSweepReq msg = new InstanceSweepReq();
            msg.InstanceDifficulty = difficulty;
            msg.InstanceId = instanceId;
            msg.LevelId = levelId;
            // The requested number of sweeps goes out unchanged; the resulting clear count comes
            // back in the ack.
            msg.SweepCount = sweepNum;

            bool sendSuccess = _serverConnection.SendMessage(msg);
            if (!sendSuccess)
            {
                Debug.LogError("PlayerContext SendMessage InstanceSweepReq fail");
            }
        }

        /// <summary>
        /// Builds a guild fight verify request from the instance id, level id and simulation
        /// context; unlike the common fight, no current-fight fields are recorded here.
        /// </summary>
        public void OnPVEGuildInstanceFightResultVerifyReq(
              int instanceId
            , int levelId
            , PveBattleSimCtx simCtx)
        {
            PVEGuildInstanceFightResultVerifyReq req = new PVEGuildInstanceFightResultVerifyReq();
            req.GuildInstanceId = instanceId;
            req.LevelId = levelId;
            req.RandomSeed = simCtx.RandomSeed;
            req.SimCtx = new ProPveBattleSimCtx();
            // WinTeam is copied as the result, so the server receives which side won alongside the
            // inputs.
            req.SimCtx.Result = simCtx.WinTeam;

            foreach (var playerInput in simCtx.PlayerInputCmdList)
            {
                ProPlayerInputCmd input = new ProPlayerInputCmd();
                input.SrcActor = (uint)playerInput.SrcActor;
                input.Param = (int)playerInput.Param;
                input.InputTime = playerInput.InputTime;
                input.CmdType = playerInput.CmdType.ToString();
                input.DestGridIndex = new ProVector2D();
                input.DestGridIndex.X = playerInput.DestGridIndex.X;
                input.DestGridIndex.Y = playerInput.DestGridIndex.Y;
                input.DestLocation = new ProVector2D();
                input.DestLocation.X = playerInput.DestLocation.X;
                input.DestLocation.Y = playerInput.DestLocation.Y;

                req.SimCtx.PlayerInput.Add(input);
            }

            bool sendSuccess = _serverConnection.SendMessage(req);
            if (!sendSuccess)
            {
                Debug.LogError("PlayerContext SendMessage PVEGuildInstanceFightResultVerifyReq fail");
            }
        }
        #endregion

        #region 副本相关
        /// <summary>
        /// 填充道具掉落信息数据
        /// </summary>
        protected void FillInstanceDropInfoData()
        {
            // Walks every configured instance, each of its difficulties by list position, and each
            // level in SortLevelList order, adding one entry per drop to the map for the item's
            // type. The dictionaries are not cleared here, so each call appends to what they
            // already hold.
            foreach (var pveInstanceInfo in
                LogicDataHelper.ConfigDataLoader.GetPveInstanceInfoMap())
            {
                // The loop index i is stored as difficultyId, so it is the position in
                // InstanceDifficultList, not the InstanceDifficultType value.
                for (int i = 0; i < pveInstanceInfo.Value.InstanceDifficultList.Count; i++)
                {
                    ConfPveLevelListInfo levelListInfo =
                        LogicDataHelper.ConfigDataLoader.GetPveLevelListInfo(pveInstanceInfo.Value.InstanceDifficultList[i]);
                    foreach (int levelId in levelListInfo.SortLevelList)
                    {
                        ConfPveLevelInfo levelInfo = LogicDataHelper.ConfigDataLoader.GetPveLevelInfo(levelId);
                        // Normal drops come first; an item listed in both the normal and boss
                        // lists of a level gets two entries for that level.
                        foreach (PveLevelInfoItemDropList item in levelInfo.ItemDropList)
                        {
                            // Seven item types are indexed, each into its own dictionary; any
                            // other type falls to default and is ignored.
                            switch (item.Type)
                            {
                                case ItemType.ItemType_KongfuCard:
                                    // A list is created the first time an item id is seen and
                                    // reused for every later level that drops it.
                                    if (!CardDropDict.ContainsKey(item.Id))
                                    {
                                        CardDropDict.Add(item.Id, new List<FragmentDropInfo>());
                                    }
                                    FragmentDropInfo frag = new FragmentDropInfo();
                                    frag.difficultyId = i;
                                    frag.ItemId = item.Id;
                                    frag.ItemType = item.Type;
                                    frag.PveInstanceId = pveInstanceInfo.Value.InstanceId;
                                    frag.PveLevelId = levelId;
                                    CardDropDict[item.Id].Add(frag);
                                    break;
                                case ItemType.ItemType_KongfuCardFragment:
                                    if (!CardFragmentDropDict.ContainsKey(item.Id))
                                    {
                                        CardFragmentDropDict.Add(item.Id, new List<FragmentDropInfo>());
                                    }
                                    FragmentDropInfo fragCard = new FragmentDropInfo();
                                    fragCard.difficultyId = i;
                                    fragCard.ItemId = item.Id;
                                    fragCard.ItemType = item.Type;
                                    fragCard.PveInstanceId = pveInstanceInfo.Value.InstanceId;
                                    fragCard.PveLevelId = levelId;
                                    CardFragmentDropDict[item.Id].Add(fragCard);
                                    break;
                                case ItemType.ItemType_KongfuEquip:
                                    if (!EquipDropDict.ContainsKey(item.Id))
                                    {
                                        EquipDropDict.Add(item.Id, new List<FragmentDropInfo>());
                                    }
                                    FragmentDropInfo frag5 = new FragmentDropInfo();
                                    frag5.difficultyId = i;
                                    frag5.ItemId = item.Id;
                                    frag5.ItemType = item.Type;
                                    frag5.PveInstanceId = pveInstanceInfo.Value.InstanceId;
                                    frag5.PveLevelId = levelId;
                                    EquipDropDict[item.Id].Add(frag5);
                                    break;
                                case ItemType.ItemType_KongfuEquipFragment:
                                    if (!EquipFragmentDropDict.ContainsKey(item.Id))
                                    {
                                        EquipFragmentDropDict.Add(item.Id, new List<FragmentDropInfo>());
                                    }
                                    FragmentDropInfo frag6 = new FragmentDropInfo();
                                    frag6.difficultyId = i;
                                    frag6.ItemId = item.Id;
                                    frag6.ItemType = item.Type;
                                    frag6.PveInstanceId = pveInstanceInfo.Value.InstanceId;
                                    frag6.PveLevelId = levelId;
                                    EquipFragmentDropDict[item.Id].Add(frag6);
                                    break;
                                case ItemType.ItemType_KongfuBook:
                                    if (!KongfuDropDict.ContainsKey(item.Id))
                                    {
                                        KongfuDropDict.Add(item.Id, new List<FragmentDropInfo>());
                                    }
                                    FragmentDropInfo frag1 = new FragmentDropInfo();
                                    frag1.difficultyId = i;
                                    frag1.ItemId = item.Id;
                                    frag1.ItemType = item.Type;
                                    frag1.PveInstanceId = pveInstanceInfo.Value.InstanceId;
                                    frag1.PveLevelId = levelId;
                                    KongfuDropDict[item.Id].Add(frag1);
                                    break;
                                case ItemType.ItemType_KongfuBookFragment:
                                    if (!KongfuFragmentDropDict.ContainsKey(item.Id))
                                    {
                                        KongfuFragmentDropDict.Add(item.Id, new List<FragmentDropInfo>());
                                    }
                                    FragmentDropInfo frag2 = new FragmentDropInfo();
                                    frag2.difficultyId = i;
                                    frag2.ItemId = item.Id;
                                    frag2.ItemType = item.Type;
                                    frag2.PveInstanceId = pveInstanceInfo.Value.InstanceId;
                                    frag2.PveLevelId = levelId;
                                    KongfuFragmentDropDict[item.Id].Add(frag2);
                                    break;
                                case ItemType.ItemType_ConsumableItem:
                                    if (!ItemDropDict.ContainsKey(item.Id))
                                    {
                                        ItemDropDict.Add(item.Id, new List<FragmentDropInfo>());
                                    }
                                    FragmentDropInfo frag3 = new FragmentDropInfo();
                                    frag3.difficultyId = i;
                                    frag3.ItemId = item.Id;
                                    frag3.ItemType = item.Type;
                                    frag3.PveInstanceId = pveInstanceInfo.Value.InstanceId;
                                    frag3.PveLevelId = levelId;
                                    ItemDropDict[item.Id].Add(frag3);
                                    break;
                                default:
                                    break;
                            }
                        }

                        // Boss drops are indexed into the same dictionaries with the same fields,
                        // so a caller cannot tell a boss drop from a normal one by the entry
                        // alone.
                        foreach (PveLevelInfoBossItemDropList item in levelInfo.BossItemDropList)
                        {
                            switch (item.Type)
                            {
                                case ItemType.ItemType_KongfuCard:
                                    if (!CardDropDict.ContainsKey(item.Id))
                                    {
                                        CardDropDict.Add(item.Id, new List<FragmentDropInfo>());
                                    }
                                    FragmentDropInfo frag = new FragmentDropInfo();
                                    frag.difficultyId = i;
                                    frag.ItemId = item.Id;
                                    frag.ItemType = item.Type;
                                    frag.PveInstanceId = pveInstanceInfo.Value.InstanceId;
                                    frag.PveLevelId = levelId;
                                    CardDropDict[item.Id].Add(frag);
                                    break;
                                case ItemType.ItemType_KongfuCardFragment:
                                    if (!CardFragmentDropDict.ContainsKey(item.Id))
                                    {
                                        CardFragmentDropDict.Add(item.Id, new List<FragmentDropInfo>());
                                    }
                                    FragmentDropInfo fragCard = new FragmentDropInfo();
                                    fragCard.difficultyId = i;
                                    fragCard.ItemId = item.Id;
                                    fragCard.ItemType = item.Type;
                                    fragCard.PveInstanceId = pveInstanceInfo.Value.InstanceId;
                                    fragCard.PveLevelId = levelId;
                                    CardFragmentDropDict[item.Id].Add(fragCard);
                                    break;
                                case ItemType.ItemType_KongfuEquip:
                                    if (!EquipDropDict.ContainsKey(item.Id))
                                    {
                                        EquipDropDict.Add(item.Id, new List<FragmentDropInfo>());
                                    }
                                    FragmentDropInfo frag5 = new FragmentDropInfo();
                                    frag5.difficultyId = i;
                                    frag5.ItemId = item.Id;
                                    frag5.ItemType = item.Type;
                                    frag5.PveInstanceId = pveInstanceInfo.Value.InstanceId;
                                    frag5.PveLevelId = levelId;
                                    EquipDropDict[item.Id].Add(frag5);
                                    break;
                                case ItemType.ItemType_KongfuEquipFragment:
                                    if (!EquipFragmentDropDict.ContainsKey(item.Id))
                                    {
                                        EquipFragmentDropDict.Add(item.Id, new List<FragmentDropInfo>());
                                    }
                                    FragmentDropInfo frag6 = new FragmentDropInfo();
                                    frag6.difficultyId = i;
                                    frag6.ItemId = item.Id;
                                    frag6.ItemType = item.Type;
                                    frag6.PveInstanceId = pveInstanceInfo.Value.InstanceId;
                                    frag6.PveLevelId = levelId;
                                    EquipFragmentDropDict[item.Id].Add(frag6);
                                    break;
                                case ItemType.ItemType_KongfuBook:
                                    if (!KongfuDropDict.ContainsKey(item.Id))
                                    {
                                        KongfuDropDict.Add(item.Id, new List<FragmentDropInfo>());
                                    }
                                    FragmentDropInfo frag1 = new FragmentDropInfo();
                                    frag1.difficultyId = i;
                                    frag1.ItemId = item.Id;
                                    frag1.ItemType = item.Type;
                                    frag1.PveInstanceId = pveInstanceInfo.Value.InstanceId;
                                    frag1.PveLevelId = levelId;
                                    KongfuDropDict[item.Id].Add(frag1);
                                    break;
                                case ItemType.ItemType_KongfuBookFragment:
                                    if (!KongfuFragmentDropDict.ContainsKey(item.Id))
                                    {
                                        KongfuFragmentDropDict.Add(item.Id, new List<FragmentDropInfo>());
                                    }
                                    FragmentDropInfo frag2 = new FragmentDropInfo();
                                    frag2.difficultyId = i;
                                    frag2.ItemId = item.Id;
                                    frag2.ItemType = item.Type;
                                    frag2.PveInstanceId = pveInstanceInfo.Value.InstanceId;
                                    frag2.PveLevelId = levelId;
                                    KongfuFragmentDropDict[item.Id].Add(frag2);
                                    break;
                                case ItemType.ItemType_ConsumableItem:
                                    if (!ItemDropDict.ContainsKey(item.Id))
                                    {
                                        ItemDropDict.Add(item.Id, new List<FragmentDropInfo>());
                                    }
                                    FragmentDropInfo frag3 = new FragmentDropInfo();
                                    frag3.difficultyId = i;
                                    frag3.ItemId = item.Id;
                                    frag3.ItemType = item.Type;
                                    frag3.PveInstanceId = pveInstanceInfo.Value.InstanceId;
                                    frag3.PveLevelId = levelId;
                                    ItemDropDict[item.Id].Add(frag3);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// byId获取
        /// </summary>
        public ClientPveInstanceInfo GetInstanceInfoById(int instanceId)
        {
            // Returns null for an id with no client record, which callers must check before use.
            if (clientInstanceDict.ContainsKey(instanceId))
            {
                return clientInstanceDict[instanceId];
            }

            return null;
        }


	    /// <summary>
	    /// Finds the instance that this one unlocks by scanning the config map for an entry whose
	    /// UnlockInstanceId equals instanceId.
	    /// </summary>
	    public ClientPveInstanceInfo GetNextInstanceInfo(int instanceId)
	    {
         var next = LogicDataHelper.ConfigDataLoader.GetPveInstanceInfoMap();
		 foreach (var i in next)
         {
			   if(i.Value.UnlockInstanceId == instanceId)
               {
                     ClientPveInstanceInfo instanceInfo = null;

                    // A config match with no client record is skipped and the scan continues, so
                    // null comes back only when no match has client data.
                    if (clientInstanceDict.TryGetValue(i.Value.InstanceId, out instanceInfo))
                    {
                       return instanceInfo;
                    }
               }
         }
		 return null;
	    }
        /// <summary>
        /// 获取等级刷新次数
        /// </summary>
        public int GetPveLevelReleaseRefreshCount(int instanceId, InstanceDifficultType difficulty, int levelId)
        {
            // No null checks follow, so the instance, difficulty and level must all exist in the
            // client data.
            ClientPveInstanceInfo instanceInfo = GameClient.instance.playerContext.GetInstanceInfoById(instanceId);
            ClientPveInstanceDifficultInfo difficultInfo = instanceInfo.GetDifficultInfo(difficulty.ToString());
            ClientPveLevelInfo levelInfo = difficultInfo.GetLevelById(levelId);

            ConfVIPPrivilege privilege = LogicDataHelper.ConfigDataLoader.GetVIPPrivilege(VIPLevel);

            // Example: a VIP allowance of 3 with 1 used returns 2; with 5 used the guard returns 0
            // instead of a negative value.
            return (int)(privilege.InstanceChallengeRefreshCount > levelInfo.RefreshCountToday ? privilege.InstanceChallengeRefreshCount - levelInfo.RefreshCountToday : 0);
        }

        /// <summary>
        /// 获取某层的刷新价格
        /// </summary>
        public int GetPveLevelRefreshCost(int instanceId, InstanceDifficultType difficulty, int levelId)
        {
            ClientPveInstanceInfo instanceInfo = GameClient.instance.playerContext.GetInstanceInfoById(instanceId);
            ClientPveInstanceDifficultInfo difficultInfo = instanceInfo.GetDifficultInfo(difficulty.ToString());
            ClientPveLevelInfo levelInfo = difficultInfo.GetLevelById(levelId);

            ConfVIPPrivilege privilege = LogicDataHelper.ConfigDataLoader.GetVIPPrivilege(VIPLevel);

            // The price list is indexed by refreshes already used today: with 0 used the first
            // price applies, with 1 used the second; RefreshCountToday must stay below the list's
            // length.
            return privilege.InstanceChallengeRefreshCost[(int)levelInfo.RefreshCountToday];
        }

        /// <summary>
        /// 获取最后一个未挑战的副本及其难度和层数信息
        /// </summary>
        public void GetLastUnFinishedLevelInfo(int pveInstanceId, out ClientPveInstanceDifficultInfo difficultInfo, out ClientPveLevelInfo levelInfo)
        {
            // Difficulties are checked in DifficultList order and levels in LevelList order, so
            // the first match wins.
            ClientPveInstanceInfo instanceInfo = GetInstanceInfoById(pveInstanceId);

            if (instanceInfo == null)
            {
                difficultInfo = null;
                levelInfo = null;

                return;
            }

            foreach (var difficultItem in instanceInfo.DifficultList)
            {
                foreach (var levelItem in difficultItem.LevelList)
                {
                    // An open level that has not been cleared is the usual answer.
                    if (!levelItem.IsCompleted && !levelItem.IsLock)
                    {
                        difficultInfo = difficultItem;
                        levelInfo = levelItem;

                        return;
                    }
                    else if (levelItem.IsCompleted 
                        && difficultItem.GetNextLevelById(levelItem.LevelId) == null 
                        && difficultItem.diffcultType == InstanceDifficultType.InstanceDifficultType_Easy
                        && (instanceInfo.DifficultHardInfo == null || !instanceInfo.DifficultHardInfo.LevelList[0].IsCompleted))
                    {
                        difficultInfo = difficultItem;
                        levelInfo = levelItem;

                        return;
                    }
                }
            }

            // Both outputs are null when every open level is cleared and the Easy fallback does
            // not apply.
            difficultInfo = null;
            levelInfo = null;
        }

        /// <summary>
        /// 获取玩家最后一个打过的副本信息
        /// </summary>
        public ClientPveInstanceInfo GetLastFinishedInstanceInfo()
        {
            // Fills a new list in the order GetSortedClientInstanceList gives and looks for the
            // boundary between completed and uncompleted instances.
            List<ClientPveInstanceInfo> clientPveInstanceList = new List<ClientPveInstanceInfo>();
            GetSortedClientInstanceList(clientPveInstanceList);

            for (int i = 0; i < clientPveInstanceList.Count; ++i)
            {
                ClientPveInstanceInfo instanceInfo = clientPveInstanceList[i];

                if (i < clientPveInstanceList.Count - 1)
                {
                    ClientPveInstanceInfo nextInstance = clientPveInstanceList[i + 1];

                    // Returns the first completed instance whose successor is not completed.
                    // Example: flags T, T, F, F return the second instance; flags F, T, F return
                    // the second as well.
                    if (instanceInfo.IsCompleted && !nextInstance.IsCompleted)
                    {
                        return instanceInfo;
                    }
                }
                else
                {
                    // When every instance up to the last is completed, the last one is returned;
                    // null means none met either rule.
                    if (instanceInfo.IsCompleted)
                    {
                        return instanceInfo;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 保存副本的ID
        /// </summary>
        public void SaveNextUnlockInstanceInfo(int instanceId)
        {
            // The same key is read and deleted by the two methods below.
            PlayerPrefs.SetInt("NeedUnlockEffectPveInstanceId", instanceId);
        }

        /// <summary>
        /// 读取需要开启动画的instanceId
        /// </summary>
        public int ReadNextUnlockInstanceInfo()
        {
            // Returns -1 when no id has been saved.
            return PlayerPrefs.GetInt("NeedUnlockEffectPveInstanceId", -1);
        }

        /// <summary>
        /// 删除保存的副本ID 
        /// </summary>
        public void DeleteNextUnlockInstanceInfo()
        {
            PlayerPrefs.DeleteKey("NeedUnlockEffectPveInstanceId");
        }

        #endregion

        #region 副本相关属性
        /// <summary>
        /// 当前关卡Id
        /// </summary>
        public int currInstanceId
        {
            // Set only by OnPveInstanceLevelStart; read by the result ack to locate the level.
            get;
            private set;
        }
        
        /// <summary>
        /// 当前关卡难度
        /// </summary>
        public InstanceDifficultType currInstanceDifficulty
        {
            // Converted to its name string when passed to GetDifficultInfo.
            get;
            private set;
        }

        /// <summary>
        /// 当前关卡层数
        /// </summary>
        public int currInstanceLevelId
        {
            // Holds a level id, compared with LevelId values, not an index into LevelList.
            get;
            private set;
        }
        #endregion


        #endregion

        #region 背包相关
        #region network msg
        #region ntf
        /// <summary>
        /// Applies an item notification to clientItemDict according to its update type, then stamps
        /// the time of the last change.
        /// </summary>
        private void OnItemUpdateNtf(ItemUpdateNtf itemUpdateNtf)
        {
            switch (itemUpdateNtf.Type)
            {
                case (int)UpdateType.ItemUpdateAll:
                    {
                        // A full update discards all previous items and rebuilds the dictionary;
                        // ids in the list must be unique, since Dictionary.Add throws on a
                        // repeated key.
                        clientItemDict.Clear();
                        foreach (ProItemInfo item in itemUpdateNtf.ItemList)
                        {
                            clientItemDict.Add(item.ItemId, new ClientItemInfo(item.ItemId, item.ItemNum));
                        }
                    }
                    break;
                case (int)UpdateType.ItemUpdateRemove:
                    {
                        //remove item
                        foreach (ProItemInfo item in itemUpdateNtf.ItemList)
                        {
                            // Ids not in the bag are ignored.
                            if (clientItemDict.ContainsKey(item.ItemId))
                            {
                                // The entry is removed once the removed amount reaches or exceeds
                                // what is held. Example: holding 5 and removing 3 leaves 2;
                                // removing 5 or 7 deletes the entry, so Count never goes below
                                // zero.
                                if (clientItemDict[item.ItemId].Count > item.ItemNum)
                                {
                                    clientItemDict[item.ItemId].Count -= item.ItemNum;
                                }
                                else
                                {
                                    clientItemDict.Remove(item.ItemId);
                                }
                            }
                        }
                    }
                    break;
                case (int)UpdateType.ItemUpdateAdd:
                    {
                        foreach (ProItemInfo item in itemUpdateNtf.ItemList)
                        {
                            // An id already held grows by the added amount; a new id gets a fresh
                            // ClientItemInfo.
                            if (clientItemDict.ContainsKey(item.ItemId))
                            {
                                clientItemDict[item.ItemId].Count += item.ItemNum;
                            }
                            else
                            {
                                clientItemDict.Add(item.ItemId, new ClientItemInfo(item.ItemId, item.ItemNum));
                            }
                        }
                    }
                    break;
                default:
                    break;
            }

            // Local clock time, updated for every notification, including an unknown update type
            // that changed nothing.
            lastItemListUpdateTime = DateTime.Now;
        }
        #endregion

        #region req
        /// <summary>
        /// Forwards the use result to listeners; the bag itself changes through OnItemUpdateNtf.
        /// </summary>
        private void OnItemUseAck(ItemUseAck itemUseAck)
        {
            if (EventOnItemUseAck != null)
            {
                EventOnItemUseAck(itemUseAck);
            }
        }

        private void OnGalleryInfoAck(GalleryInfoAck ack)
        {
            if (EventOnGalleryInfoAck != null)
            {
                EventOnGalleryInfoAck(ack);
            }
        }
        
        /// <summary>
        /// The count is cast to uint, and index goes out as SelectIndex, defaulting to 0.
        /// </summary>
        public void OnItemUseReq(int itemId, int count, int index = 0)
        {
            ItemUseReq itemUseReq = new ItemUseReq();
            itemUseReq.ItemId = itemId;
            itemUseReq.ItemNum = (uint)count;
            itemUseReq.SelectIndex = (uint)index;
            bool sendSuccess = _serverConnection.SendMessage(itemUseReq);
            if (!sendSuccess)
            {
                Debug.LogError("PlayerContext SendMessage OnItemUseReq fail");
            }
        }   
        #endregion
        #endregion

        /// <summary>
        /// 通过道具类型 寻找数量
        /// </summary>
        public uint GetCountByTypeId(ItemType type, int itemId)
        {
            uint count = 0;
            switch (type)
            {
                case ItemType.ItemType_ConsumableItem:
                    //金钱和体力计算在人物信息里
                    count = GetItemCountById(itemId);
                    break;
                // The four equipment and book types share one lookup through
                // GetUnEquipedKongfuCountById, with null as its second argument.
                case ItemType.ItemType_KongfuEquip:
                case ItemType.ItemType_KongfuEquipFragment:
                case ItemType.ItemType_KongfuBook:
                case ItemType.ItemType_KongfuBookFragment:
                    //武学的显示数量应出去 穿戴的 翻阅如何完整查看详情
                    count = (uint)GetUnEquipedKongfuCountById(itemId, null);
                    break;

                default:
                    break;
            }

            return count;
        }


        /// <summary>
        /// 通道具id 寻找 道具数量
        /// </summary>
        public uint GetItemCountById(int itemId)
        {
            if (clientItemDict.ContainsKey(itemId))
            {
                return clientItemDict[itemId].Count;
            }

            return 0;
        }
        /// <summary>
        /// 统计碎片
        /// </summary>
        public int GetFragmentCount(ItemType type, int id)
        {
            int num = 0;
            switch (type)
            {
                case ItemType.ItemType_KongfuEquipFragment:
                    num = GetEquipFragmentCount(id);
                    break;
                case ItemType.ItemType_KongfuBookFragment:
                    num = GetKongfuFragmentCount(id);
                    break;
                case ItemType.ItemType_KongfuCardFragment:
                    num = GetCardFragmentCount(id);
                    break;

                default:
                    break;
            }

            return num;
        }

        /// <summary>
        /// 通过id寻找itemInfo
        /// </summary>
        public ClientItemInfo GetItemInfoById(int itemId)
        {
            if (clientItemDict.ContainsKey(itemId))
            {
                return clientItemDict[itemId];
            }

            return null;
        }
       

        #endregion
    }
}
