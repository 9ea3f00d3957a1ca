// Stand-in for the login agent, the sign-in service that turns a platform SDK's login into the game's auth
// token. On 127.0.0.1 it answers GET /login/<channel><login string> with JSON {"Result", "Uid", "AuthToken"}:
// Result 0 and the game account's token for a login that accounts.json lists for that channel (as the
// platform would vouch for it) or for a tourist's code (?code=<a GUID>); Result -1 for any other login.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace LoginAgentStub
{
    public class LoginAgent
    {
        public class Login
        {
            public string Channel { get; set; }
            public string Query { get; set; }
            public string Account { get; set; }
            public string Password { get; set; }
        }

        /// <summary>The logins the agent signs in; Tourist's Channel and Query are not read.</summary>
        public class Accounts
        {
            public Login Tourist { get; set; }
            public List<Login> Logins { get; set; } = new List<Login>();
        }

        private readonly Accounts _accounts;
        private readonly List<string> _received = new List<string>();
        private HttpListener _listener;

        public LoginAgent(string accountsFile = null)
        {
            string path = accountsFile ?? Path.Combine(AppContext.BaseDirectory, "accounts.json");
            _accounts = JsonSerializer.Deserialize<Accounts>(File.ReadAllText(path));
        }

        public int Port { get; private set; }

        /// <summary>Every request's path and query so far, in order.</summary>
        public List<string> Received
        {
            get { lock (_received) { return new List<string>(_received); } }
        }

        /// <summary>Starts listening on 127.0.0.1 at the port (a free one for 0).</summary>
        public void Start(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = _listener.GetContext();
                    string path = context.Request.Url.AbsolutePath;
                    string query = context.Request.Url.Query;
                    lock (_received)
                    {
                        _received.Add(path + query);
                    }
                    byte[] body = Encoding.UTF8.GetBytes(Answer(Uri.UnescapeDataString(path.Substring(path.LastIndexOf('/') + 1)), query));
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
            {
            }
        }

        private string Answer(string channel, string query)
        {
            Login login = _accounts.Logins.FirstOrDefault(l => l.Channel == channel && l.Query == query);
            Guid tourist;
            if (login == null && query.StartsWith("?code=") && Guid.TryParse(query.Substring(6), out tourist))
            {
                login = _accounts.Tourist;
            }
            if (login == null)
            {
                Console.WriteLine("LoginAgent: refused " + channel + query);
                return JsonSerializer.Serialize(new { Result = -1 });
            }
            Console.WriteLine("LoginAgent: " + channel + query + " signs in " + login.Account);
            string token = string.Format("1|{0}|{0}|{1}|{2}|0|0", login.Account, login.Password, channel);
            return JsonSerializer.Serialize(new { Result = 0, Uid = login.Account, AuthToken = token });
        }
    }
}
