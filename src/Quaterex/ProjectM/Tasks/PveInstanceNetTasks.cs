/*
 * Wraps each request as a NetworkTransactionTask. The constructor stores the request's arguments,
 * RegisterNetworkEvent subscribes one ack handler on the player context, and StartNetWorking sends
 * the request. The handler then sets isSuccess from the ack's Result and calls Stop. Callers hook
 * onStop before Start and read isSuccess there, plus Ack on the two tasks that keep it. Each
 * Unregister removes its handler before the base runs, the reverse of Register, which adds it
 * after the base.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;

namespace Quaterex.ProjectM.Tasks
{
    // The requests of the PVE levels screen (a star box, a sweep, a refresh of a level's challenges)
    // and of the event level screens (their sweeps and the refresh of their challenges).
    public class InstanceChestRewardReqNetTask : NetworkTransactionTask
    {
        private int _instanceId;
        private InstanceDifficultType _difficulty;
        private int _boxIndex;
        /// <summary>
        /// Kept for onStop handlers; it stays null until the ack handler runs.
        /// </summary>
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
            // The handler is held by the shared player context, so it must come off in
            // UnregisterNetworkEvent or it would keep firing for later acks.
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
            // The difficulty is sent as its int value, together with the zero-based box index.
            GameClient.instance.playerContext.OnInstanceChestRewardReq(_instanceId, (int)_difficulty, _boxIndex);
        }

        void OnInstanceChestRewardAck(InstanceChestRewardAck ack)
        {
            Ack = ack;
            // Only a Result of 0 counts as success. Any other value leaves isSuccess false, and
            // the levels screens then show a failure tip.
            isSuccess = ack.Result == 0;
            // Stopping the task is what runs the onStop handlers the callers added.
            Stop();
        }
    }

    /// <summary>
    /// Sweeps one level of a chapter difficulty; the levels screen sends it only while today's
    /// completed count is below the maximum.
    /// </summary>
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
            // The difficulty is sent as uint here, unlike the chest request's int, and the last
            // argument is a fixed 1.
            GameClient.instance.playerContext.OnInstanceSweepReq(_instanceId, (uint)_difficulty, _levelId, 1);
        }

        void OnInstanceSweepAck(InstanceSeepAck ack)
        {
            Ack = ack;
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    /// <summary>
    /// Refreshes a level's challenges. Only isSuccess is kept, not the ack, and the levels screen
    /// redraws on success.
    /// </summary>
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
            // The difficulty is cast to uint, as in the sweep request.
            GameClient.instance.playerContext.OnInstanceChallengeRefreshReq(_instanceId, (uint)_difficulty, _levelId);
        }

        void OnInstanceChallengeRefreshAck(InstanceChallengeRefreshAck ack)
        {
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    /// <summary>
    /// Sweeps one level of an event chapter, named by the event chapter id and the level id; only
    /// isSuccess is reported.
    /// </summary>
    public class ActiveSweepReqNetTask : NetworkTransactionTask
    {
        private int _activeInstanceId;
        private int _levelId;

        public ActiveSweepReqNetTask(int activeInstanceId, int levelId) : base(typeof(ActiveSweepReqNetTask).Name)
        {
            _activeInstanceId = activeInstanceId;
            _levelId = levelId;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnActiveSweepInfoAck += OnActiveSweepInfoAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnActiveSweepInfoAck -= OnActiveSweepInfoAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnActiveSweepReq(_activeInstanceId, _levelId);
        }

        void OnActiveSweepInfoAck(ActiveInstanceSweepAck ack)
        {
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    /// <summary>
    /// Sweeps a Juxianzhuang level; the isDefaultActive flag is passed unchanged into the request.
    /// </summary>
    public class JuxianzhuangSweepReqNetTask : NetworkTransactionTask
    {
        private int _instanceId;
        private int _levelId;
        private bool _isDefaultActive;

        public JuxianzhuangSweepReqNetTask(int instanceId, int levelId, bool isDefaultActive) : base(typeof(JuxianzhuangSweepReqNetTask).Name)
        {
            _instanceId = instanceId;
            _levelId = levelId;
            _isDefaultActive = isDefaultActive;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnJuxianzhuangSweepAck += OnJuxianzhuangSweepAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnJuxianzhuangSweepAck -= OnJuxianzhuangSweepAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnJuxianzhuangSweepReq(_instanceId, _levelId, _isDefaultActive);
        }

        void OnJuxianzhuangSweepAck(JuxianzhuangSweepAck ack)
        {
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    /// <summary>
    /// Refreshes the Juxianzhuang challenge count; its only argument is isDefaultActive, which is
    /// sent as given.
    /// </summary>
    public class JuxianzhuangChallengeNumRefreshReqNetTask : NetworkTransactionTask
    {
        private bool _isDefaultActive;

        public JuxianzhuangChallengeNumRefreshReqNetTask(bool isDefaultActive) : base(typeof(JuxianzhuangChallengeNumRefreshReqNetTask).Name)
        {
            _isDefaultActive = isDefaultActive;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnJuxianzhuangChallengeNumRefreshAck += OnJuxianzhuangChallengeNumRefreshAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnJuxianzhuangChallengeNumRefreshAck -= OnJuxianzhuangChallengeNumRefreshAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnJuxianzhuangChallengeNumRefreshReq(_isDefaultActive);
        }

        void OnJuxianzhuangChallengeNumRefreshAck(JuxianzhuangChallengeNumRefreshAck ack)
        {
            isSuccess = ack.Result == 0;
            Stop();
        }
    }
}
