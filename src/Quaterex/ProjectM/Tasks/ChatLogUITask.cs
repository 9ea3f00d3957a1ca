/*
 * Builds the screen's lines from the player context's Word chat log entries, then appends the
 * caller's text as the last line.
 */
using Quaterex.ProjectM.Core;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows the world chat log, after a text the caller may hand in.
    /// </summary>
    public class ChatLogUITask : CommonScreenUITask
    {
        private string _text;

        public ChatLogUITask() : base(typeof(ChatLogUITask).Name)
        {
        }

        public void SetupForStart(string text)
        {
            _text = text;
        }

        protected override void CollectLines(List<string> lines)
        {
            foreach (ChatLogItem item in GameClient.instance.playerContext.GetChatLogListForLogType(ChatLogItem.ChatLogType.Word))
            {
                // An entry without a UserMessage shows as empty content; without a sender name,
                // the line is the content alone, otherwise "sender: content".
                string content = item.UserMessage != null ? item.UserMessage.Content : "";
                lines.Add(string.IsNullOrEmpty(item.FormUserName) ? content : item.FormUserName + ": " + content);
            }
            // A null or empty text adds no line.
            if (!string.IsNullOrEmpty(_text))
            {
                lines.Add(_text);
            }
        }
    }
}
