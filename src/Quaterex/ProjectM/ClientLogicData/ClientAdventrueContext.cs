/*
 * Holds the client-side state of one adventure run: remaining refresh and reborn counts, current
 * level, road and event, PVE parameters, buff lists, final rewards and a bitmask of claimed level
 * bonuses. The constructor and RefreshData reset the per-run fields, while the helper members read
 * level and event config through LogicData.LogicDataHelper.ConfigDataLoader, keyed by CurrentLevel
 * or CurrentEvent.
 */
#region using

using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;

#endregion

namespace Quaterex.ProjectM.ClientLogicData
{
    public class ClientAdventrueContext
    { 
        public int RefreshCountLeftNum;
        public int RebornCountLeftNum;
        public int Honour;
        public int CurrentLevel;
        public AdventrueState State;
        public AdventrueRoadType CurrentRoadType;
        public AdventrueEventType CurrentEvent;
        public int PveLevelId;
        public int PveMonsterLevel;
        //与奖励同一类型，会和奖励合并应用的比例加成
        public List<int> PveExtraBuf = new List<int>();
        
        //全量数据
        public List<KeyValuePair<AdventrueRoadType,AdventrueEventType>> RoadEventList = new List<KeyValuePair<AdventrueRoadType,AdventrueEventType>>();
 
        //临时直接应用的效果
        public List<int> HonourBufList = new List<int>();
        public int PveDifficulty; 
        
        //最终产出奖励
        public List<ProDropItemInfo> RewardItemList = new List<ProDropItemInfo>();
        public int RewardBufId; 
        public int RewardHonour;
        
        public int FightHonour;
        
        public int FightStar;//战斗收益星级，影响非战斗收益
        
        public List<int> HonourExchangeBufList = new List<int>();//气血兑换来的buf
        
        /// <summary>
        /// Bit n set means the bonus of level n was taken; CheckHasValidBoxReward tests 1L &lt;&lt;
        /// level, so bit 0 is never read there.
        /// </summary>
        public long BonusTaken ;  //位图标记
        public ClientAdventrueContext()
        {
            RefreshCountLeftNum = 0;
            RebornCountLeftNum = 0;
            Honour = 0;
            CurrentLevel = 0;
            State = AdventrueState.AdvInit;
            CurrentEvent = AdventrueEventType.AdvInit;
            PveLevelId = 0;
            PveMonsterLevel = 0;

            //临时直接应用的效果
            PveDifficulty = 0; 
            
            //最终产出奖励
            RewardBufId = 0; 
            RewardHonour = 0;
            
            FightHonour = 0;
            // Star level starts at 1, not 0, both here and in RefreshData.
            FightStar = 1;
            BonusTaken = 0;

        }

        /// <summary>
        /// Resets a run to its initial state, but RefreshCountLeftNum, PveExtraBuf, RoadEventList
        /// and CurrentRoadType keep their values.
        /// </summary>
        public void RefreshData()
        {
            RebornCountLeftNum = 0;
            Honour = 0;
            CurrentLevel = 0;
            State = AdventrueState.AdvInit;
            CurrentEvent = AdventrueEventType.AdvInit;
            PveLevelId = 0;
            PveMonsterLevel = 0;         
            HonourBufList.Clear();
            
            PveDifficulty = 0; 
            RewardItemList.Clear();
            RewardBufId = 0; 
            RewardHonour = 0;
            
            FightHonour = 0;
            FightStar = 1;//刷新重开等，星级要复位
            HonourExchangeBufList.Clear();
            BonusTaken = 0;          
        }                

        /// <summary>
        /// Looks up the next level above CurrentLevel that is a multiple of 5: level 0 gives 5,
        /// level 5 gives 10, and level 7 gives 7 + 5 - 2 = 10.
        /// </summary>
        public ConfAdventrueLevelInfo GetNextSpecialPointInfo()
        {
          if(CurrentLevel%5==0)
          {
                 return LogicData.LogicDataHelper.ConfigDataLoader.GetAdventrueLevelInfo(CurrentLevel+5);}
            return LogicData.LogicDataHelper.ConfigDataLoader.GetAdventrueLevelInfo(CurrentLevel + 5-CurrentLevel%5);
        }
   

        /// <summary>
        /// Scans levels 1 to CurrentLevel and returns true at the first one whose config has a
        /// non-empty Content list and whose bit in BonusTaken is clear. For example, with
        /// CurrentLevel 3 and content only on level 2, BonusTaken 4 (bit 2 set) gives false.
        /// </summary>
        public bool CheckHasValidBoxReward()
        {
            for (int i = 0; i < CurrentLevel; i++)
            {
                //找到这一层有无配置
                var info = LogicData.LogicDataHelper.ConfigDataLoader.GetAdventrueLevelInfo(i+1);
                if(info == null || info.Content.Count==0)
                    continue;
                
                if (CurrentLevel >= i + 1 && (BonusTaken & (1L<<(i+1))) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looked up again from config on every read, using the integer value of CurrentEvent.
        /// </summary>
        public ConfAdventrueEventInfo CurrEventInfo
        {
            get
            {
                var info = LogicData.LogicDataHelper.ConfigDataLoader.GetAdventrueEventInfo((int)CurrentEvent);
                return info;
            }
        }
        
        /// <summary>
        /// Also fetched on every read; at CurrentLevel 0 it asks the config for level 0.
        /// </summary>
        public ConfAdventrueLevelInfo CurrLevelInfo
        {
            get
            {
                var info = LogicData.LogicDataHelper.ConfigDataLoader.GetAdventrueLevelInfo(CurrentLevel);
                return info;
            }
        }
    }
}
