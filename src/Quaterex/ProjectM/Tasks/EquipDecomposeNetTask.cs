/*
 * Sends an equipment decompose request for a list of instance ids and waits for the reply on the
 * player context's event. The handler stores the reply in Ack, sets isSuccess from its result code
 * and stops the task, unless the server returns -100.
 */
using System.Collections.Generic;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Core;
using UnityEngine;

//装备分解

namespace Quaterex.ProjectM.Tasks
{
    class EquipDecomposeNetTask : NetworkTransactionTask
    {
        List<ulong> _instanceIdList;
        /// <summary>
        /// Stays null until the reply handler runs, then holds the last reply received.
        /// </summary>
        public EquipDecomposeAck Ack;

        public EquipDecomposeNetTask(List<ulong> instanceIdList) : base(typeof(EquipDecomposeNetTask).Name, globalWaitTimeInSeconds: 8f)
        {
            _instanceIdList = instanceIdList;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnEquipDecomposeAck += OnEquipDecomposeAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnEquipDecomposeAck -= OnEquipDecomposeAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnEquipDecompose(_instanceIdList);
        }

        void OnEquipDecomposeAck(EquipDecomposeAck ack)
        {
            isSuccess = ack.Result == 0;

            Ack = ack;

            // On -100 the task goes back to login and returns before Stop, so isSuccess keeps the
            // false value set above.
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
