/*
 * Exercises the martial-arts list: enhancing, reforming, combining fragments and equipping on a
 * card. The server's player file is edited in the field initialiser. The constructor logs in and
 * opens the list, and xUnit repeats both for each test. BagScreen.RowOf locates a row by its
 * displayed name, and BagScreen.Player reads the client's player state.
 */
using System;
using System.Linq;
using GameServerStub;
using Newtonsoft.Json.Linq;
using Quaterex.ProjectM.Protocol;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    public class KongfuTests : IDisposable
    {
        /// <summary>The default player; Tiger Palm holds 200 experience, and every fragment of Still Lake Breathing is held.</summary>
        private readonly GameServer _server = new GameServer(TestGame.PlayerFile(p =>
        {
            // Index 1 of the kept list is the entry given 200 experience, the art consumed in the
            // enhance test.
            p["Kept"]["KongfuListAck"]["Kongfu"][1]["TotalExp"] = 200;
            ((JArray)p["Kept"]["KongfuFragmentListAck"]["Fragment"]).Add(new JObject { ["KongfuId"] = 3001,
                ["Fragment"] = new JArray(Enumerable.Range(0, 10).Select(i => new JObject { ["Index"] = i, ["Num"] = 1 })) });
        }));

        public KongfuTests()
        {
            TestGame.StartAndLogin(_server);
            TestGame.ClickAndWait("KongfuButton", "KongfuListUI/FragmentButton");
        }

        public void Dispose()
        {
            _server.Stop();
        }

        [Fact]
        public void EnhancingConsumesTheChosenMartialArts()
        {
            TestGame.ClickAndWait(BagScreen.RowOf("Still Lake Breathing") + "/KongfuEnhanceButton", "TipLabel \"Still Lake Breathing: exp 0/300");
            TestGame.ClickAndWait(BagScreen.RowOf("Tiger Palm") + "/SelectButton", "IconMark");
            TestGame.ClickAndWait("KongfuListUI/ConfirmButton", "TipsBoxUI/Text \"Still Lake Breathing: Lv.2\"");

            Assert.True(BagScreen.Shows(BagScreen.RowOf("Still Lake Breathing") + "/LVValueLabel \"2/10\""));
            // The art consumed as material is gone from the list after the enhance.
            Assert.False(BagScreen.Shows("NameLabel \"Tiger Palm\""));
        }

        [Fact]
        public void ReformingPaysTheTablesSilverAndItemsUntilTheyRunShort()
        {
            TestGame.ClickAndWait(BagScreen.RowOf("Tiger Palm") + "/KongfuEnhanceButton", "KongfuListUI/ReformButton");
            TestGame.ClickAndWait("KongfuListUI/ReformButton", "TipsBoxUI/Text \"Tiger Palm: reform +1\"");
            Assert.True(BagScreen.Shows(BagScreen.RowOf("Tiger Palm") + "/Reform/ReformValueUILabel \"1\""));
            // 25000 starting silver less the 800 the first reform costs.
            Assert.Equal(25000 - 800, BagScreen.Player.gameMoney);

            TestGame.ClickAndWait("KongfuListUI/ReformButton", "TipsBoxUI/Text \"Not enough silver or items to reform\"");
            // The second reform was refused on the client, so only one KongfuReformReq reached the
            // server.
            Assert.Single(_server.Received.OfType<KongfuReformReq>());
        }

        [Fact]
        public void FragmentsCombineOnlyWhenEveryOneIsHeld()
        {
            TestGame.ClickAndWait("KongfuListUI/FragmentButton", "LVValueLabel \"10/10\"");
            // Tiger Palm holds 2 of its 10 fragments, so the combine is refused and no request is
            // sent.
            TestGame.ClickAndWait(BagScreen.RowOf("Tiger Palm") + "/SelectButton", "TipsBoxUI/Text \"Not enough fragments: 2/10\"");
            Assert.Empty(_server.Received.OfType<KongfuFragmentCombineReq>());

            TestGame.ClickAndWait(BagScreen.RowOf("Still Lake Breathing") + "/SelectButton", "TipsBoxUI/Text \"Combined: Still Lake Breathing\"");
            Assert.False(BagScreen.Shows("NameLabel \"Still Lake Breathing\""));
            // The player already owned one art 3001, so the combine leaves two instances with that
            // KongfuId.
            Assert.Equal(2, BagScreen.Player.clientKongfuDict.Values.Count(k => k.KongfuId == 3001));
        }

        [Fact]
        public void SettingAMartialArtPutsItInTheCardsSlotOfItsSubType()
        {
            TestGame.ClickAndWait("KongfuListUI/SetButton", "EquipButton");
            TestGame.ClickAndWait(BagScreen.RowOf("Tiger Palm") + "/EquipButton", "CardChooser/CardButton1 button=on \"Su Yan\"");
            TestGame.ClickAndWait("CardChooser/CardButton1", "TipsBoxUI/Text \"Su Yan now wears Tiger Palm\"");

            Assert.True(BagScreen.Shows(BagScreen.RowOf("Tiger Palm") + "/EquipedWithMark/EquipedWithCardNameLabel \"Su Yan\""));
            // Card 1 of the battle team is Su Yan. Slot 1 of its kongfu list now holds the
            // instance with id 3002.
            Assert.Equal(3002ul, BagScreen.Player.battleTeamCardList[1].kongfuList[1].InstanceId);
        }
    }
}
