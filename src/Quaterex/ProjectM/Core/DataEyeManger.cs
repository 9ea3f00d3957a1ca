/*
 * Turns each analytics call into one log line: every public method passes a label and its
 * arguments to Report, which writes "DataEye", the label, and the arguments joined by commas. A
 * single shared instance is made when the class is first used. The login and account calls read
 * the user id from GameClient.instance, so GameClient's Awake must have run first.
 */
namespace Quaterex.ProjectM.Core
{
    /// <summary>
    /// The game's analytics calls. The outside analytics service can't be had here, so each call is
    /// written to the log.
    /// </summary>
    public class DataEyeManger
    {
        public static readonly DataEyeManger instance = new DataEyeManger();

        private static void Report(string what, params object[] args)
        {
            // LevelFail("3-2", "timeout") logs "DataEye LevelFail 3-2,timeout". OnEvent without a
            // label logs its id followed by a bare comma.
            Debug.Log("DataEye " + what + " " + string.Join(",", args));
        }

        public void OnEvent(string eventId, string label = "") { Report("OnEvent", eventId, label); }
        public void OnLoginSuccess() { Report("OnLoginSuccess", GameClient.instance.UserUID); }
        public void SetAccount() { Report("SetAccount", GameClient.instance.UserUID); }
        public void OnLevelUp(int level) { Report("OnLevelUp", level); }
        public void LevelBegin(int levelId, string levelName) { Report("LevelBegin", levelId, levelName); }
        public void LevelComplete(string levelName) { Report("LevelComplete", levelName); }
        public void LevelFail(string levelName, string reason) { Report("LevelFail", levelName, reason); }
        public void OnChargeSuccess(string orderId) { Report("OnChargeSuccess", orderId); }
        public void CoinGain(object reason, string coinType, object gain, object left) { Report("CoinGain", reason, coinType, gain, left); }
        public void CoinLost(object reason, string coinType, object lost, object left) { Report("CoinLost", reason, coinType, lost, left); }
    }
}
