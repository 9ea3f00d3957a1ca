/*
 * Tests of the client's login and message handling against a stub server started on each test's
 * construction, with the engine booted and the player context set up by TestGame. Login subscribes
 * to the login answer, starts the auth login to the stub's port and waits for the result code, 0
 * meaning success. FramesUntil runs engine frames with short sleeps so that network replies can
 * arrive, then asserts the condition. The MD5 test feeds config notices straight into the
 * context's message handler.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using GameServerStub;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LibClient;
using Quaterex.ProjectM.Protocol;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    public class GameClientLoginTests : IDisposable
    {
        private readonly GameServer _server = new GameServer();
        private readonly PlayerContext _player;

        public GameClientLoginTests()
        {
            // The context later connects to whatever port the server reports through Port.
            _server.Start(0);
            TestGame.Boot();
            _player = TestGame.Init();
        }

        public void Dispose()
        {
            _server.Stop();
        }

        private static void FramesUntil(Func<bool> done)
        {
            // It checks at most 500 times, sleeping 5 ms between frames so the connection's
            // replies have time to arrive.
            for (int i = 0; i < 500 && !done(); i++)
            {
                Engine.RunFrames(1);
                Thread.Sleep(5);
            }
            // It asserts once more so a timeout fails the test here.
            Assert.True(done());
        }

        private int Login(string token)
        {
            int? result = null;
            // The handler is added on each call; each test logs in at most once.
            _player.EventOnLoginByAuthTokenAck += r => result = r;
            _player.StartGameAuthLogin("127.0.0.1", _server.Port, token, "1");
            FramesUntil(() => result != null);
            return result.Value;
        }

        [Fact]
        public void LoginBringsThePlayersStateFromTheServer()
        {
            // A token made by the context for the stub's account is accepted with code 0.
            Assert.Equal(0, Login(_player.CreateFakeAuthToken("hero1", "secret", "play8MobileSDK")));
            bool ended = false;
            _player.EventOnPlayerInitEndNtf += () => ended = true;
            // The player's state comes only after this request, and the init-end notice marks that
            // all of it has arrived.
            Assert.True(GameClient.instance.serverConnection.SendMessage(new PlayerInfoReq()));
            FramesUntil(() => ended);

            Assert.Equal("Tester", _player.bjName);
            Assert.Equal(20, (int)_player.bjLevel);
            Assert.Equal(25000, (int)_player.gameMoney);
            // The list keeps duplicates and the server's order.
            Assert.Equal(new List<int> { 1001, 1002, 1003, 1002, 1003, 1012, 1014 }, _player.clientCardInfoList.ConvertAll(c => c.CardId));
        }

        [Fact]
        public void WrongTokenIsRefused()
        {
            // A token for another account gets a nonzero code.
            Assert.NotEqual(0, Login("1|u1|someone-else|pw|play8MobileSDK|0|0"));
        }

        [Fact]
        public void ConfigMD5CheckReportsAMismatch()
        {
            var download = QuaterexDownloadManager.Instance;
            download.Initlize(GameClient.instance.preferences.DownloadRootURL);
            download.StartDownload();
            // The config digests can only be looked up once the download manager has the client
            // version, so it is ticked each frame until then.
            FramesUntil(() => { download.Tick(); return download.GetDownloadClientVersion() != null; });

            var results = new List<bool>();
            _player.EventOnConfigDataMD5Ntf += results.Add;
            var good = new ConfigDataMD5Ntf();
            good.FileList.Add("CardInfo.bin");
            // The good notice carries the digest the download manager holds for that file.
            good.MD5List.Add(download.GetConfigFileMD5("ConfigData/CardInfo.bin"));
            var bad = new ConfigDataMD5Ntf();
            bad.FileList.Add("CardInfo.bin");
            bad.MD5List.Add("00000000000000000000000000000000");
            ((IClientEventHandler)_player).OnMessage(good, ConfigDataMD5Ntf.CMD);
            ((IClientEventHandler)_player).OnMessage(bad, ConfigDataMD5Ntf.CMD);
            // Each notice raises one event: true for the matching digest, then false for the
            // other.
            Assert.Equal(new List<bool> { true, false }, results);
        }
    }
}
