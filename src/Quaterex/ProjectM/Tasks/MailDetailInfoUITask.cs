using Quaterex.ProjectM.Protocol;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows a mail read from the list.
    /// </summary>
    public class MailDetailInfoUITask : CommonScreenUITask
    {
        private ProMailDetailInfo _mailInfo;

        public MailDetailInfoUITask() : base(typeof(MailDetailInfoUITask).Name)
        {
        }

        public void SetupForStart(ProMailDetailInfo mailInfo)
        {
            _mailInfo = mailInfo;
        }

        protected override void CollectLines(List<string> lines)
        {
            lines.Add(Text("MailDetail_Id", "Mail {0}", _mailInfo.InstanceId));
            if (_mailInfo.DeleteAfterRead)
            {
                lines.Add(Text("MailDetail_DeleteAfterRead", "Deleted after reading"));
            }
        }
    }
}
