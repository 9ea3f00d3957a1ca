// Stand-in for the game server: the mail box. The kept MailBriefListAck is the player's mails (it also answers
// MailBriefListReq); a mail's title, text and attachment are its MailInfo row. A collected mail is deleted.
using System.Collections.Generic;
using System.Linq;
using Quaterex.ProjectM.Protocol;

namespace GameServerStub
{
    public partial class GameServer
    {
        private List<ProMailBriefInfo> Mails
        {
            get { return _state.Get<MailBriefListAck>().MailList; }
        }

        private IEnumerable<object> Answer(MailDetailInfoReq req)
        {
            ProMailBriefInfo mail = Mails.Find(m => m.InstanceId == req.InstanceId);
            if (mail == null)
            {
                return new object[] { new MailDetailInfoAck { Result = -1 } };
            }
            mail.IsRead = true;
            var detail = new ProMailDetailInfo { InstanceId = mail.InstanceId, ConfigId = mail.ConfigId, IsRead = true };
            return new object[] { new MailDetailInfoAck { MailInfo = detail } };
        }

        private IEnumerable<object> Answer(MailAttachmentReq req)
        {
            ProMailBriefInfo mail = Mails.Find(m => m.InstanceId == req.InstanceId && m.IsAttach);
            if (mail == null)
            {
                return new object[] { new MailAttachmentAck { Result = -1, InstanceId = req.InstanceId } };
            }
            List<object> replies = Give(CollectAttachment(mail));
            replies.Add(new MailAttachmentAck { InstanceId = mail.InstanceId });
            return replies;
        }

        private IEnumerable<object> Answer(MailAttachmentCollectionAllReq req)
        {
            var ack = new MailAttachmentCollectionAllAck();
            foreach (ProMailBriefInfo mail in Mails.Where(m => m.IsAttach).ToList())
            {
                ack.Attachment.AddRange(CollectAttachment(mail));
                ack.Count++;
            }
            List<object> replies = Give(ack.Attachment);
            replies.Add(ack);
            return replies;
        }

        /// <summary>Deletes the mail and returns the drops of its MailInfo row's attachment.</summary>
        private List<ProDropItemInfo> CollectAttachment(ProMailBriefInfo mail)
        {
            Mails.Remove(mail);
            return Data.GetMailInfo(mail.ConfigId).Attachment
                .Select(c => new ProDropItemInfo { Id = c.Id, Num = c.Num, Type = (int)c.Type }).ToList();
        }
    }
}
