/*
 * Each class here wraps one card or item request as a NetworkTransactionTask, and all of them
 * follow the same order. RegisterNetworkEvent subscribes a reply handler on
 * GameClient.instance.playerContext, calling the base first. StartNetWorking calls the base and
 * then sends the request with the values the constructor stored. UnregisterNetworkEvent removes
 * the handler before calling the base. Each handler turns the reply into isSuccess and calls Stop.
 * The exception is a result of -100, which goes to ReturnToLoginByDirtyData instead of Stop. Some
 * tasks keep the reply in public fields for the code that waits on onStop.
 */
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.ClientLogicData;

namespace Quaterex.ProjectM.Tasks
{
    // Card and item requests: each sends one request and stops on its reply.
    public class BattleTeamCardChangeNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Team slot index, sent as uint together with the two card instance ids.
        /// </summary>
        private int _index;
        private ulong _srcCardInstanceId;
        private ulong _destCardInstanceId;

        public BattleTeamCardChangeNetTask(int index, ulong srcCardInstanceId, ulong destCardInstanceId) : base(typeof(BattleTeamCardChangeNetTask).Name)
        {
            _index = index;
            _srcCardInstanceId = srcCardInstanceId;
            _destCardInstanceId = destCardInstanceId;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            // Subscribed before StartNetWorking sends, so the reply handler is in place when the
            // request goes out.
            GameClient.instance.playerContext.EventOnBattleTeamChangeCardAck += OnBattleTeamChangeCardAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            // Removed before the base unregisters, mirroring the register order.
            GameClient.instance.playerContext.EventOnBattleTeamChangeCardAck -= OnBattleTeamChangeCardAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            // The int index is cast to uint; in an unchecked context a negative index such as -1
            // is sent as 4294967295.
            GameClient.instance.playerContext.OnBattleTeamChangeCard((uint)_index, _srcCardInstanceId, _destCardInstanceId);
        }

        /// <summary>
        /// Gets the bare int result rather than an ack message, so nothing else of the reply is
        /// kept.
        /// </summary>
        void OnBattleTeamChangeCardAck(int result)
        {
            // On -100 the handler returns without setting isSuccess or calling Stop.
            if (result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            // Only 0 counts as success; any other value, for example -1 or 3, still stops the
            // task, but as a failure.
            isSuccess = result == 0;
            Stop();
        }
    }

    /// <summary>
    /// Same flow as the card change task above, but for the accompany card of a team slot, with its
    /// own event and request call.
    /// </summary>
    public class BattleTeamChangeAccompanyCardNetTask : NetworkTransactionTask
    {
        private int _index;
        private ulong _srcCardInstanceId;
        private ulong _destCardInstanceId;

        public BattleTeamChangeAccompanyCardNetTask(int index, ulong srcCardInstanceId, ulong destCardInstanceId) : base(typeof(BattleTeamChangeAccompanyCardNetTask).Name)
        {
            _index = index;
            _srcCardInstanceId = srcCardInstanceId;
            _destCardInstanceId = destCardInstanceId;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnBattleTeamChangeAccompanyCardAck += OnBattleTeamChangeAccompanyCardAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnBattleTeamChangeAccompanyCardAck -= OnBattleTeamChangeAccompanyCardAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnBattleTeamChangeAccompanyCard((uint)_index, _srcCardInstanceId, _destCardInstanceId);
        }

        void OnBattleTeamChangeAccompanyCardAck(int result)
        {
            if (result == -100)
            {
                ReturnToLoginByDirtyData();
                return;
            }
            isSuccess = result == 0;
            Stop();
        }
    }

    /// <summary>
    /// Sends a card instance id and the continuous flag, then reads Result from the CardEnhanceAck
    /// it gets back.
    /// </summary>
    public class CardEnhanceReqTask : NetworkTransactionTask
    {
        private ulong _cardInstanceId;
        /// <summary>
        /// Passed through to OnCardEnhanceReq unchanged; nothing in this task reads it.
        /// </summary>
        private bool _isContinuous;

        public CardEnhanceReqTask(ulong cardInstanceId, bool isContinuous) : base(typeof(CardEnhanceReqTask).Name)
        {
            _cardInstanceId = cardInstanceId;
            _isContinuous = isContinuous;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnCardEnhanceAck += OnCardEnhanceAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnCardEnhanceAck -= OnCardEnhanceAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnCardEnhanceReq(_cardInstanceId, _isContinuous);
        }

        /// <summary>
        /// Only ack.Result is read: -100 goes to the relogin path, 0 means success, and anything
        /// else is a failure.
        /// </summary>
        void OnCardEnhanceAck(CardEnhanceAck ack)
        {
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
    /// Sends only a card instance id and judges the CardEvolutionAck by its Result.
    /// </summary>
    public class CardEvolutionReqTask : NetworkTransactionTask
    {
        private ulong _cardInstanceId;

        public CardEvolutionReqTask(ulong cardInstanceId) : base(typeof(CardEvolutionReqTask).Name)
        {
            _cardInstanceId = cardInstanceId;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnCardEvolutionAck += OnCardEvolutionAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnCardEvolutionAck -= OnCardEvolutionAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnCardEvolutionReq(_cardInstanceId);
        }

        void OnCardEvolutionAck(CardEvolutionAck ack)
        {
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
    /// Sends a card instance id and a xueWei id, and keeps the whole reply for the caller.
    /// </summary>
    public class CardJinMaiChongXueReqTask : NetworkTransactionTask
    {
        private ulong _cardInstanceId;
        private uint _xueWeiId;
        /// <summary>
        /// Msg and Result are public so an onStop listener can read the reply after the task stops.
        /// </summary>
        public CardJinMaiChongXueAck Msg;
        public int Result;

        public CardJinMaiChongXueReqTask(ulong cardInstanceId, uint xueWeiId) : base(typeof(CardJinMaiChongXueReqTask).Name)
        {
            _cardInstanceId = cardInstanceId;
            _xueWeiId = xueWeiId;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnCardJinMaiChongXueAck += OnCardJinMaiChongXueAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnCardJinMaiChongXueAck -= OnCardJinMaiChongXueAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnCardJinMaiChongXueReq(_cardInstanceId, _xueWeiId);
        }

        void OnCardJinMaiChongXueAck(CardJinMaiChongXueAck ack)
        {
            // Stored before the -100 check, so Msg and Result hold the reply even on the relogin
            // path.
            Msg = ack;
            Result = ack.Result;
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
    /// Sends one card instance id and judges the CardOverFlyAck by its Result.
    /// </summary>
    public class CardOverflyReqTask : NetworkTransactionTask
    {
        private ulong _cardInstanceId;

        public CardOverflyReqTask(ulong cardInstanceId) : base(typeof(CardOverflyReqTask).Name)
        {
            _cardInstanceId = cardInstanceId;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnCardOverFlyAck += OnCardOverFlyAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnCardOverFlyAck -= OnCardOverFlyAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnCardOverFlyReq(_cardInstanceId);
        }

        void OnCardOverFlyAck(CardOverFlyAck ack)
        {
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
    /// Sends a card instance id with the lock flag; any reply ends the task.
    /// </summary>
    public class CardSetLockReqTask : NetworkTransactionTask
    {
        private ulong _cardInstanceId;
        private bool _isLock;
        public CardSetLockAck Msg;

        public CardSetLockReqTask(ulong cardInstanceId, bool isLock) : base(typeof(CardSetLockReqTask).Name)
        {
            _cardInstanceId = cardInstanceId;
            _isLock = isLock;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnCardSetLockAck += OnCardSetLockAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnCardSetLockAck -= OnCardSetLockAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnCardSetLock(_cardInstanceId, _isLock);
        }

        void OnCardSetLockAck(CardSetLockAck ack)
        {
            Msg = ack;
            // No result field is checked here: every reply counts as success, and the caller
            // inspects Msg itself.
            isSuccess = true;
            Stop();
        }
    }

    /// <summary>
    /// Uses an item by its config ID, with a count and an index, and keeps the reply.
    /// </summary>
    public class ItemUseNetTask : NetworkTransactionTask
    {
        private int _count;
        private int _index;
        /// <summary>
        /// Public so callers can still see which item was used once the task has stopped.
        /// </summary>
        public ClientItemInfo ItemInfo;
        public ItemUseAck Msg;

        /// <summary>
        /// Callers that leave out index send 0.
        /// </summary>
        public ItemUseNetTask(ClientItemInfo itemInfo, int count, int index = 0) : base(typeof(ItemUseNetTask).Name)
        {
            ItemInfo = itemInfo;
            _count = count;
            _index = index;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnItemUseAck += OnItemUseAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnItemUseAck -= OnItemUseAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            // The request carries ItemInfo.confItem.ID rather than an instance id, so ItemInfo and
            // its confItem must be set before the task starts.
            GameClient.instance.playerContext.OnItemUseReq(ItemInfo.confItem.ID, _count, _index);
        }

        /// <summary>
        /// As with the lock task, every reply sets isSuccess to true, and the outcome is left in
        /// Msg.
        /// </summary>
        void OnItemUseAck(ItemUseAck ack)
        {
            Msg = ack;
            isSuccess = true;
            Stop();
        }
    }
}
