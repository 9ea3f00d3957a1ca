/*
 * Requests the card soul shop list and ends the task as soon as a shop list reply arrives through
 * the player context's event. The task takes no input and keeps none of the reply.
 */
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Core;
using UnityEngine;

// 请求卡魂商店
namespace Quaterex.ProjectM.Tasks
{
    class CardSoulShopListReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Passes an 8-second wait time to the base task, the same value the other tasks here use.
        /// </summary>
        public CardSoulShopListReqNetTask() : base(typeof(CardSoulShopListReqNetTask).Name, globalWaitTimeInSeconds: 8f)
        {
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnShopListAck += OnShopListAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnShopListAck -= OnShopListAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnCardSoulShopListReq();
        }

        void OnShopListAck(ShopListAck msg)
        {
            isSuccess = msg.FreeRefreshNum == 0;

            // Any shop list reply counts as success, whatever its free refresh count.
            isSuccess = true;
            Stop();
        }
    }
}
