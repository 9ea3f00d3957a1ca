/*
 * Opens the login UI prefab directly from Resources and drives LoginUIController's server-list
 * mode without a server. The test checks that a clicked row raises EventOnServerItemButtonClick
 * with the ServerListItem it was built from. It also checks that a null first argument to
 * UpdateServerList hides the last-login row.
 */
using System.Collections.Generic;
using Quaterex.ProjectM.Core;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    public class LoginUIControllerTests
    {
        static LoginUIController Open(out GameObject go)
        {
            go = (GameObject)Object.Instantiate(Resources.Load<GameObject>("LoginUITest"));
            return go.GetComponentsInChildren<LoginUIController>(true)[0];
        }

        [Fact]
        public void ServerListRowHandsOverItsServerAndUnknownLastServersHide()
        {
            GameObject go;
            var ctrl = Open(out go);
            ServerListItem picked = null;
            ctrl.EventOnServerItemButtonClick += item => picked = item.mServerListItem;
            var second = new ServerListItem { ServerId = 2, ServerName = "Two" };
            ctrl.SwitchMode("ServerList");
            ctrl.UpdateServerList(null, second, new List<ServerListItem> { new ServerListItem { ServerId = 1, ServerName = "One" }, second });
            // One frame lets the list rows be built before they are inspected or clicked.
            Engine.RunFrames(1);

            Assert.False(ctrl.LastLoginServerItem.gameObject.activeSelf);
            Assert.True(Engine.Click("ServerListGrid/ServerItem2/ServerItemButton"));
            Assert.Same(second, picked);
            // Unity's Destroy takes effect at the end of the frame, so one more frame runs before
            // the test ends.
            Object.Destroy(go);
            Engine.RunFrames(1);
        }
    }
}
