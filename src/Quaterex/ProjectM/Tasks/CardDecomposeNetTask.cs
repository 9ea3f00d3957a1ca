/*
 * Asks the server to decompose a list of cards and waits for the reply on the player context's
 * event. The handler is subscribed in RegisterNetworkEvent and the request is sent in
 * StartNetWorking. The reply handler then decides the outcome and ends the task.
 */
using System.Collections.Generic;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Core;
using UnityEngine;

//卡牌分解

namespace Quaterex.ProjectM.Tasks
{
    class CardDecomposeNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Instance ids as passed to the constructor, sent unchanged when networking starts.
        /// </summary>
        List<ulong> _instanceIdList;
        public CardSacrificeAck Ack;

        public CardDecomposeNetTask(List<ulong> instanceIdList) : base(typeof(CardDecomposeNetTask).Name, globalWaitTimeInSeconds: 8f)
        {
            _instanceIdList = instanceIdList;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnCardDecomposeAck += OnCardDecomposeAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnCardDecomposeAck -= OnCardDecomposeAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnCardDecomposeReq(_instanceIdList);
        }

        void OnCardDecomposeAck(CardSacrificeAck ack)
        {
            isSuccess = ack.Result == 0;

            Ack = ack;

            // Result -100 sends the player back to login and skips Stop; isSuccess stays false,
            // since -100 is not 0.
            if (Ack != null && Ack.Result == -100)
            {

                ReturnToLoginByDirtyData();
                return;
            }

            isSuccess = Ack.Result == 0;
            Stop();
        }
    }
}
