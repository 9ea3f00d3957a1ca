using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows the new player's first cards and the three heroes to pick one of (a row each: their portraits
    /// are the prefab's art); a pick asks the server for that hero, and once it is given the caller's
    /// action goes on.
    /// </summary>
    public class CardSelectUITask : CommonScreenUITask
    {
        public CardSelectUITask() : base(typeof(CardSelectUITask).Name)
        {
        }

        public void SetupForStart(Action onSelected)
        {
            _returnAction = onSelected;
        }

        protected override bool OnStart()
        {
            GameClient.instance.playerContext.EventOnCardSelectOneInThreeAck += OnCardSelectOneInThreeAck;
            return base.OnStart();
        }

        protected override void OnStop()
        {
            GameClient.instance.playerContext.EventOnCardSelectOneInThreeAck -= OnCardSelectOneInThreeAck;
            base.OnStop();
        }

        protected override void CollectLines(List<string> lines)
        {
            foreach (ClientCardInfo card in GameClient.instance.playerContext.battleTeamCardList)
            {
                lines.Add(CardText(card));
            }
        }

        protected override void CollectItems(List<ScreenItem> items)
        {
            for (int i = 0; i < 3; i++)
            {
                int index = i;
                items.Add(new ScreenItem
                {
                    Name = "Choice" + i,
                    Text = Text("CardSelectUI_Choice", "Hero {0}", i + 1),
                    OnClick = () =>
                    {
                        BlockUIInput();
                        GameClient.instance.playerContext.OnCardSelectOneInThreeReq(index);
                    }
                });
            }
        }

        private void OnCardSelectOneInThreeAck(PlayerSelectOneInThreeAck ack)
        {
            UnblockUIInput();
            if (ack.Result == 0)
            {
                ReturnTo(_returnAction);
            }
            else
            {
                TipsBoxTask.Show(Text("NetTaskFail", "Request failed"));
            }
        }
    }
}
