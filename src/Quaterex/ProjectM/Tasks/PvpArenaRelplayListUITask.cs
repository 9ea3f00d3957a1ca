using Quaterex.ProjectM.Protocol;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Lists the recorded PVP fights: when, who against whom, and who won.
    /// </summary>
    public class PvpArenaRelplayListUITask : CommonScreenUITask
    {
        private PVPRecordListAck _recordList;

        public PvpArenaRelplayListUITask() : base(typeof(PvpArenaRelplayListUITask).Name)
        {
        }

        public void SetupForStart(PVPRecordListAck recordList, string mode)
        {
            _recordList = recordList;
        }

        protected override void CollectLines(List<string> lines)
        {
            foreach (ProPVPRecordListBriefInfo record in _recordList.RecordList)
            {
                lines.Add(Text("PvpRelplay_Record", "{0:MM-dd HH:mm} {1} Lv.{2} - {3} Lv.{4}: {5}", new DateTime(record.FightTime),
                    record.PlayerName0, record.PlayerLevel0, record.PlayerName1, record.PlayerLevel1, record.Result));
            }
        }
    }
}
