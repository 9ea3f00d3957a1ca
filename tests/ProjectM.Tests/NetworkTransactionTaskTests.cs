/*
 * Tests the network request tasks end to end. The client connects either to the stub game server
 * or to a raw TCP listener that never answers. Pump advances Unity frames and ticks TaskManager
 * until its condition holds, its frame cap is reached, or 10 seconds pass. Each test checks how a
 * task ends: isSuccess on a reply, and isRelogin on dirty data or a lost socket.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GameServerStub;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LibClient;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Tasks;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    public class NetworkTransactionTaskTests
    {
        const string Token = "1|hero1|hero1|secret|play8MobileSDK|0|0";

        static PlayerContext Context()
        {
            TestGame.Boot();
            return TestGame.Init();
        }

        static void Pump(Func<bool> done, int maxFrames = 600)
        {
            var watch = Stopwatch.StartNew();
            // The 10-second wall clock cap bounds the loop even if frames run fast. Pump never
            // asserts, so callers check state afterwards.
            for (int i = 0; i < maxFrames && !done() && watch.ElapsedMilliseconds < 10000; i++)
            {
                Engine.RunFrames(1);
                TaskManager.Instance.Tick();
                // The short sleep gives the socket threads time to deliver between ticks.
                Thread.Sleep(2);
            }
        }

        [Fact]
        public void ReplyFromTheServerEndsTheTaskWithItsAck()
        {
            var server = new GameServer();
            // Port 0 lets the server pick a free port, which server.Port then reports.
            server.Start(0);
            bool loggedIn = false;
            PlayerContext ctx = Context();
            // A result of 0 from the login ack marks the login as succeeded.
            ctx.EventOnLoginByAuthTokenAck += r => loggedIn = r == 0;
            ctx.StartGameAuthLogin("127.0.0.1", server.Port, Token, "1");
            Pump(() => loggedIn);

            var task = new FaceBookShareReqNetTask();
            bool stopped = false;
            task.onStop += t => stopped = true;
            task.Start();
            Pump(() => stopped);
            Assert.True(task.isSuccess);
            Assert.False(task.isRelogin);
            Assert.NotNull(task.Msg);

            // Result -100 is dirty data: the task stops as a relogin and the context is made afresh.
            var rename = new PlayerNameChangeReqNetTask("x", false);
            rename.Start();
            ((IClientEventHandler)ctx).OnMessage(new PlayerNameChangeAck { Result = -100 }, PlayerNameChangeAck.CMD);
            Assert.Equal(TaskState.Stopped, rename.state);
            Assert.True(rename.isRelogin);
            Assert.NotSame(ctx, GameClient.instance.playerContext);
            server.Stop();
        }

        [Fact]
        public void NoReplyTimesOutAndALostConnectionIsARelogin()
        {
            // Accepts one connection but never writes, so every request on it goes unanswered.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            TcpClient silent = null;
            listener.BeginAcceptTcpClient(ar => silent = listener.EndAcceptTcpClient(ar), null);
            Context().StartGameAuthLogin("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, Token, "1");
            Pump(() => silent != null);
            // A few frames let the login request go out on the silent socket before the task
            // starts.
            Pump(() => false, 5);

            var task = new GalleryInfoReqNetTask();
            task.Start();
            // With no reply the task stops on its own, neither successful nor a relogin.
            Pump(() => task.state == TaskState.Stopped);
            Assert.False(task.isSuccess);
            Assert.False(task.isRelogin);

            task = new GalleryInfoReqNetTask();
            task.Start();
            // Closing the socket while a request is pending makes the task stop as a relogin,
            // checked within 100 frames.
            silent.Close();
            listener.Stop();
            Pump(() => task.state == TaskState.Stopped, 100);
            Assert.True(task.isRelogin);
        }
    }
}
