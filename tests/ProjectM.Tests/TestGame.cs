using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Tasks;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    /// <summary>
    /// The boot scene for a test: the previous test's GameClient and screens go, a fresh GameClient comes.
    /// </summary>
    static class TestGame
    {
        static GameObject boot;

        public static GameClient Boot()
        {
            if (boot != null)
            {
                // The screens unhook from the player's context as they stop, so it must exist by then.
                Init();
                UITaskManager.Instance.StopUITask("MainSceneUITask");
                UITaskManager.Instance.StopUITask("LoginTask");
                GameClient.instance.ClearForReturnToLogin();
                Object.Destroy(boot);
                Engine.RunFrames(1);
            }
            boot = new GameObject("GameClient");
            return boot.AddComponent<GameClient>();
        }

        /// <summary>What the login does before it connects: the config and the player's context.</summary>
        public static PlayerContext Init()
        {
            var init = GameClient.instance.InitlizeForGameStart(ok => Assert.True(ok));
            while (init.MoveNext()) { }
            return GameClient.instance.playerContext;
        }
    }
}
