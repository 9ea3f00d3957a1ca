/*
 * Fills the common screen with two lines, the player's account id and the client version from the
 * preferences.
 */
using Quaterex.ProjectM.Core;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows the account and the client version.
    /// </summary>
    public class SettingsUITask : CommonScreenUITask
    {
        public const string strPrefKeyForFacebookBinding = "FacebookBinding";

        public SettingsUITask() : base(typeof(SettingsUITask).Name)
        {
        }

        protected override void CollectLines(List<string> lines)
        {
            // Each line is a localized format with its value filled in.
            lines.Add(Text("SettingsUI_Account", "Account {0}", GameClient.instance.UserUID));
            lines.Add(Text("SettingsUI_Version", "Version {0}", GameClient.instance.preferences.ClientVersion));
        }
    }
}
