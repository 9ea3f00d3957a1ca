/*
 * Wraps each adventure request as a NetworkTransactionTask. StartNetWorking sends the request
 * through the shared GameClient.instance.playerContext, and the matching ack comes back through an
 * event that RegisterNetworkEvent subscribes to and UnregisterNetworkEvent removes. Each ack
 * handler sets isSuccess and calls Stop; in the acks that check for it, a Result of -100 instead
 * calls ReturnToLoginByDirtyData and returns without either step. Requests that take an argument
 * store it in a field set by the constructor and pass it on when sending.
 */
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Tasks;

namespace Quaterex.ProjectM.Net.Tasks
{
    // Adventure screen requests; the adventure screen names these as Net.Tasks.X.
    public class AdventureGetRewardReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Passing typeof(...).Name rather than a literal gives the base the string
        /// "AdventureGetRewardReqNetTask" and stays correct if the class is renamed.
        /// </summary>
        public AdventureGetRewardReqNetTask() : base(typeof(AdventureGetRewardReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            // The base registers first here, while UnregisterNetworkEvent removes this handler
            // before calling the base, so teardown runs in reverse order.
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnAdventureGetRewardAck += OnAdventureGetRewardAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            // Removing the same method detaches it; if it stayed attached, the shared
            // playerContext event would keep this task alive and call it again on later acks.
            GameClient.instance.playerContext.EventOnAdventureGetRewardAck -= OnAdventureGetRewardAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            // This request carries no argument; the reply is awaited only through the subscribed
            // event.
            base.StartNetWorking();
            GameClient.instance.playerContext.OnAdventureGetRewardReq();
        }

        void OnAdventureGetRewardAck(AdventureGetRewardAck ack)
        {
            // AdventureGetRewardAck has no Result field, so any arrival counts as success.
            isSuccess = true;
            Stop();
        }
    }

    public class AdventureHonourExchangeReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Index chosen by the caller, kept until StartNetWorking sends it.
        /// </summary>
        private int _index;

        public AdventureHonourExchangeReqNetTask(int index) : base(typeof(AdventureHonourExchangeReqNetTask).Name)
        {
            _index = index;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnAdventureHonourExchangeAck += OnAdventureHonourExchangeAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnAdventureHonourExchangeAck -= OnAdventureHonourExchangeAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnAdventureHonourExchangeReq(_index);
        }

        void OnAdventureHonourExchangeAck(AdventureHonourExchangeAck ack)
        {
            // A -100 result calls ReturnToLoginByDirtyData and returns before isSuccess is set or
            // Stop is called.
            if (ack.Result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            // Any other nonzero Result still stops the task, with isSuccess false; only 0 counts
            // as success.
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class AdventureRefreshReqNetTask : NetworkTransactionTask
    {
        public AdventureRefreshReqNetTask() : base(typeof(AdventureRefreshReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnAdventureRefreshAck += OnAdventureRefreshAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnAdventureRefreshAck -= OnAdventureRefreshAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnAdventureRefreshReq();
        }

        void OnAdventureRefreshAck(AdventureRefreshAck ack)
        {
            if (ack.Result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            // Handled the same way as the honour exchange ack: -100 leads to login, 0 is success,
            // and other codes stop the task as a failure.
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class AdventureRoadChoooseReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Road index passed unchanged to OnAdventureRoadChoooseReq.
        /// </summary>
        private int _roadIndex;

        public AdventureRoadChoooseReqNetTask(int roadIndex) : base(typeof(AdventureRoadChoooseReqNetTask).Name)
        {
            _roadIndex = roadIndex;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnAdventureRoadChoooseAck += OnAdventureRoadChoooseAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnAdventureRoadChoooseAck -= OnAdventureRoadChoooseAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnAdventureRoadChoooseReq(_roadIndex);
        }

        void OnAdventureRoadChoooseAck(AdventureRoadChoooseAck ack)
        {
            // AdventureRoadChoooseAck carries no Result, so its arrival alone marks success,
            // whatever NeedFight holds.
            isSuccess = true;
            Stop();
        }
    }

    public class AdventureBonusBoxReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Level id kept for the bonus-box request.
        /// </summary>
        private int _levelId;

        public AdventureBonusBoxReqNetTask(int levelId) : base(typeof(AdventureBonusBoxReqNetTask).Name)
        {
            _levelId = levelId;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnAdventureBonusBoxAck += OnAdventureBonusBoxAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnAdventureBonusBoxAck -= OnAdventureBonusBoxAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnAdventureBonusBoxReq(_levelId);
        }

        void OnAdventureBonusBoxAck(AdventureBonusBoxAck ack)
        {
            // Unlike the other acks here that carry a Result, -100 is not singled out: it is
            // treated as a plain failure and the task still stops.
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class AdventureRoadListReqNetTask : NetworkTransactionTask
    {
        public AdventureRoadListReqNetTask() : base(typeof(AdventureRoadListReqNetTask).Name) { }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnAdventureRoadListAck += OnAdventureRoadListAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnAdventureRoadListAck -= OnAdventureRoadListAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnAdventureRoadListReq();
        }

        void OnAdventureRoadListAck(AdventureRoadListAck ack)
        {
            if (ack.Result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            // Only a Result of 0 counts as success; every other code reaching this line stops the
            // task as a failure.
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    // The same request as the one in Tasks, named here by the adventure screen.
    public class JuxianzhuangActiveInfoReqNetTask : Quaterex.ProjectM.Tasks.JuxianzhuangActiveInfoReqNetTask
    {
    }
}
