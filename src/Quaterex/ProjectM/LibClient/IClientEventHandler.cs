namespace Quaterex.ProjectM.LibClient
{
    /// <summary>
    /// Receives what the connection brings: messages and connection events, always on the thread
    /// that calls <see cref="Connection.Tick"/>.
    /// </summary>
    public interface IClientEventHandler
    {
        void OnMessage(object msg, int msgId);
        void OnConnectFail();
        void OnLoginByAuthTokenAck(int result, string sessionToken);
        void OnLoginBySessionTokenAck(int result);
        void OnDisconnected();
        void OnSendDataFail();
        void OnRecvDataFail();
    }
}
