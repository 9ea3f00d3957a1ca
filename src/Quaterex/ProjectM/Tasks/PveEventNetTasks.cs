/*
 * Holds the request-and-reply tasks behind the event screens, all shaped like the main-scene
 * tasks. Each subscribes a reply handler on GameClient.instance.playerContext, sends one request,
 * records what it keeps from the reply, sets isSuccess and calls Stop. The handlers differ in what
 * they keep and how they judge success: some accept any reply, some need Result 0, and several
 * pass a Result of -100 to ReturnToLoginByDirtyData and return without stopping. Request
 * parameters come from constructor arguments. KongfuRobPlayerListReqNetTask chooses between two
 * different requests and waits on one reply event for either.
 */
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    // Requests of the event screens (adventure, dao chang, juxianzhuang, express, yungong juqi).
    public class AdventrueInfoReqNetTask : NetworkTransactionTask
    {
        public AdventrueInfoReqNetTask() : base(typeof(AdventrueInfoReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnAdventrueInfoAck += OnAdventrueInfoAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnAdventrueInfoAck -= OnAdventrueInfoAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnAdventrueInfoReq();
        }

        void OnAdventrueInfoAck(AdventrueInfoAck ack)
        {
            // Any reply counts as success, and nothing from it is stored.
            isSuccess = true;
            Stop();
        }
    }

    public class DaoChangApplicationReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Result code of the application, copied before the -100 check so it can be read whichever
        /// branch follows.
        /// </summary>
        public int ApplyResult;

        public DaoChangApplicationReqNetTask() : base(typeof(DaoChangApplicationReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnDaoChangApplicationAck += OnDaoChangApplicationAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnDaoChangApplicationAck -= OnDaoChangApplicationAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnDaoChangApplicationReq();
        }

        void OnDaoChangApplicationAck(DaoChangApplicationAck ack)
        {
            ApplyResult = ack.Result;
            if (ack.Result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            // Every Result except -100 sets isSuccess true, so a refused application shows only
            // through ApplyResult. For example, Result 3 gives isSuccess true and ApplyResult 3.
            isSuccess = true;
            Stop();
        }
    }

    public class DaoChangChallengeCountPurchaseReqNetTask : NetworkTransactionTask
    {
        public int Result;

        public DaoChangChallengeCountPurchaseReqNetTask() : base(typeof(DaoChangChallengeCountPurchaseReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnDaoChangChallengeCountPurchaseAck += OnDaoChangChallengeCountPurchaseAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnDaoChangChallengeCountPurchaseAck -= OnDaoChangChallengeCountPurchaseAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnDaoChangChallengeCountPurchaseReq();
        }

        void OnDaoChangChallengeCountPurchaseAck(DaoChangChallengeCountPurchaseAck ack)
        {
            Result = ack.Result;
            if (ack.Result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            // Same rule as the application task: isSuccess is true for every code but -100, and
            // Result carries the code.
            isSuccess = true;
            Stop();
        }
    }

    public class DaoChangInfoReqNetTask : NetworkTransactionTask
    {
        public DaoChangInfoReqNetTask() : base(typeof(DaoChangInfoReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnDaoChangInfoAck += OnDaoChangInfoAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnDaoChangInfoAck -= OnDaoChangInfoAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnDaoChangInfoReq();
        }

        void OnDaoChangInfoAck(DaoChangInfoAck ack)
        {
            // Any reply counts as success.
            isSuccess = true;
            Stop();
        }
    }

    public class JuxianzhuangActiveInfoReqNetTask : NetworkTransactionTask
    {
        public JuxianzhuangActiveInfoAck Msg;

        public JuxianzhuangActiveInfoReqNetTask() : base(typeof(JuxianzhuangActiveInfoReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnJuXianZhuangActiveInfoAck += OnJuXianZhuangActiveInfoAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnJuXianZhuangActiveInfoAck -= OnJuXianZhuangActiveInfoAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnJuxianzhuangActiveInfoReq();
        }

        void OnJuXianZhuangActiveInfoAck(JuxianzhuangActiveInfoAck ack)
        {
            Msg = ack;
            // Every reply marks success, and the event data stays in Msg.
            isSuccess = true;
            Stop();
        }
    }

    public class SFExpressInfoNetTask : NetworkTransactionTask
    {
        public SFExpressInfoNetTask() : base(typeof(SFExpressInfoNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnSFExpressInfoAck += OnSFExpressInfoAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnSFExpressInfoAck -= OnSFExpressInfoAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnSFExpressInfoReq();
        }

        void OnSFExpressInfoAck(SFExpressInfoAck ack)
        {
            // Any reply counts as success, and nothing from it is kept.
            isSuccess = true;
            Stop();
        }
    }

    public class YungongJuqiActiveCountPurchaseReqNetTask : NetworkTransactionTask
    {
        public YungongJuqiActiveCountPurchaseReqNetTask() : base(typeof(YungongJuqiActiveCountPurchaseReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnYungongJuqiActiveCountPurchaseAck += OnYungongJuqiActiveCountPurchaseAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnYungongJuqiActiveCountPurchaseAck -= OnYungongJuqiActiveCountPurchaseAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnYungongJuqiActiveCountPurchaseReq();
        }

        void OnYungongJuqiActiveCountPurchaseAck(YungongJuqiActiveCountPurchaseAck ack)
        {
            // A Result of -100 hands off to ReturnToLoginByDirtyData without Stop. Otherwise only
            // Result 0 counts as success, and nothing from the reply is kept, so a failed purchase
            // shows only as isSuccess false.
            if (ack.Result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class YungongJuqiRefreshContentReqNetTask : NetworkTransactionTask
    {
        public YungongJuqiRefreshContentReqNetTask() : base(typeof(YungongJuqiRefreshContentReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnYungongJuqiContentRefreshAck += OnYungongJuqiContentRefreshAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnYungongJuqiContentRefreshAck -= OnYungongJuqiContentRefreshAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnYungongJuqiContentRefreshReq();
        }

        void OnYungongJuqiContentRefreshAck(YungongJuqiContentRefreshAck ack)
        {
            if (ack.Result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            // Same rule as the count purchase: -100 goes to ReturnToLoginByDirtyData, 0 is
            // success, any other code stops with isSuccess false.
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class YungongJuqiSelectContentReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Public and set by the constructor. StartNetWorking reads it when sending, so a change
        /// made before then changes the index that is sent.
        /// </summary>
        public int ContentIndex;
        public int Result;

        public YungongJuqiSelectContentReqNetTask(int contentIndex) : base(typeof(YungongJuqiSelectContentReqNetTask).Name)
        {
            ContentIndex = contentIndex;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnYungongJuqiSelectContentAck += OnYungongJuqiSelectContentAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnYungongJuqiSelectContentAck -= OnYungongJuqiSelectContentAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnYungongJuqiSelectContentReq(ContentIndex);
        }

        void OnYungongJuqiSelectContentAck(YungongJuqiSelectContentAck ack)
        {
            Result = ack.Result;
            if (ack.Result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            // Unlike the two tasks above, every code but -100 gives isSuccess true, so a refusal
            // can be told apart only by Result.
            isSuccess = true;
            Stop();
        }
    }

    public class SFExpressTaskListReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Slot index sent with the task list request.
        /// </summary>
        private int _index;

        public SFExpressTaskListReqNetTask(int index) : base(typeof(SFExpressTaskListReqNetTask).Name)
        {
            _index = index;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnSFExpressTaskListAck += OnSFExpressTaskListAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnSFExpressTaskListAck -= OnSFExpressTaskListAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnSFExpressTaskListReq(_index);
        }

        void OnSFExpressTaskListAck(SFExpressTaskListAck ack)
        {
            // Any reply counts as success, and the list is not stored on this task.
            isSuccess = true;
            Stop();
        }
    }

    public class SFExpressRefreshReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Passed to OnSFExpressRefreshReq as its only argument.
        /// </summary>
        private bool _isGoldRefresh;

        public SFExpressRefreshReqNetTask(bool isGoldRefresh) : base(typeof(SFExpressRefreshReqNetTask).Name)
        {
            _isGoldRefresh = isGoldRefresh;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnSFExpressRefreshAck += OnSFExpressRefreshAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnSFExpressRefreshAck -= OnSFExpressRefreshAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnSFExpressRefreshReq(_isGoldRefresh);
        }

        void OnSFExpressRefreshAck(SFExpressRefreshAck ack)
        {
            // Any reply counts as success.
            isSuccess = true;
            Stop();
        }
    }

    public class SFExpressTaskSlotStartReqNetTask : NetworkTransactionTask
    {
        private int _index;
        private int _taskId;
        /// <summary>
        /// Holds the caller's list itself, not a copy, so any change made to that list before
        /// StartNetWorking runs is what gets sent.
        /// </summary>
        private List<ulong> _cards;

        public SFExpressTaskSlotStartReqNetTask(int index, int taskId, List<ulong> cards) : base(typeof(SFExpressTaskSlotStartReqNetTask).Name)
        {
            _index = index;
            _taskId = taskId;
            _cards = cards;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnSFExpressTaskSlotStartAck += OnSFExpressTaskSlotStartAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnSFExpressTaskSlotStartAck -= OnSFExpressTaskSlotStartAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            // Arguments go out in the order slot index, task id, card list.
            GameClient.instance.playerContext.OnSFExpressTaskSlotStartReq(_index, _taskId, _cards);
        }

        void OnSFExpressTaskSlotStartAck(SFExpressTaskSlotStartAck ack)
        {
            // Result 0 is success. Any other code, -100 included, just stops with isSuccess false,
            // because this handler has no separate -100 handling.
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class SFExpressTaskSlotEndReqNetTask : NetworkTransactionTask
    {
        private int _index;

        public SFExpressTaskSlotEndReqNetTask(int index) : base(typeof(SFExpressTaskSlotEndReqNetTask).Name)
        {
            _index = index;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnSFExpressTaskSlotEndAck += OnSFExpressTaskSlotEndAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnSFExpressTaskSlotEndAck -= OnSFExpressTaskSlotEndAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            // The slot is ended by its index alone.
            GameClient.instance.playerContext.OnSFExpressTaskSlotEndReq(_index);
        }

        void OnSFExpressTaskSlotEndAck(SFExpressTaskSlotEndAck ack)
        {
            // Result 0 is success, and any other code stops the task with isSuccess false.
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class KongfuFragmentListReqNetTask : NetworkTransactionTask
    {
        public KongfuFragmentListReqNetTask() : base(typeof(KongfuFragmentListReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnKongfuFragmentListAck += OnKongfuFragmentListAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnKongfuFragmentListAck -= OnKongfuFragmentListAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnKongfuFragmentListReq();
        }

        void OnKongfuFragmentListAck(KongfuFragmentListAck ack)
        {
            // Any reply counts as success, and nothing from it is stored.
            isSuccess = true;
            Stop();
        }
    }

    /// <summary>The robbers holding a fragment (kongfuId given), or a new list of them (no kongfuId).</summary>
    public class KongfuRobPlayerListReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// 0 means no fragment is chosen, and StartNetWorking turns that into a refresh request
        /// instead of a list request.
        /// </summary>
        private int _kongfuId;
        private int _fragmentIndex;
        public KongfuRobPlayerListAck Ack;

        public KongfuRobPlayerListReqNetTask(int kongfuId = 0, int fragmentIndex = 0) : base(typeof(KongfuRobPlayerListReqNetTask).Name)
        {
            _kongfuId = kongfuId;
            _fragmentIndex = fragmentIndex;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnKongfuRobPlayerListAck += OnKongfuRobPlayerListAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnKongfuRobPlayerListAck -= OnKongfuRobPlayerListAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            // For example, (7, 2) sends OnKongfuRobPlayerListReq(7, 2), while the no-argument form
            // sends OnKongfuRobRefreshReq and does not send _fragmentIndex. Either way the task
            // waits on EventOnKongfuRobPlayerListAck.
            if (_kongfuId != 0)
            {
                GameClient.instance.playerContext.OnKongfuRobPlayerListReq(_kongfuId, _fragmentIndex);
            }
            else
            {
                GameClient.instance.playerContext.OnKongfuRobRefreshReq();
            }
        }

        void OnKongfuRobPlayerListAck(KongfuRobPlayerListAck ack)
        {
            // Ack is kept whatever the Result, so both the list and the code can be read; only 0
            // marks success.
            Ack = ack;
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class KongfuRobPVPFightReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Unsigned index, passed unchanged to OnKognfuRobPVPFightReq.
        /// </summary>
        private uint _index;
        public KognfuRobPVPFightAck Ack;

        public KongfuRobPVPFightReqNetTask(uint index) : base(typeof(KongfuRobPVPFightReqNetTask).Name)
        {
            _index = index;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnKongfuRobPVPFightAck += OnKongfuRobPVPFightAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnKongfuRobPVPFightAck -= OnKongfuRobPVPFightAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnKognfuRobPVPFightReq(_index);
        }

        void OnKongfuRobPVPFightAck(KognfuRobPVPFightAck ack)
        {
            // Same rule as the list task: Ack is always kept, Result 0 marks success, and any
            // other code stops with isSuccess false.
            Ack = ack;
            isSuccess = ack.Result == 0;
            Stop();
        }
    }
}
