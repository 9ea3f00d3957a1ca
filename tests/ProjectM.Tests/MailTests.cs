/*
 * Checks the mail screens against the stub server's default mailbox. The first test reads a mail
 * with an attachment, collects it, collects all the rest, and then collects again with nothing
 * left. The second test opens a plain mail and confirms it. Request counts in Received separate
 * the single-collect request from the collect-all request.
 */
using System;
using System.Linq;
using GameServerStub;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Tasks;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    public class MailTests : IDisposable
    {
        private readonly GameServer _server = new GameServer();

        public void Dispose()
        {
            _server.Stop();
        }

        [Fact]
        public void MailsAreReadTheirAttachmentsCollectedOneThenAllAndThenNoneIsLeft()
        {
            TestGame.StartAndLogin(_server);
            TestGame.ClickAndWait("MailButton", "MailGrid/Mail3/MailButton");

            TestGame.ClickAndWait("Mail3/MailButton", "Thank you for your patience");
            Assert.Contains("Stamina Bun x2", Engine.Show());
            Assert.Contains("Mail3/MailStateSprite sprite=MailOpened", Engine.Show());
            // Confirming a mail with an attachment collects it and shows the reward list.
            TestGame.ClickAndWait("MailDetailInfoUI/ConfirmButton", "GetItemUI/ContentLabel \"Get\nStamina Bun x2\nSilver x1000\"");
            // A collected mail leaves the list.
            Assert.True(TestGame.FramesUntil(() => !Engine.Show().Contains("Mail3")));
            // 25000 starting silver plus the attachment's 1000 gives 26000.
            Assert.Contains("MainSceneUI/GameMoneyLabel \"26000\"", Engine.Show());
            Engine.Click("GetItemUI/CloseButton");

            TestGame.ClickAndWait("ButtonGetAllMail", "GetItemUI/ContentLabel \"Get\nGold x50\"");
            // 300 starting gold plus the remaining attachments' 50 gives 350.
            Assert.Contains("MainSceneUI/GoldMoneyLabel \"350\"", Engine.Show());
            Engine.Click("GetItemUI/CloseButton");
            TestGame.ClickAndWait("ButtonGetAllMail", "TipsBoxUI/Text \"No mail holds an attachment to collect\"");
            Assert.Single(_server.Received.OfType<MailAttachmentReq>());
            // Two collect-all requests, so the empty second collect still reached the server
            // before the tip appeared.
            Assert.Equal(2, _server.Received.OfType<MailAttachmentCollectionAllReq>().Count());
        }

        [Fact]
        public void AMailWithoutAttachmentIsOnlyReadAndConfirmCloses()
        {
            TestGame.StartAndLogin(_server);
            TestGame.ClickAndWait("MailButton", "MailGrid/Mail1/MailButton");

            TestGame.ClickAndWait("Mail1/MailButton", "MailDetailInfoUI/ContentLabel \"Welcome to the valley\nYour journey starts");
            Assert.DoesNotContain("Attachment:", Engine.Show());
            Engine.Click("MailDetailInfoUI/ConfirmButton");
            Assert.True(TestGame.FramesUntil(() => !Engine.Show().Contains("MailDetailInfoUI/ContentLabel")));
            Assert.Contains("Mail1/MailStateSprite sprite=MailOpened", Engine.Show());
            // Confirming a mail without an attachment only closes it and sends no collect request.
            Assert.Empty(_server.Received.OfType<MailAttachmentReq>());
        }
    }
}
