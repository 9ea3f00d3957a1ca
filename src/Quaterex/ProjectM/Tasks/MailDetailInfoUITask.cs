/*
 * Shows one mail and lets its attachment be collected. SetupForStart keeps the detail message, and
 * its ConfigId picks the MailInfo config row each time the title, text or attachment is read.
 * HasAttachment is checked live against the player context's brief list, both when the lines are
 * collected and when confirm is pressed. Confirm sends MailAttachmentReqNetTask, and on success it
 * updates the mail's state, pauses, and opens GetItemUITask with the config's items.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows a mail read from the list: its title, text and attachment (from the MailInfo row).
    /// Confirm collects the attachment while the mail still holds it; close goes back to the list.
    /// </summary>
    public class MailDetailInfoUITask : CommonScreenUITask
    {
        /// <summary>
        /// Must be set through SetupForStart before the lines are collected, as every property
        /// reads it.
        /// </summary>
        private ProMailDetailInfo _mailInfo;

        public MailDetailInfoUITask() : base(typeof(MailDetailInfoUITask).Name)
        {
            _returnAction = () => { };
        }

        public void SetupForStart(ProMailDetailInfo mailInfo)
        {
            _mailInfo = mailInfo;
        }

        private ConfMailInfo MailConf
        {
            get { return LogicDataHelper.ConfigDataLoader.GetMailInfo(_mailInfo.ConfigId); }
        }

        private List<ProDropItemInfo> Attachment
        {
            // Built anew on each read from the config's attachment, with Type cast to int for
            // ProDropItemInfo.
            get { return MailConf.Attachment.ConvertAll(c => new ProDropItemInfo { Id = c.Id, Num = c.Num, Type = (int)c.Type }); }
        }

        /// <summary>The attachment is still there while the brief list marks the mail as holding one.</summary>
        private bool HasAttachment
        {
            get
            {
                ProMailBriefInfo brief;
                // A mail missing from the brief dictionary counts as having no attachment.
                return GameClient.instance.playerContext.MailBriefInfoDic.TryGetValue(_mailInfo.InstanceId, out brief) && brief.IsAttach;
            }
        }

        protected override void CollectLines(List<string> lines)
        {
            lines.Add(MailConf.Title);
            lines.Add(MailConf.Content);
            if (HasAttachment)
            {
                lines.Add(Text("MailDetailUI_Attachment", "Attachment:"));
                lines.AddRange(Attachment.ConvertAll(DropItemText));
                lines.Add(Text("MailDetailUI_GetAward", "Collect"));
            }
            if (_mailInfo.DeleteAfterRead)
            {
                lines.Add(Text("MailDetail_DeleteAfterRead", "Deleted after reading"));
            }
        }

        protected override void OnConfirmButtonClick()
        {
            // When input is ignored or there is nothing to collect, confirm acts as close.
            if (IsInputIgnored() || !HasAttachment)
            {
                OnCloseButtonClick();
                return;
            }
            // Blocked until the reply, so a second press cannot send another request.
            BlockUIInput();
            var netTask = new MailAttachmentReqNetTask { MailInstanceId = _mailInfo.InstanceId };
            netTask.onStop += task =>
            {
                UnblockUIInput();
                if (!netTask.isSuccess)
                {
                    // On failure the tip's fallback text is empty, and the screen stays open.
                    TipsBoxTask.Show(Text(netTask.isRelogin ? "NetTaskFailRelogin" : "NetTaskFail", string.Empty), 2);
                    return;
                }
                // The items come from the config row; they are taken before the state update and
                // the pause, then handed to GetItemUITask.
                List<ProDropItemInfo> items = Attachment;
                GameClient.instance.playerContext.UpdateMailAttachmentState(_mailInfo.InstanceId);
                Pause();
                UITaskManager.Instance.StartUITask<GetItemUITask>(typeof(GetItemUITask).Name, getItemTask =>
                {
                    getItemTask.SetupForStart(items);
                });
            };
            netTask.Start();
        }
    }
}
