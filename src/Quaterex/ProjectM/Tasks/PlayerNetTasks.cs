/*
 * Defines one request-and-reply task for each main-scene server call, and every task is built the
 * same way on NetworkTransactionTask. RegisterNetworkEvent subscribes a reply handler to an event
 * on GameClient.instance.playerContext. StartNetWorking sends the matching request through a
 * playerContext method, and UnregisterNetworkEvent removes the handler again. Each handler copies
 * what it keeps from the reply into public fields, sets isSuccess and calls Stop. The tasks differ
 * in how they judge success: some accept any reply, some require Result 0, and several pass a
 * Result of -100 to ReturnToLoginByDirtyData and return without stopping.
 */
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using System.Collections.Generic;
using Quaterex.ProjectM.Config;

namespace Quaterex.ProjectM.Tasks
{
    // Main scene requests: each sends one request and stops on its reply.
    public class DailyTaskSingleRewardReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Daily task kind, held until the request is sent and then cast to int; an enum member
        /// whose value is 2 goes to the server as 2.
        /// </summary>
        private DailyTaskType _taskType;
        /// <summary>
        /// Holds the whole reply. It is assigned before the result is checked, so Msg.Result can be
        /// read even when isSuccess is false or the -100 branch ran.
        /// </summary>
        public DailyTaskSingleRewardAck Msg;

        public DailyTaskSingleRewardReqNetTask(DailyTaskType taskType) : base(typeof(DailyTaskSingleRewardReqNetTask).Name)
        {
            _taskType = taskType;
        }

        protected override void RegisterNetworkEvent()
        {
            // The base registration runs first and the handler is added after it.
            // UnregisterNetworkEvent does the reverse: it removes the handler before calling the
            // base, so the two calls mirror each other.
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnDailyTaskSingleRewardAck += OnDailyTaskSingleRewardAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnDailyTaskSingleRewardAck -= OnDailyTaskSingleRewardAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            // The request goes out only after base.StartNetWorking has run. Its reply comes back
            // through the event handler that RegisterNetworkEvent subscribed.
            GameClient.instance.playerContext.OnDailyTaskSingleRewardReq((int)_taskType);
        }

        void OnDailyTaskSingleRewardAck(DailyTaskSingleRewardAck ack)
        {
            Msg = ack;
            // A Result of -100 leaves through ReturnToLoginByDirtyData, without setting isSuccess
            // or calling Stop here. Otherwise 0 means success and any other code, say 5, gives
            // isSuccess false. Stop still runs in that case, and Msg holds the code.
            if (ack.Result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class FaceBookShareReqNetTask : NetworkTransactionTask
    {
        public FaceBookShareAck Msg;

        public FaceBookShareReqNetTask() : base(typeof(FaceBookShareReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnFaceBookShareAck += OnFaceBookShareAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnFaceBookShareAck -= OnFaceBookShareAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnFaceBookShareReq();
        }

        void OnFaceBookShareAck(FaceBookShareAck ack)
        {
            Msg = ack;
            // Any reply counts as success, whatever it contains; the reply is kept in Msg.
            isSuccess = true;
            Stop();
        }
    }

    public class GalleryInfoReqNetTask : NetworkTransactionTask
    {
        public GalleryInfoAck Msg;

        public GalleryInfoReqNetTask() : base(typeof(GalleryInfoReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnGalleryInfoAck += OnGalleryInfoAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnGalleryInfoAck -= OnGalleryInfoAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnGalleryInfoReq();
        }

        void OnGalleryInfoAck(GalleryInfoAck ack)
        {
            // Every reply is treated as success, and the gallery data stays in Msg.
            Msg = ack;
            isSuccess = true;
            Stop();
        }
    }

    public class GameMoneySupplementReqNetTask : NetworkTransactionTask
    {
        public GameMoneySupplementAck Msg;

        public GameMoneySupplementReqNetTask() : base(typeof(GameMoneySupplementReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnGameMoneySupplementAck += OnGameMoneySupplementAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnGameMoneySupplementAck -= OnGameMoneySupplementAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnGameMoneySupplementReq();
        }

        void OnGameMoneySupplementAck(GameMoneySupplementAck ack)
        {
            Msg = ack;
            // Only -100 is singled out: it goes to ReturnToLoginByDirtyData with no Stop here.
            // Every other Result, including non-zero ones, sets isSuccess true, so a refusal shows
            // only through Msg.Result.
            if (ack.Result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            isSuccess = true;
            Stop();
        }
    }

    public class MailDetailInfoReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// A public field, not a constructor argument, so it has to be set before StartNetWorking
        /// reads it to build the request. If it is left unset, 0 is sent.
        /// </summary>
        public ulong MailInstanceId;
        public MailDetailInfoAck Msg;

        public MailDetailInfoReqNetTask() : base(typeof(MailDetailInfoReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnMailDetailInfoAck += OnMailDetailInfoAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnMailDetailInfoAck -= OnMailDetailInfoAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnMailDetailInfoReq(MailInstanceId);
        }

        void OnMailDetailInfoAck(MailDetailInfoAck ack)
        {
            Msg = ack;
            // Success needs Result 0, and Msg is stored in either case.
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class MailAttachmentReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Has to be set before StartNetWorking runs; if it is not, the default 0 is sent.
        /// </summary>
        public ulong MailInstanceId;

        public MailAttachmentReqNetTask() : base(typeof(MailAttachmentReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnMailAttachmentAck += OnMailAttachmentAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnMailAttachmentAck -= OnMailAttachmentAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnMailAttachmentReq(MailInstanceId);
        }

        void OnMailAttachmentAck(MailAttachmentAck ack)
        {
            // Only isSuccess comes back from this task: Result 0 means success and any other code
            // means failure. The reply object itself is not kept.
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class MallInfoReqNetTask : NetworkTransactionTask
    {
        public MallInfoReqNetTask() : base(typeof(MallInfoReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnMallInfoAck += OnMallInfoAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnMallInfoAck -= OnMallInfoAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnMallInfoReq();
        }

        void OnMallInfoAck(MallInfo ack)
        {
            // Any MallInfo reply marks success, and nothing from it is stored on the task.
            isSuccess = true;
            Stop();
        }
    }

    public class PlayerNameChangeReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// The name that is asked for and sent in the request. The public NewName below is filled
        /// from the reply's NewName instead.
        /// </summary>
        private string _newName;
        /// <summary>
        /// Passed straight through as the second argument of the request.
        /// </summary>
        private bool _needItem;
        public string NewName;
        /// <summary>
        /// The raw result code. It is copied before the -100 check, so it can be read even when the
        /// task hands off to ReturnToLoginByDirtyData.
        /// </summary>
        public int result;

        public PlayerNameChangeReqNetTask(string newName, bool needItem) : base(typeof(PlayerNameChangeReqNetTask).Name)
        {
            _newName = newName;
            _needItem = needItem;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnPlayerNameChangeAck += OnPlayerNameChangeAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnPlayerNameChangeAck -= OnPlayerNameChangeAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnPlayerNameChangeReq(_newName, _needItem);
        }

        void OnPlayerNameChangeAck(PlayerNameChangeAck ack)
        {
            NewName = ack.NewName;
            result = ack.Result;
            if (ack.Result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            // Result 0 is success. Any other code except -100 still stops the task, with isSuccess
            // false, and result holds the code that came back.
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class PlayerSignInfoReqNetTask : NetworkTransactionTask
    {
        public PlayerSignInfoReqNetTask() : base(typeof(PlayerSignInfoReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnSignInInfoAck += OnSignInInfoAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnSignInInfoAck -= OnSignInInfoAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            // The request goes out as OnSignInReq, but its reply is handled through
            // EventOnSignInInfoAck, which RegisterNetworkEvent subscribed.
            GameClient.instance.playerContext.OnSignInReq();
        }

        void OnSignInInfoAck(PlayerSignInfoAck ack)
        {
            // Any reply counts as success, and nothing from it is stored.
            isSuccess = true;
            Stop();
        }
    }

    public class PVPArenaInfoReqNetTask : NetworkTransactionTask
    {
        public ArenaInfoAck Msg;

        public PVPArenaInfoReqNetTask() : base(typeof(PVPArenaInfoReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnArenaInfoAck += OnArenaInfoAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnArenaInfoAck -= OnArenaInfoAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnArenaInfoReq();
        }

        void OnArenaInfoAck(ArenaInfoAck ack)
        {
            Msg = ack;
            // Every reply marks success; the arena data stays in Msg.
            isSuccess = true;
            Stop();
        }
    }

    public class PVPRecordListReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Fight type, passed unchanged to OnPVPRecordListReq.
        /// </summary>
        private PVPFightType _fightType;
        public PVPRecordListAck Msg;

        public PVPRecordListReqNetTask(PVPFightType fightType) : base(typeof(PVPRecordListReqNetTask).Name)
        {
            _fightType = fightType;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnPVPRecordListAck += OnPVPRecordListAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnPVPRecordListAck -= OnPVPRecordListAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnPVPRecordListReq(_fightType);
        }

        void OnPVPRecordListAck(PVPRecordListAck ack)
        {
            Msg = ack;
            // Success does not depend on the reply's content; the record list stays in Msg.
            isSuccess = true;
            Stop();
        }
    }

    public class StrengthEnergySupplementReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Both flags are sent in this order, strength first, so one request can ask for either
        /// refresh, both or neither.
        /// </summary>
        private bool _isStrengthRefresh;
        private bool _isEnergyRefresh;

        public StrengthEnergySupplementReqNetTask(bool isStrengthRefresh, bool isEnergyRefresh) : base(typeof(StrengthEnergySupplementReqNetTask).Name)
        {
            _isStrengthRefresh = isStrengthRefresh;
            _isEnergyRefresh = isEnergyRefresh;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnStrengthEnergySupplementAck += OnStrengthEnergySupplementAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnStrengthEnergySupplementAck -= OnStrengthEnergySupplementAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnStrengthEnergySupplementReq(_isStrengthRefresh, _isEnergyRefresh);
        }

        void OnStrengthEnergySupplementAck(StrengthEnergySupplementAck ack)
        {
            // Any reply counts as success here, because Result is not checked, unlike the tasks
            // that require 0.
            isSuccess = true;
            Stop();
        }
    }

    public class TimeRewardReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Items taken from the reply; the field stays null until a reply has arrived.
        /// </summary>
        public List<ProDropItemInfo> ItemList;

        public TimeRewardReqNetTask() : base(typeof(TimeRewardReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnTimeRewardAck += OnTimeRewardAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnTimeRewardAck -= OnTimeRewardAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnTimeRewardReq();
        }

        void OnTimeRewardAck(TimeRewardAck ack)
        {
            ItemList = ack.ItemList;
            isSuccess = true;
            Stop();
        }
    }

    public class UserGuideReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Guide step number, sent unchanged to OnUserGuideReq.
        /// </summary>
        private int _userGuideStep;

        public UserGuideReqNetTask(int userGuideStep) : base(typeof(UserGuideReqNetTask).Name)
        {
            _userGuideStep = userGuideStep;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnUserGuideAck += OnUserGuideAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnUserGuideAck -= OnUserGuideAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnUserGuideReq(_userGuideStep);
        }

        void OnUserGuideAck(UserGuideAck ack)
        {
            // Any reply marks success, and nothing from it is stored.
            isSuccess = true;
            Stop();
        }
    }
}
