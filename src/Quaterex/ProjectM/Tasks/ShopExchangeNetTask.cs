/*
 * Sends one shop purchase and waits for the matching ack. The handler is registered before the
 * request goes out and removed on unregister. The ack is kept in Ack and sets isSuccess before
 * Stop, so onStop handlers can read the result code.
 */
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Buys a number of one offer of a shop; Result 0 is success, and the ack stays in Ack for the
    /// caller.
    /// </summary>
    public class ShopExchangeNetTask : NetworkTransactionTask
    {
        private int _shopType;
        private int _shopItemId;
        private int _index;
        private int _count;

        public ShopExchangeAck Ack { get; private set; }

        public ShopExchangeNetTask(int shopType, int shopItemId, int index, int count)
            : base(typeof(ShopExchangeNetTask).Name)
        {
            _shopType = shopType;
            _shopItemId = shopItemId;
            _index = index;
            _count = count;
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            // Subscribed on register so the ack cannot arrive before a handler is listening.
            GameClient.instance.playerContext.EventOnShopExchangeAck += OnShopExchangeAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnShopExchangeAck -= OnShopExchangeAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            // The request is sent only after the base start has run.
            GameClient.instance.playerContext.OnShopExchangeReq(_shopType, _shopItemId, _index, _count);
        }

        private void OnShopExchangeAck(ShopExchangeAck ack)
        {
            // Stored before Stop so callers reading Ack in onStop see it; the result code is also
            // kept on failure.
            Ack = ack;
            // Only result 0 counts as success; any other code is left in Ack for the caller.
            isSuccess = ack.Result == 0;
            Stop();
        }
    }
}
