// Stand-in for the game server: the main scene's requests: rename, strength and energy refills, buying
// coins, daily tasks and their bonus boxes, sign-in, the user guide's steps.
using System.Collections.Generic;
using System.Linq;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;

namespace GameServerStub
{
    public partial class GameServer
    {
        /// <summary>The longest name the server takes: room for the longest the random-name table draws (17).</summary>
        private const int MaxNameLength = 18;

        private IEnumerable<object> Answer(PlayerNameChangeReq req)
        {
            var ack = new PlayerNameChangeAck();
            int scrollId = Data.GetConfigableConst(ConfigableConstId.CONFIG_CONSTANTS_ID_74).Value;
            ItemUpdateNtf used = null;
            if (string.IsNullOrWhiteSpace(req.Name) || !Data.NameCharacterValidCheck(req.Name))
                ack.Result = (int)ConfPlayerNameChangeResult.CONFIG_PLAYER_NAME_CHANGE_RESULT_ILLEGAL;
            else if (req.Name.Length > MaxNameLength)
                ack.Result = (int)ConfPlayerNameChangeResult.CONFIG_PLAYER_NAME_CHANGE_RESULT_TOO_LONG;
            else if (req.Name == Info.Name)
                ack.Result = (int)ConfPlayerNameChangeResult.CONFIG_PLAYER_NAME_CHANGE_RESULT_SAMENAME;
            else if (req.NeedItem && (used = TakeItem(scrollId, 1)) == null)
                ack.Result = (int)ConfPlayerNameChangeResult.CONFIG_PLAYER_NAME_CHANGE_RESULT_COST;
            else
                Info.Name = ack.NewName = req.Name;
            if (used != null)
                yield return used;
            yield return ack;
        }

        private IEnumerable<object> Answer(StrengthEnergySupplementReq req)
        {
            ConfVIPPrivilege vip = Data.GetVIPPrivilege(Info.VIPLevel);
            if (req.BuyStrength && _state.StrengthSupplementCount < vip.StrengthSupplementCount
                && PayGold(Data.GetStrengthEnergySupplement(_state.StrengthSupplementCount + 1).StrengthSupplementCost))
            {
                _state.StrengthSupplementCount++;
                Info.Strength += Data.GetConfigableConst(ConfigableConstId.CONFIG_CONSTANTS_ID_77).Value;
            }
            if (req.BuyEnergy && _state.EnergySupplementCount < vip.EnergySupplementCount
                && PayGold(Data.GetStrengthEnergySupplement(_state.EnergySupplementCount + 1).EnergySupplementCost))
            {
                _state.EnergySupplementCount++;
                Info.Energy += Data.GetConfigableConst(ConfigableConstId.CONFIG_CONSTANTS_ID_78).Value;
            }
            return new object[] { Money(), StrengthEnergy(), new StrengthEnergySupplementAck() };
        }

        private IEnumerable<object> Answer(GameMoneySupplementReq req)
        {
            var ack = new GameMoneySupplementAck { GameMoneySupplementCount = Info.GameMoneySupplementCount };
            if (Info.GameMoneySupplementCount >= Data.GetVIPPrivilege(Info.VIPLevel).GameMoneySupplementCount)
            {
                ack.Result = (int)ProGameMoneySupplementResult.NumLimit;
                return new object[] { ack };
            }
            ConfGameMoneySupplement tier = Data.GetGameMoneySupplement(Info.GameMoneySupplementCount + 1);
            if (!PayGold(tier.SupplementCost))
            {
                ack.Result = (int)ProGameMoneySupplementResult.NoMoney;
                return new object[] { ack };
            }
            Info.GameMoney += tier.GameMoneyGet;
            ack.GameMoneySupplementCount = ++Info.GameMoneySupplementCount;
            ack.GameMoneyGet = tier.GameMoneyGet;
            ack.CriticalTimes = 1;
            var replies = new List<object> { Money(), ack };
            replies.AddRange(CountDailyTask(DailyTaskType.DAILY_TASK_TYPE_GAME_MONEY_SUPPLEMENT));
            return replies;
        }

        /// <summary>One more of a daily task done today; the task list again if the task is kept.</summary>
        private IEnumerable<object> CountDailyTask(DailyTaskType type)
        {
            DailyTaskInfoAck tasks = _state.Get<DailyTaskInfoAck>();
            ProDailyTaskInfo task = tasks.TaskInfo.Find(t => t.Type == (int)type);
            if (task == null)
                return new object[0];
            task.CompletedNumToday++;
            return new object[] { tasks };
        }

        private IEnumerable<object> Answer(DailyTaskSingleRewardReq req)
        {
            var ack = new DailyTaskSingleRewardAck();
            ProDailyTaskInfo task = _state.Get<DailyTaskInfoAck>().TaskInfo.Find(t => t.Type == req.Type);
            ConfDailyTaskInfo conf = Data.GetDailyTaskInfo((DailyTaskType)req.Type);
            if (task == null || conf == null || task.HasRewarded || task.CompletedNumToday < conf.AchieveNum || conf.NeedLevel > Info.Level)
            {
                ack.Result = -1;
                return new object[] { ack };
            }
            task.HasRewarded = true;
            ack.TaskInfo = task;
            ack.DropItem.AddRange(conf.Reward.Select(r => new ProDropItemInfo { Id = r.Id, Num = r.Num, Type = (int)r.Type }));
            var replies = Give(ack.DropItem);
            replies.Add(ack);
            return replies;
        }

        /// <summary>
        /// A bonus box opens once as many of today's tasks as it asks for are done and rewarded, as the client
        /// counts them; BonusTaken has a bit per box taken.
        /// </summary>
        private IEnumerable<object> Answer(DailyTaskBonusBoxReq req)
        {
            DailyTaskInfoAck tasks = _state.Get<DailyTaskInfoAck>();
            var ack = new DailyTaskBonusBoxAck { BonusTaken = tasks.BonusTaken };
            ConfDailyTaskBonusBox box = Data.GetDailyTaskBonusBox(req.BoxIndex);
            int done = tasks.TaskInfo.Count(t =>
            {
                ConfDailyTaskInfo conf = Data.GetDailyTaskInfo((DailyTaskType)t.Type);
                return conf != null && conf.NeedLevel <= Info.Level && t.HasRewarded && t.CompletedNumToday >= conf.AchieveNum;
            });
            if (box == null || (tasks.BonusTaken & (1 << req.BoxIndex)) != 0 || done < box.AchieveNum)
            {
                ack.Result = -1;
                return new object[] { ack };
            }
            ack.BonusTaken = tasks.BonusTaken |= 1 << req.BoxIndex;
            var replies = Give(box.Reward.Select(r => new ProDropItemInfo { Id = r.Id, Num = r.Num, Type = (int)r.Type }));
            replies.Add(ack);
            return replies;
        }

        /// <summary>Keeps the guide step the player finished, for the next login's PlayerInfoAck.</summary>
        private IEnumerable<object> Answer(UserGuideReq req)
        {
            Info.LastUserGuideId = req.UserGuideId;
            yield return new UserGuideAck();
        }

        /// <summary>Signs in for today: one more day, that day's reward (SignInInfo), and the sign-in state again.</summary>
        private IEnumerable<object> Answer(PlayerSignInRewardReq req)
        {
            PlayerSignInfoAck signIn = _state.Get<PlayerSignInfoAck>();
            var replies = new List<object>();
            if (!signIn.HasSignInToday)
            {
                signIn.HasSignInToday = true;
                signIn.SignInfo++;
                ConfSignInInfo day = Data.GetSignInInfo(signIn.SignInfo);
                if (day != null)
                    replies.AddRange(Give(day.Reward.Select(r => new ProDropItemInfo { Id = r.Id, Num = r.Num, Type = (int)r.Type })));
            }
            replies.Add(new PlayerSignInRewardAck { SignInfo = signIn.SignInfo });
            replies.Add(signIn);
            return replies;
        }
    }
}
