/*
 * A network transaction that asks the server to start a guild instance fight for a given instance
 * and level, then waits for the matching ack. The ack decides success, is stored for callers, and
 * stops the task.
 */
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;

namespace Quaterex.ProjectM.Tasks
{
    class PVEGuildInstanceFightStartReqNetTask : NetworkTransactionTask
    {
        public PVEGuildInstanceFightStartReqNetTask(int instanceId, int levelId)
            : base(typeof(PVEGuildInstanceFightStartReqNetTask).Name)
        {
            InstanceId = instanceId;
            LevelId = levelId;
        }

        public PVEGuildInstanceFightStartAck Ack
        {
            get;
            private set;
        }

        public int InstanceId
        {
            get;
            private set;
        }

        public int LevelId
        {
            get;
            private set;
        }

        /// <summary>
        /// The ack handler is added after base registration and removed before base unregistration,
        /// so the two stay mirrored.
        /// </summary>
        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnGuildInstanceFightStartAck += OnPVEGuildInstanceFightStartAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnGuildInstanceFightStartAck -= OnPVEGuildInstanceFightStartAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            // Sends the request only after the base has started its networking step.
            GameClient.instance.playerContext.OnGuildInstanceFightStartReq(InstanceId, LevelId);
        }

        void OnPVEGuildInstanceFightStartAck(PVEGuildInstanceFightStartAck ack)
        {
            // A Result of 0 means success and any other value means failure. The ack is stored in
            // both cases so onStop listeners can inspect it.
            isSuccess = (ack.Result == 0);
            Ack = ack;
            Stop();
        }
    }
}
