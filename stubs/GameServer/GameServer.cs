// Stand-in for the game server: accepts the client's logins on 127.0.0.1 and answers each request from a small
// player state (player.json, PlayerState.cs) that the requests change. The handlers stand one file per job.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Quaterex.ProjectM.ConfigDataLoader;
using Quaterex.ProjectM.LibClient;
using Quaterex.ProjectM.Protocol;

namespace GameServerStub
{
    public partial class GameServer
    {
        private readonly PlayerState _state;
        private readonly List<object> _received = new List<object>();
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private readonly HashSet<string> _sessions = new HashSet<string>();
        private TcpListener _listener;

        public GameServer(string playerFile = null)
        {
            string path = playerFile ?? Path.Combine(AppContext.BaseDirectory, "player.json");
            _state = PlayerState.Parse(File.ReadAllText(path));
        }

        /// <summary>Each request type's handler: a method Answer(XReq) in one of this class's files.</summary>
        private static readonly Dictionary<Type, MethodInfo> Handlers = typeof(GameServer)
            .GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
            .Where(m => m.Name == "Answer" && m.GetParameters().Length == 1)
            .ToDictionary(m => m.GetParameters()[0].ParameterType);

        private static ClientConfigDataLoader _data;

        /// <summary>The configuration tables the client reads, from the server's own copy.</summary>
        protected static ClientConfigDataLoader Data
        {
            get { return _data ?? (_data = new ClientConfigDataLoader(Path.Combine(AppContext.BaseDirectory, "ConfigData"))); }
        }

        public int Port { get; private set; }

        /// <summary>Every message received so far, in order.</summary>
        public List<object> Received
        {
            get { lock (_received) { return new List<object>(_received); } }
        }

        public void Start(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Stop();
            lock (_clients)
            {
                foreach (TcpClient client in _clients)
                {
                    client.Dispose();
                }
                _clients.Clear();
            }
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    lock (_clients)
                    {
                        _clients.Add(client);
                    }
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
            }
        }

        private void Serve(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            bool loggedIn = false;
            try
            {
                int cmd;
                object msg;
                while (MessageCodec.ReadFrame(stream, out cmd, out msg))
                {
                    if (msg == null)
                    {
                        Console.Error.WriteLine("GameServer: unknown msgId " + cmd);
                        continue;
                    }
                    lock (_received)
                    {
                        _received.Add(msg);
                    }
                    foreach (object reply in Reply(msg, ref loggedIn))
                    {
                        byte[] frame = MessageCodec.Encode(reply);
                        stream.Write(frame, 0, frame.Length);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is ObjectDisposedException)
            {
                Console.Error.WriteLine("GameServer: connection closed: " + e.Message);
            }
            client.Dispose();
        }

        private IEnumerable<object> Reply(object msg, ref bool loggedIn)
        {
            var authReq = msg as LoginByAuthTokenReq;
            var sessionReq = msg as LoginBySessionTokenReq;
            if (authReq != null)
            {
                var ack = new LoginByAuthTokenAck { Result = CheckAuthToken(authReq.AuthToken) };
                if (ack.Result == 0)
                {
                    ack.SessionToken = Guid.NewGuid().ToString("N");
                    lock (_sessions)
                    {
                        _sessions.Add(ack.SessionToken);
                    }
                }
                loggedIn = ack.Result == 0;
                return new object[] { ack };
            }
            if (sessionReq != null)
            {
                lock (_sessions)
                {
                    loggedIn = sessionReq.SessionToken != null && _sessions.Contains(sessionReq.SessionToken);
                }
                return new object[] { new LoginBySessionTokenAck { Result = loggedIn ? 0 : -1 } };
            }
            if (!loggedIn)
            {
                Console.Error.WriteLine("GameServer: " + msg.GetType().Name + " before login, ignored");
                return new object[0];
            }
            lock (_state)
            {
                MethodInfo handler;
                if (Handlers.TryGetValue(msg.GetType(), out handler))
                {
                    return ((IEnumerable<object>)handler.Invoke(this, new[] { msg })).ToList();
                }
                string name = msg.GetType().Name;
                string ackName = name.EndsWith("Req") ? name.Substring(0, name.Length - 3) + "Ack" : null;
                object kept = ackName == null ? null : _state.Find(ackName);
                if (kept != null)
                {
                    return new[] { kept };
                }
                Console.Error.WriteLine("GameServer: no answer to " + name);
                return new object[0];
            }
        }

        private IEnumerable<object> Answer(PlayerInfoReq req)
        {
            var info = new PlayerInfoAck();
            CopyFields(_state.PlayerInfo, info);
            info.FightPower = TeamFightPower;
            info.GuildPrayLeftCount = _state.Get<GuildPrayInfoAck>().PrayCountLeft;
            info.ServerCurrentTime = Info.ServerCurrentTime = DateTime.Now.Ticks;
            yield return info;
            yield return ConfigDataMD5();
            yield return StrengthEnergy();
            foreach (string name in _state.StartUp)
            {
                yield return _state.Find(name);
            }
            foreach (UserChatInfoNtf chat in _state.Chat)
            {
                yield return chat;
            }
            yield return new PlayerInitEndNtf();
        }

        /// <summary>The MD5 of each configuration file the server has, for the client to compare with its own.</summary>
        private static ConfigDataMD5Ntf ConfigDataMD5()
        {
            var ntf = new ConfigDataMD5Ntf();
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "ConfigData")))
            {
                ntf.FileList.Add(Path.GetFileName(file));
                ntf.MD5List.Add(Quaterex.ProjectM.MD5.getMd5String(File.ReadAllBytes(file)));
            }
            return ntf;
        }

        /// <summary>
        /// 0 for a token "1|account|account|password|platform|0|0" whose account and password player.json
        /// keeps; -5 for an unknown account or a wrong password; -1 for a token of another form.
        /// </summary>
        private int CheckAuthToken(string token)
        {
            string[] parts = (token ?? string.Empty).Split('|');
            if (parts.Length != 7 || parts[0] != "1" || parts[1].Length == 0 || parts[1] != parts[2])
            {
                return -1;
            }
            string password;
            lock (_state)
            {
                return _state.Accounts.TryGetValue(parts[1], out password) && password == parts[3] ? 0 : -5;
            }
        }

        /// <summary>Copies each property of src to the property of the same name and type in dest.</summary>
        private static void CopyFields(object src, object dest)
        {
            foreach (PropertyInfo from in src.GetType().GetProperties())
            {
                PropertyInfo to = dest.GetType().GetProperty(from.Name);
                if (to == null || to.PropertyType != from.PropertyType)
                {
                    continue;
                }
                if (to.CanWrite)
                {
                    to.SetValue(dest, from.GetValue(src));
                }
                else if (typeof(IList).IsAssignableFrom(to.PropertyType))
                {
                    var list = (IList)to.GetValue(dest);
                    foreach (object item in (IList)from.GetValue(src))
                    {
                        list.Add(item);
                    }
                }
            }
        }
    }
}
