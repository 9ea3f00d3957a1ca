/*
 * Sends a kongfu decompose request for a list of instance ids and handles the reply the same way
 * as the other decompose tasks. The handler records the reply and its result code, then stops the
 * task.
 */
using System.Collections.Generic;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Core;
using UnityEngine;

//武学分解

namespace Quaterex.ProjectM.Tasks
{
    class KongfuDecomposeNetTask : NetworkTransactionTask
    {
        List<ulong> _instanceIdList;
        public KongfuDecomposeAck Ack;

        public KongfuDecomposeNetTask(List<ulong> instanceIdList) : base(typeof(KongfuDecomposeNetTask).Name, globalWaitTimeInSeconds: 8f)
        {
            _instanceIdList = instanceIdList;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnKongfuDecomposeAck += OnKongfuDecomposeAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnKongfuDecomposeAck -= OnKongfuDecomposeAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            // Sends the stored ids after the base start step has run.
            GameClient.instance.playerContext.OnKongfuDecompose(_instanceIdList);
        }

        void OnKongfuDecomposeAck(KongfuDecomposeAck ack)
        {
            isSuccess = ack.Result == 0;

            Ack = ack;

            // A -100 result returns to login and skips Stop. Any other result stops the task, with
            // 0 meaning success and any other value meaning failure.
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
