/*
 * Manages one TCP connection to the game server. A login call starts a background thread that
 * connects, sends the login request and then reads frames, turning each result into an action on a
 * concurrent queue that Tick drains on the game thread. Sends may come from either thread and are
 * serialized by a lock, which also guards setting and clearing the client and stream. Close
 * compares against the current stream, so an old reader thread never tears down or reports on a
 * newer connection.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Quaterex.ProjectM.Protocol;

namespace Quaterex.ProjectM.LibClient
{
    /// <summary>
    /// The game server connection over TCP (frames as in <see cref="MessageCodec"/>). A socket
    /// thread connects and reads; what it gets is queued and handed to the handler by
    /// <see cref="Tick"/>, which the game calls each frame.
    /// </summary>
    public class Connection
    {
        private readonly IClientEventHandler _handler;
        private readonly ConcurrentQueue<Action> _events = new ConcurrentQueue<Action>();
        private readonly object _sendLock = new object();
        private TcpClient _client;
        private NetworkStream _stream;
        private string _address;
        private int _port;

        public Connection(IClientEventHandler handler)
        {
            _handler = handler;
        }

        private bool IsConnected
        {
            // True only after the socket thread has connected and published the stream, not while
            // it is still connecting.
            get { return _stream != null; }
        }

        public virtual bool LoginByAuthToken(string address, int port, string authToken, string clientVersion, string deviceId, string realmId)
        {
            // Kept for LoginBySessionToken, which reconnects to the same server.
            _address = address;
            _port = port;
            var req = new LoginByAuthTokenReq { AuthToken = authToken, ClientVersion = clientVersion, DeviceId = deviceId, RealmId = realmId };
            return Start(req);
        }

        public virtual bool LoginBySessionToken(string token, string clientVersion)
        {
            // Without an earlier LoginByAuthToken there is no server to reach.
            if (_address == null || string.IsNullOrEmpty(token))
            {
                return false;
            }
            var req = new LoginBySessionTokenReq { SessionToken = token, ClientVersion = clientVersion };
            // Sent on the open connection; otherwise a new connection is made to the stored
            // address.
            return IsConnected ? SendMessage(req) : Start(req);
        }

        public virtual bool SendMessage(object msg)
        {
            // Read once, so a concurrent Close cannot null the stream between the check and the
            // write.
            NetworkStream stream = _stream;
            // A type without a CMD returns false here rather than letting Encode throw.
            if (stream == null || msg == null || MessageCodec.GetCmd(msg.GetType()) == 0)
            {
                return false;
            }
            try
            {
                byte[] frame = MessageCodec.Encode(msg);
                lock (_sendLock)
                {
                    stream.Write(frame, 0, frame.Length);
                }
                return true;
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                Debug.LogError("Connection send fail: " + e.Message);
                // OnSendDataFail is queued even when another thread had already closed this
                // stream.
                Close(stream);
                _events.Enqueue(_handler.OnSendDataFail);
                return false;
            }
        }

        public virtual void Disconnect()
        {
            Close(_stream);
        }

        /// <summary>Hands the queued messages and events to the handler, on the caller's thread.</summary>
        public virtual void Tick()
        {
            Action action;
            while (_events.TryDequeue(out action))
            {
                action();
            }
        }

        private bool Start(object loginReq)
        {
            if (IsConnected)
            {
                Disconnect();
            }
            // Copied so the thread uses this call's target even if a later login changes the
            // fields.
            string address = _address;
            int port = _port;
            var thread = new Thread(() => Run(address, port, loginReq));
            thread.IsBackground = true;
            thread.Start();
            // Always true; connect and login outcomes arrive later through the handler.
            return true;
        }

        private void Run(string address, int port, object loginReq)
        {
            var client = new TcpClient();
            try
            {
                client.Connect(address, port);
            }
            catch (SocketException e)
            {
                Debug.LogError("Connection to " + address + ":" + port + " failed: " + e.Message);
                client.Dispose();
                _events.Enqueue(_handler.OnConnectFail);
                return;
            }
            client.NoDelay = true;
            NetworkStream stream = client.GetStream();
            lock (_sendLock)
            {
                _client = client;
                _stream = stream;
            }
            // On failure, SendMessage has already closed the stream and queued OnSendDataFail.
            if (!SendMessage(loginReq))
            {
                return;
            }
            try
            {
                int cmd;
                object msg;
                while (MessageCodec.ReadFrame(stream, out cmd, out msg))
                {
                    Dispatch(cmd, msg);
                }
                // A clean end of stream reports OnDisconnected only if this stream was still
                // current. After Disconnect, the reader's Close finds the stream replaced or
                // cleared and queues nothing.
                if (Close(stream))
                {
                    _events.Enqueue(_handler.OnDisconnected);
                }
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is ProtoBuf.ProtoException || e is ObjectDisposedException)
            {
                if (Close(stream))
                {
                    Debug.LogError("Connection receive fail: " + e.Message);
                    _events.Enqueue(_handler.OnRecvDataFail);
                }
            }
        }

        /// <summary>
        /// Runs on the socket thread, so it only queues handler calls. The two login acks go to
        /// their own handler methods, and everything else goes to OnMessage.
        /// </summary>
        private void Dispatch(int cmd, object msg)
        {
            if (msg == null)
            {
                Debug.LogError("Connection: unknown msgId " + cmd);
                return;
            }
            var authAck = msg as LoginByAuthTokenAck;
            var sessionAck = msg as LoginBySessionTokenAck;
            if (authAck != null)
            {
                _events.Enqueue(() => _handler.OnLoginByAuthTokenAck(authAck.Result, authAck.SessionToken));
            }
            else if (sessionAck != null)
            {
                _events.Enqueue(() => _handler.OnLoginBySessionTokenAck(sessionAck.Result));
            }
            else
            {
                _events.Enqueue(() => _handler.OnMessage(msg, cmd));
            }
        }

        /// <summary>Closes the stream if it is still the current one; false if it was already closed.</summary>
        private bool Close(NetworkStream stream)
        {
            lock (_sendLock)
            {
                if (stream == null || _stream != stream)
                {
                    return false;
                }
                _stream = null;
                // This runs under the lock, so a send in progress finishes before the client is
                // disposed.
                _client.Dispose();
                _client = null;
                return true;
            }
        }
    }
}
