/*
 * Four request-and-reply tasks for martial arts, each a NetworkTransactionTask built the same way:
 * the constructor keeps the request's arguments, RegisterNetworkEvent adds the ack handler after
 * the base's connection-loss handlers, StartNetWorking sends the request through the player
 * context, and OnAck sets isSuccess and calls Stop. The base OnStart registers before it sends, so
 * an ack that comes at once still finds its handler. Stop leads to UnregisterNetworkEvent, which
 * removes the ack handler before the base removes its own. Enhance and reform read the ack's
 * Result, while combine and set count any ack of their type as success.
 */
using System.Collections.Generic;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>Enhances a martial art by consuming others; the ack's result 0 is success.</summary>
    internal class KongfuEnhanceNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// The instance id of the martial art being enhanced; it is sent as the first argument of
        /// OnKongfuEnhance.
        /// </summary>
        private ulong _target;
        /// <summary>
        /// Stored as the caller's own list, not a copy, so it is read only when StartNetWorking
        /// sends the request.
        /// </summary>
        private List<ulong> _materials;

        public KongfuEnhanceNetTask(ulong target, List<ulong> materials) : base(typeof(KongfuEnhanceNetTask).Name)
        {
            _target = target;
            _materials = materials;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            // Added after the base handlers, so a lost connection and this ack both stop the same
            // task.
            GameClient.instance.playerContext.EventOnKongfuEnhanceAck += OnAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            // Removed before the base handlers, in the reverse order of RegisterNetworkEvent.
            GameClient.instance.playerContext.EventOnKongfuEnhanceAck -= OnAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            // Sent only after RegisterNetworkEvent has run, because the base OnStart calls it
            // first.
            GameClient.instance.playerContext.OnKongfuEnhance(_target, _materials);
        }

        private void OnAck(KongfuEnhanceAck msg)
        {
            // Any result other than 0 is a failure; for example, Result 3 leaves isSuccess false.
            isSuccess = msg.Result == 0;
            // Stop ends the wait and, through OnStop, removes this handler, so a later ack is not
            // counted again.
            Stop();
        }
    }

    /// <summary>Reforms a martial art one level; the ack's result 0 is success.</summary>
    internal class KongfuReformNetTask : NetworkTransactionTask
    {
        private ulong _target;

        public KongfuReformNetTask(ulong target) : base(typeof(KongfuReformNetTask).Name)
        {
            _target = target;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnKongfuReformAck += OnAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnKongfuReformAck -= OnAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            // The reform request carries only the target's instance id.
            GameClient.instance.playerContext.OnKongfuReform(_target);
        }

        private void OnAck(KongfuReformAck msg)
        {
            isSuccess = msg.Result == 0;
            Stop();
        }
    }

    /// <summary>Combines a martial art from its fragments; the ack has no result, so its coming is success.</summary>
    internal class KongfuFragmentCombineNetTask : NetworkTransactionTask
    {
        private int _kongfuId;

        public KongfuFragmentCombineNetTask(int kongfuId) : base(typeof(KongfuFragmentCombineNetTask).Name)
        {
            _kongfuId = kongfuId;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnKongfuFragmentCombineAck += OnAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnKongfuFragmentCombineAck -= OnAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            // The martial art is named by its config id, not by an instance id.
            GameClient.instance.playerContext.OnKongfuFragmentCombineReq(_kongfuId);
        }

        private void OnAck(KongfuFragmentCombineAck msg)
        {
            // The message's fields are not read.
            isSuccess = true;
            Stop();
        }
    }

    /// <summary>Sets a martial art in a slot of a team card; the ack has no result, so its coming is success.</summary>
    internal class KongfuSetNetTask : NetworkTransactionTask
    {
        private ClientCardInfo _card;
        private int _kongfuIndex;
        private ulong _kongfuInstanceId;

        public KongfuSetNetTask(ClientCardInfo card, int kongfuIndex, ulong kongfuInstanceId) : base(typeof(KongfuSetNetTask).Name)
        {
            _card = card;
            _kongfuIndex = kongfuIndex;
            _kongfuInstanceId = kongfuInstanceId;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnKongfuSetAck += OnAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnKongfuSetAck -= OnAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            // The team slot is read from the card when the request is sent, so it is the slot the
            // card holds at that moment.
            GameClient.instance.playerContext.OnBattleTeamChangeKongfu(_card.BattleTeamSlotIndex, _kongfuIndex, _kongfuInstanceId);
        }

        private void OnAck(KongfuSetAck msg)
        {
            isSuccess = true;
            Stop();
        }
    }
}
