using Quaterex.ProjectM.LibClient;

namespace Quaterex.ProjectM.Core
{
    /// <summary>
    /// A connection that reaches no server, for playing offline: it accepts the login at once and keeps
    /// what is sent to itself.
    /// </summary>
    public class FakeLibClient : Connection
    {
        private readonly IClientEventHandler _handler;

        public FakeLibClient(PlayerContext playerContext)
            : base(playerContext)
        {
            _handler = playerContext;
        }

        public override bool LoginByAuthToken(string address, int port, string authToken, string clientVersion, string deviceId, string realmId)
        {
            _handler.OnLoginByAuthTokenAck(0, authToken);
            return true;
        }

        public override bool SendMessage(object msg)
        {
            Debug.Log("FakeLibClient keeps " + msg.GetType().Name);
            return true;
        }
    }
}
