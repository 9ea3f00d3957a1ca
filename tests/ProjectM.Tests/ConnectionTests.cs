/*
 * Exercises the networking layer without the game: a Connection is driven by Tick calls and
 * reports through an IClientEventHandler that records events and messages. Tests talk either to
 * the GameServer stub, for a real login and player data, or to a one-shot raw TCP server that
 * replies with chosen bytes to test framing and error paths.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GameServerStub;
using Newtonsoft.Json.Linq;
using Quaterex.ProjectM.LibClient;
using Quaterex.ProjectM.Protocol;
using Xunit;

namespace ProjectM.Tests
{
    public class ConnectionTests
    {
        private class Handler : IClientEventHandler
        {
            public readonly List<string> Events = new List<string>();
            public readonly List<object> Messages = new List<object>();
            public int? LoginResult;

            public void OnMessage(object msg, int msgId)
            {
                // Each delivered message must arrive with the command id the codec assigns to its
                // type.
                Assert.Equal(MessageCodec.GetCmd(msg.GetType()), msgId);
                Messages.Add(msg);
            }
            public void OnConnectFail() { Events.Add("ConnectFail"); }
            /// <summary>
            /// Kept apart from Events so tests can wait on the login result alone.
            /// </summary>
            public void OnLoginByAuthTokenAck(int result, string sessionToken) { LoginResult = result; }
            public void OnLoginBySessionTokenAck(int result) { Events.Add("SessionLogin " + result); }
            public void OnDisconnected() { Events.Add("Disconnected"); }
            public void OnSendDataFail() { Events.Add("SendDataFail"); }
            public void OnRecvDataFail() { Events.Add("RecvDataFail"); }
        }

        private static void Pump(Connection conn, Func<bool> done)
        {
            // Ticks the connection every 5 ms until the condition holds or 5 seconds pass; the
            // final assert fails the test on a timeout.
            var watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 5000)
            {
                conn.Tick();
                Thread.Sleep(5);
            }
            Assert.True(done());
        }

        [Fact]
        public void LoginThenPlayerInfoReqBringsThePlayerFromTheServerJson()
        {
            var server = new GameServer();
            // Port 0 lets the OS choose a free port, read back through server.Port.
            server.Start(0);
            var handler = new Handler();
            var conn = new Connection(handler);
            Assert.True(conn.LoginByAuthToken("127.0.0.1", server.Port, "1|hero1|hero1|secret|play8MobileSDK|0|0", "1.0", "dev", "1"));
            Pump(conn, () => handler.LoginResult != null);
            Assert.Equal(0, handler.LoginResult);

            Assert.True(conn.SendMessage(new PlayerInfoReq()));
            Pump(conn, () => handler.Messages.Exists(m => m is PlayerInitEndNtf));
            // PlayerInfoAck is the first message, followed by the rest of the initial data up to
            // PlayerInitEndNtf.
            var info = Assert.IsType<PlayerInfoAck>(handler.Messages[0]);
            string json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "player.json"));
            Assert.Equal((string)JObject.Parse(json)["PlayerInfo"]["Name"], info.Name);
            // The card count must match the Kept CardsListAck in the same player.json the stub
            // serves.
            Assert.Equal(((JArray)JObject.Parse(json)["Kept"]["CardsListAck"]["Cards"]).Count, handler.Messages.OfType<CardsListAck>().Single().Cards.Count);
            conn.Disconnect();
            server.Stop();
        }

        [Fact]
        public void MalformedTokenIsRefused()
        {
            var server = new GameServer();
            server.Start(0);
            var handler = new Handler();
            var conn = new Connection(handler);
            // The stub answers this token with a non-zero result, and the client never goes on to
            // send PlayerInfoReq.
            conn.LoginByAuthToken("127.0.0.1", server.Port, "1|u7|other|pw", "1.0", "dev", "1");
            Pump(conn, () => handler.LoginResult != null);
            Assert.NotEqual(0, handler.LoginResult);
            Assert.False(server.Received.Exists(m => m is PlayerInfoReq));
            server.Stop();
        }

        /// <summary>A raw server that answers the first frame with the given bytes, one byte per write.</summary>
        private static int RawServer(byte[] reply)
        {
            // Listening starts before the port is returned, so the client's connect is queued even
            // if the thread has not yet reached AcceptTcpClient.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    client.NoDelay = true;
                    NetworkStream stream = client.GetStream();
                    // Reads and discards the client's first frame, the login request, before
                    // replying.
                    MessageCodec.ReadFrame(stream, out _, out _);
                    foreach (byte b in reply)
                    {
                        // One byte per write with a short pause makes the client receive frames
                        // split over many reads.
                        stream.WriteByte(b);
                        Thread.Sleep(1);
                    }
                    // Holding the socket briefly lets the client read everything before the close
                    // arrives as a disconnect.
                    Thread.Sleep(200);
                }
                listener.Stop();
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        [Fact]
        public void FramesSplitOverReadsAndUnknownCmdAreHandled()
        {
            // The leading bytes come before two encoded acks; the handler must end with the login
            // result and only the PlayerInfoAck, so whatever these bytes form never reaches
            // OnMessage.
            var reply = new List<byte> { 0, 0, 0, 2, 0, 0, 0x7f, 0x7f, 9, 9 };
            reply.AddRange(MessageCodec.Encode(new LoginByAuthTokenAck { Result = 0, SessionToken = "s" }));
            reply.AddRange(MessageCodec.Encode(new PlayerInfoAck { Name = "split" }));
            var handler = new Handler();
            var conn = new Connection(handler);
            conn.LoginByAuthToken("127.0.0.1", RawServer(reply.ToArray()), "t", "1.0", "dev", "1");
            Pump(conn, () => handler.Events.Contains("Disconnected"));
            Assert.Equal(0, handler.LoginResult);
            Assert.Equal("split", Assert.IsType<PlayerInfoAck>(Assert.Single(handler.Messages)).Name);
        }

        [Fact]
        public void OversizedFrameIsAReceiveFailure()
        {
            var handler = new Handler();
            var conn = new Connection(handler);
            conn.LoginByAuthToken("127.0.0.1", RawServer(new byte[] { 0x7f, 0, 0, 0, 0, 0, 0, 1 }), "t", "1.0", "dev", "1");
            Pump(conn, () => handler.Events.Count > 0);
            // The only event is RecvDataFail, with no Disconnected after it, and the connection
            // refuses to send afterwards.
            Assert.Equal(new[] { "RecvDataFail" }, handler.Events);
            Assert.False(conn.SendMessage(new PlayerInfoReq()));
        }
    }
}
