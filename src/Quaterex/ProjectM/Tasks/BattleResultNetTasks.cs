/*
 * Six network transactions send a finished battle to the server and each waits for its own ack
 * event on the player context. They share one lifecycle. RegisterNetworkEvent adds the handler
 * after the base registration, and UnregisterNetworkEvent removes it before the base
 * unregistration. StartNetWorking sends the request with the arguments stored by the constructor.
 * The handler saves the ack in a public field for the caller, sets isSuccess and calls Stop. Four
 * handlers read ack.Result, where -100 calls ReturnToLoginByDirtyData and 0 means success, while
 * the adventure and active-event tasks count any ack as success.
 */
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.BattleSimulater;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Config;

namespace Quaterex.ProjectM.Tasks
{
    // Battle result commits: the server replays the fight from the seed and the inputs and answers with the drops.
    public class AdventurePVEFightResultVerifyReqNetTask : NetworkTransactionTask
    {
        private int _levelId;
        private PveBattleSimCtx _simCtx;
        /// <summary>
        /// Holds the server's reply once it arrives; callers read it after the task stops.
        /// </summary>
        public AdventurePVEFightResultVerifyAck Msg;

        public AdventurePVEFightResultVerifyReqNetTask(int levelId, PveBattleSimCtx simCtx) : base(typeof(AdventurePVEFightResultVerifyReqNetTask).Name)
        {
            _levelId = levelId;
            _simCtx = simCtx;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            // Subscribed only while the transaction is registered; the removal at Unregister keeps
            // a finished task from receiving later acks.
            GameClient.instance.playerContext.EventOnAdventurePVEFightResultVerifyAck += OnAdventurePVEFightResultVerifyAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnAdventurePVEFightResultVerifyAck -= OnAdventurePVEFightResultVerifyAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            // Sends the level and the simulation context, from which the server replays the fight.
            GameClient.instance.playerContext.OnAdventurePVEFightResultVerifyReq(_levelId, _simCtx);
        }

        void OnAdventurePVEFightResultVerifyAck(AdventurePVEFightResultVerifyAck ack)
        {
            // Any ack counts as success here; no result code is checked.
            Msg = ack;
            isSuccess = true;
            Stop();
        }
    }

    /// <summary>
    /// PVP variant: the request carries the opponent's user id and a flag for the current battle
    /// team instead of a simulation context.
    /// </summary>
    public class DaoChangPVPFightResultVerifyReqNetTask : NetworkTransactionTask
    {
        private string _userId;
        private bool _useCurrentBattleTeam;
        public DaoChangPVPFightResultVerifyAck Msg;

        public DaoChangPVPFightResultVerifyReqNetTask(string userId, bool useCurrentBattleTeam) : base(typeof(DaoChangPVPFightResultVerifyReqNetTask).Name)
        {
            _userId = userId;
            _useCurrentBattleTeam = useCurrentBattleTeam;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnDaoChangPVPFightResultVerifyAck += OnDaoChangPVPFightResultVerifyAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnDaoChangPVPFightResultVerifyAck -= OnDaoChangPVPFightResultVerifyAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnDaoChangPVPFightResultVerifyReq(_userId, _useCurrentBattleTeam);
        }

        void OnDaoChangPVPFightResultVerifyAck(DaoChangPVPFightResultVerifyAck ack)
        {
            // The ack is stored before the code check, so the field holds it even on the -100
            // path.
            Msg = ack;
            if (ack.Result == -100)
            {
                // This path returns without calling Stop or setting isSuccess in this handler.
                ReturnToLoginByDirtyData();
                return;
            }
            // Only 0 succeeds; for example Result 3 gives isSuccess false, yet Stop still runs and
            // Ack keeps the reply for the caller.
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    /// <summary>
    /// Same pattern as the PVP task, with instance, level, simulation context and a
    /// default-instance flag forwarded to the request.
    /// </summary>
    public class JuxianzhuangFightResultVerifyReqNetTask : NetworkTransactionTask
    {
        private int _instanceId;
        private int _levelId;
        private PveBattleSimCtx _simCtx;
        private bool _isDefaultInstance;
        public JuxianzhuangFightResultVerifyAck Ack;

        public JuxianzhuangFightResultVerifyReqNetTask(int instanceId, int levelId, PveBattleSimCtx simCtx, bool isDefaultInstance) : base(typeof(JuxianzhuangFightResultVerifyReqNetTask).Name)
        {
            _instanceId = instanceId;
            _levelId = levelId;
            _simCtx = simCtx;
            _isDefaultInstance = isDefaultInstance;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnJuxianzhuangFightResultVerifyAck += OnJuxianzhuangFightResultVerifyAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnJuxianzhuangFightResultVerifyAck -= OnJuxianzhuangFightResultVerifyAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnJuxianzhuangFightResultVerifyReq(_instanceId, _levelId, _simCtx, _isDefaultInstance);
        }

        void OnJuxianzhuangFightResultVerifyAck(JuxianzhuangFightResultVerifyAck ack)
        {
            Ack = ack;
            // -100 takes the same return-to-login path as the other checked tasks and stops
            // nothing here.
            if (ack.Result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    /// <summary>
    /// Guild instance fight, with instance id, level id and simulation context sent as they were
    /// given.
    /// </summary>
    public class PVEGuildInstanceFightResultVerifyReqNetTask : NetworkTransactionTask
    {
        private int _instanceId;
        private int _levelId;
        private PveBattleSimCtx _simCtx;
        public PVEGuildInstanceFightResultVerifyAck Ack;

        public PVEGuildInstanceFightResultVerifyReqNetTask(int instanceId, int levelId, PveBattleSimCtx simCtx) : base(typeof(PVEGuildInstanceFightResultVerifyReqNetTask).Name)
        {
            _instanceId = instanceId;
            _levelId = levelId;
            _simCtx = simCtx;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnPVEGuildInstanceFightResultVerifyAck += OnPVEGuildInstanceFightResultVerifyAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnPVEGuildInstanceFightResultVerifyAck -= OnPVEGuildInstanceFightResultVerifyAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnPVEGuildInstanceFightResultVerifyReq(_instanceId, _levelId, _simCtx);
        }

        void OnPVEGuildInstanceFightResultVerifyAck(PVEGuildInstanceFightResultVerifyAck ack)
        {
            Ack = ack;
            if (ack.Result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    /// <summary>
    /// The request method name (OnPveActiveFightResultVerify) differs from the ack event name
    /// (EventOnPVEActiveFightResultVerifyAck); both must change together.
    /// </summary>
    public class PveActiveFightResultVerifyNetTask : NetworkTransactionTask
    {
        private int _instanceId;
        private int _levelId;
        private PveBattleSimCtx _simCtx;
        public PVEActiveFightResultVerifyAck Ack;

        public PveActiveFightResultVerifyNetTask(int instanceId, int levelId, PveBattleSimCtx simCtx) : base(typeof(PveActiveFightResultVerifyNetTask).Name)
        {
            _instanceId = instanceId;
            _levelId = levelId;
            _simCtx = simCtx;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnPVEActiveFightResultVerifyAck += OnPVEActiveFightResultVerifyAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnPVEActiveFightResultVerifyAck -= OnPVEActiveFightResultVerifyAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnPveActiveFightResultVerify(_instanceId, _levelId, _simCtx);
        }

        void OnPVEActiveFightResultVerifyAck(PVEActiveFightResultVerifyAck ack)
        {
            Ack = ack;
            // Like the adventure task, success here depends only on an ack arriving.
            isSuccess = true;
            Stop();
        }
    }

    /// <summary>
    /// The request goes out through OnPveInstanceLevelComplete and is answered by the common PVE
    /// ack event rather than an instance-specific one.
    /// </summary>
    public class PveInstanceBattleCommitNetTask : NetworkTransactionTask
    {
        private int _instanceId;
        private InstanceDifficultType _difficulty;
        private ClientPveLevelInfo _levelInfo;
        private PveBattleSimCtx _simCtx;
        public PVECommonFightResultVerifyAck Ack;

        public PveInstanceBattleCommitNetTask(int instanceId, InstanceDifficultType difficulty, ClientPveLevelInfo levelInfo, PveBattleSimCtx simCtx) : base(typeof(PveInstanceBattleCommitNetTask).Name)
        {
            _instanceId = instanceId;
            _difficulty = difficulty;
            _levelInfo = levelInfo;
            _simCtx = simCtx;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnPVECommonFightResultVerifyAck += OnPVECommonFightResultVerifyAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnPVECommonFightResultVerifyAck -= OnPVECommonFightResultVerifyAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            // Difficulty and the client level info are sent along with the simulation context.
            GameClient.instance.playerContext.OnPveInstanceLevelComplete(_instanceId, _difficulty, _levelInfo, _simCtx);
        }

        void OnPVECommonFightResultVerifyAck(PVECommonFightResultVerifyAck ack)
        {
            Ack = ack;
            if (ack.Result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            // 0 is success; any other code except -100 stops the task as failed.
            isSuccess = ack.Result == 0;
            Stop();
        }
    }
}
