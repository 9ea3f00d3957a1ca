/*
 * Sends a card reborn request for a single instance id and waits for the reply on the player
 * context's event. The task stops when the reply arrives, unless the server answers -100.
 */
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Core;
using UnityEngine;

//卡牌重生

namespace Quaterex.ProjectM.Tasks
{
    class CardRebornNetTask : NetworkTransactionTask
    {
        ulong _cardInstanceId;
        public CardRebornAck Ack;

        public CardRebornNetTask(ulong cardInstanceId) : base(typeof(CardRebornNetTask).Name, globalWaitTimeInSeconds: 8f)
        {
            _cardInstanceId = cardInstanceId;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnCardRebornAck += OnCardRebornAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            // Unsubscribes before calling the base, the reverse of the order used in
            // RegisterNetworkEvent.
            GameClient.instance.playerContext.EventOnCardRebornAck -= OnCardRebornAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnCardRebornReq(_cardInstanceId);
        }

        void OnCardRebornAck(CardRebornAck ack)
        {
            isSuccess = ack.Result == 0;

            Ack = ack;

            // A -100 result returns to login without calling Stop and leaves isSuccess false. Any
            // other result is stored and stops the task, and only 0 counts as success.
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
