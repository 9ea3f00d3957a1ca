// Stand-in for the platforms' payment side (billing) on 127.0.0.1; no payment is ever made here:
// - GET /billing/?receipt-data=..&ProductId=..&transactionId=..&UserId=..&ServerName=.. (the App Store
//   receipt that the iOS Taiwan provider forwards) answers "unpaid", or "success" once a test's own call
//   SetPaid(transactionId) has marked that transaction paid;
// - POST /MyCard/Auth.aspx (MyCard's payment authorisation) answers JSON {ReturnCode, ReturnMsg, AuthCode,
//   TradeSeq}: an authorisation code for a trade that names its FacTradeSeq and Amount (ReturnCode "1"),
//   else ReturnCode "0". An authorisation is no payment.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace BillingStub
{
    public class Billing
    {
        private readonly HashSet<string> _paid = new HashSet<string>();
        private readonly List<string> _received = new List<string>();
        private HttpListener _listener;

        public int Port { get; private set; }

        /// <summary>Every request's path and query (and form, for a post) so far, in order.</summary>
        public List<string> Received
        {
            get { lock (_received) { return new List<string>(_received); } }
        }

        /// <summary>Marks a transaction paid; for a test's own use only.</summary>
        public void SetPaid(string transactionId)
        {
            lock (_paid)
            {
                _paid.Add(transactionId);
            }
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
                    HttpListenerRequest request = context.Request;
                    string form = new StreamReader(request.InputStream).ReadToEnd();
                    lock (_received)
                    {
                        _received.Add(request.Url.AbsolutePath + request.Url.Query + (form.Length > 0 ? " " + form : ""));
                    }
                    string answer;
                    if (request.Url.AbsolutePath.StartsWith("/billing"))
                    {
                        answer = Receipt(request.QueryString["transactionId"]);
                    }
                    else if (request.Url.AbsolutePath.EndsWith("/Auth.aspx") && request.HttpMethod == "POST")
                    {
                        answer = MyCardAuth(System.Web.HttpUtility.ParseQueryString(form));
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                        answer = "";
                    }
                    Console.WriteLine("Billing: " + request.HttpMethod + " " + request.Url.PathAndQuery + " -> " + answer);
                    byte[] body = Encoding.UTF8.GetBytes(answer);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
            {
            }
        }

        private string Receipt(string transactionId)
        {
            lock (_paid)
            {
                return transactionId != null && _paid.Contains(transactionId) ? "success" : "unpaid";
            }
        }

        private static string MyCardAuth(System.Collections.Specialized.NameValueCollection form)
        {
            bool ok = !string.IsNullOrEmpty(form["FacTradeSeq"]) && !string.IsNullOrEmpty(form["Amount"]);
            return JsonSerializer.Serialize(new
            {
                ReturnCode = ok ? "1" : "0",
                ReturnMsg = ok ? "" : "FacTradeSeq and Amount are needed",
                AuthCode = ok ? Guid.NewGuid().ToString("N") : "",
                TradeSeq = ok ? "MC" + form["FacTradeSeq"] : "",
            });
        }
    }
}
