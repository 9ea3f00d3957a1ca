/*
 * Sends a sell request for a list of equipment instance ids and ends when the sell ack arrives,
 * keeping that ack in Msg. The ack handler is added in RegisterNetworkEvent and removed in
 * UnregisterNetworkEvent. Base setup runs before the handler is added and base teardown runs after
 * it is removed. StartNetWorking sends the stored list after the base start.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.ClientLogicData;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// 装备售卖
    /// </summary>
    internal class EquipSellNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// 需要出售的装备实例ID
        /// </summary>
        private List<UInt64> _equipInstanceIdList;

        /// <summary>
        /// 返回信息
        /// </summary>
        public EquipSellAck Msg { get; private set; } 

        public EquipSellNetTask(List<UInt64> equipInstanceIdList)
            : base(typeof(EquipSellNetTask).Name)
        {
            // Only the list reference is kept, not a copy, so changes the caller makes to the list
            // before the request is sent end up in that request.
            this._equipInstanceIdList = equipInstanceIdList;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnEquipSellAck += OnEquipSellAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnEquipSellAck -= OnEquipSellAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();

            GameClient.instance.playerContext.OnEquipSell(_equipInstanceIdList);
        }

        private void OnEquipSellAck(EquipSellAck msg)
        {
            // Any ack marks success, whatever its contents; the message is stored before Stop so
            // it can be read once the task has ended.
            isSuccess = true;
            Msg = msg;
            Stop();
        }
    }
}
