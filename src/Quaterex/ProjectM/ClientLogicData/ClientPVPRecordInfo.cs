/*
 * Wraps one PVP record summary and reads it from the player's side. SelfTeamId 0 or 2 puts the
 * player on team 0, and any other value puts them on team 1. That side decides whose name, level
 * and leader card belong to the enemy, and how Result maps to a win. PVPFightType 1 carries a rank
 * change in RecordParam, type 2 carries rob data in RecordParam, RecordParam2 and RecordParam3,
 * and the rob getters throw for any other type.
 */
using System;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.LogicData;

namespace Quaterex.ProjectM.ClientLogicData
{
    public class ClientPVPRecordInfo
    {
        public ClientPVPRecordInfo(ProPVPRecordListBriefInfo info)
        {
            _info = info;
        }

        public ulong GetPVPRecordInstanceId()
        {
            return _info.InstanceId;
        }

        public long GetFightTime()
        {
            return _info.FightTime;
        }

        /// <summary>
        /// Result 0 is a win for team 0 and a nonzero Result is a win for team 1. For example,
        /// SelfTeamId 2 with Result 0 returns true.
        /// </summary>
        public bool GetPVPRecordFightResult()
        {
            if (_info.Result ==0)
            {
                return _info.SelfTeamId == 0 || _info.SelfTeamId == 2 ? true : false;
            }
            else
            {
                return _info.SelfTeamId == 1 ? true : false;
            }
        }

        public string GetPVPRecordEnemyName()
        {
            string retVal;
            if (_info.SelfTeamId == 0 || _info.SelfTeamId == 2)
            {
                retVal = _info.PlayerName1;
            }
            else
            {
                retVal = _info.PlayerName0;
            }
            return retVal;
        }

        public uint GetPVPRecordEnemyLevel()
        {
            uint retVal;
            if (_info.SelfTeamId == 0 || _info.SelfTeamId == 2)
            {
                retVal = _info.PlayerLevel1;
            }
            else
            {
                retVal = _info.PlayerLevel0;
            }
            return retVal;
        }

        /// <summary>
        /// FightTime is read as DateTime ticks and compared with local time. Under 30 days, the
        /// text joins the nonzero day, hour and minute parts, so 1 day 0 hours 5 minutes shows only
        /// days and minutes. When all three are 0, it shows the under-a-minute text. From 30 days
        /// on, it shows a fixed 30-days text.
        /// </summary>
        public string GetPVPRecordFightTime()
        {
            var curTime = DateTime.Now;
            var fightTime = new DateTime(_info.FightTime);
            var timeSpan = curTime - fightTime;
            string retVal = string.Empty;
            if (timeSpan.Days >= 30)
            {
                retVal = "30天前";
            }
            else
            {
                retVal += timeSpan.Days > 0 ? string.Format("{0}天", timeSpan.Days.ToString()) : string.Empty;
                retVal += timeSpan.Hours > 0 ? string.Format("{0}小时", timeSpan.Hours.ToString()) : string.Empty;
                retVal += timeSpan.Minutes > 0 ? string.Format("{0}分钟", timeSpan.Minutes.ToString()) : string.Empty;
                if (retVal == string.Empty)
                {
                    retVal += "少于1分钟";
                }
                retVal += "前";
            }

            return retVal;
        }

        /// <summary>
        /// Only type 1 records have a rank change; all other types report 0.
        /// </summary>
        public int GetPVPRecordRankChange()
        {
            switch (_info.PVPFightType)
            {
                case 1:
                    return _info.RecordParam;
                default:
                    return 0;
            }
        }

        public int GetRobKongfuId()
        {
            switch (_info.PVPFightType)
            {
                default:
                    throw new ProjectMException("Can not get kongfu id wen record.PVPFightType is Arena");
                case 2:
                    return _info.RecordParam;
            }
        }

        /// <summary>
        /// RecordParam2 is read from team 1's view: 0 returns true when SelfTeamId is 1, and 1
        /// returns true for any other SelfTeamId.
        /// </summary>
        public bool GetKongfuRobResult()
        {
            switch (_info.PVPFightType)
            {
                default:
                    throw new ProjectMException("Can not get kongfu rob result when record.PVPFightType is Arena");
                case 2:
                    if (_info.SelfTeamId == 1)
                    {
                        return _info.RecordParam2 == 0;
                    }
                    else
                    {
                        return _info.RecordParam2 == 1;
                    }
            }
        }

        public int GetRobKongfuFragmentIndex()
        {
            switch (_info.PVPFightType)
            {
                default:
                    throw new ProjectMException("Can not get kongfu fragment index when record.PVPFightType is Arena");
                case 2:
                    return _info.RecordParam3;
            }
        }

        public int GetPVPRecordEnemyTeamLeaderCardId()
        {
            if (_info.SelfTeamId == 0 || _info.SelfTeamId == 2)
            {
                return _info.Team1LeaderCardId;
            }
            else
            {
                return _info.Team0LeaderCardId;
            }
        }

        public int GetPVPRecordSelfTeamIndex()
        {
            return _info.SelfTeamId;
        }

        private ProPVPRecordListBriefInfo _info;
    }
}
