using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;

namespace Quaterex.ProjectM.Tasks
{
    // The PVE levels screen's requests: a star box, a sweep and a refresh of today's challenges.
    public class InstanceChestRewardReqNetTask : NetworkTransactionTask
    {
        private int _instanceId;
        private InstanceDifficultType _difficulty;
        private int _boxIndex;
        public InstanceChestRewardAck Ack;

        public InstanceChestRewardReqNetTask(int instanceId, InstanceDifficultType difficulty, int boxIndex) : base(typeof(InstanceChestRewardReqNetTask).Name)
        {
            _instanceId = instanceId;
            _difficulty = difficulty;
            _boxIndex = boxIndex;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnInstanceChestRewardAck += OnInstanceChestRewardAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnInstanceChestRewardAck -= OnInstanceChestRewardAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnInstanceChestRewardReq(_instanceId, (int)_difficulty, _boxIndex);
        }

        void OnInstanceChestRewardAck(InstanceChestRewardAck ack)
        {
            Ack = ack;
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class InstanceSweepReqNetTask : NetworkTransactionTask
    {
        private int _instanceId;
        private InstanceDifficultType _difficulty;
        private int _levelId;
        public InstanceSeepAck Ack;

        public InstanceSweepReqNetTask(int instanceId, InstanceDifficultType difficulty, int levelId) : base(typeof(InstanceSweepReqNetTask).Name)
        {
            _instanceId = instanceId;
            _difficulty = difficulty;
            _levelId = levelId;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnInstanceSweepAck += OnInstanceSweepAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnInstanceSweepAck -= OnInstanceSweepAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnInstanceSweepReq(_instanceId, (uint)_difficulty, _levelId, 1);
        }

        void OnInstanceSweepAck(InstanceSeepAck ack)
        {
            Ack = ack;
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class InstanceChallengeRefreshReqNetTask : NetworkTransactionTask
    {
        private int _instanceId;
        private InstanceDifficultType _difficulty;
        private int _levelId;

        public InstanceChallengeRefreshReqNetTask(int instanceId, InstanceDifficultType difficulty, int levelId) : base(typeof(InstanceChallengeRefreshReqNetTask).Name)
        {
            _instanceId = instanceId;
            _difficulty = difficulty;
            _levelId = levelId;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnInstanceChallengeRefreshAck += OnInstanceChallengeRefreshAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnInstanceChallengeRefreshAck -= OnInstanceChallengeRefreshAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnInstanceChallengeRefreshReq(_instanceId, (uint)_difficulty, _levelId);
        }

        void OnInstanceChallengeRefreshAck(InstanceChallengeRefreshAck ack)
        {
            isSuccess = ack.Result == 0;
            Stop();
        }
    }
}
