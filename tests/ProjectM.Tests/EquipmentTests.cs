/*
 * Covers the equipment and Kongfu lists: selling, decomposing, equipping a card, combining
 * fragments, enhancing, reforming and detail links. The class's server starts from a level-5
 * player, which caps enhancing at 10; the one test that needs a higher cap starts its own server.
 * Tests drive screens by clicks and waits, find rows by item name through BagScreen.RowOf, and
 * read results back from BagScreen.Player and the stub's received requests.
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
    public class EquipmentTests : IDisposable
    {
        /// <summary>A level-5 player: enhancing stops at level 10.</summary>
        private readonly GameServer _server = new GameServer(TestGame.PlayerFile(p => p["PlayerInfo"]["Level"] = 5));

        public EquipmentTests()
        {
            TestGame.StartAndLogin(_server);
        }

        public void Dispose()
        {
            _server.Stop();
        }

        private static void OpenEquipment()
        {
            // Waits for SellButton as the sign that the list has opened.
            TestGame.ClickAndWait("EquipmentButton", "EquipListUI/SellButton");
        }

        [Fact]
        public void SellingOffersOnlyUnwornPiecesAndPaysTheirPrice()
        {
            OpenEquipment();
            TestGame.ClickAndWait("EquipListUI/SellButton", "EquipListUI/TipLabel \"Choose the equipment to sell\"");
            // Willow Sword is worn, so the sell list leaves it out.
            Assert.False(BagScreen.Shows("NameLabel \"Willow Sword\""));
            TestGame.ClickAndWait(BagScreen.RowOf("Quilted Vest") + "/SelectButton", "IconMark");
            TestGame.ClickAndWait("EquipListUI/ConfirmButton", "TipsBoxUI/Text \"Sold for 500 silver\"");

            // 25500 is a start of 25000 plus the 500 paid; the enhance test's 24100 is the same
            // start less its 900 cost.
            Assert.Equal(25500, BagScreen.Player.gameMoney);
            Assert.False(BagScreen.Shows("NameLabel \"Quilted Vest\""), Engine.Show());
            Assert.True(BagScreen.Shows("EquipListUI/SellButton"));
        }

        [Fact]
        public void DecomposingGivesRefiningStonesByStar()
        {
            OpenEquipment();
            TestGame.ClickAndWait("EquipListUI/DecomposeButton", "EquipListUI/CancelButton");
            // Confirming with nothing chosen is refused with a tip.
            TestGame.ClickAndWait("EquipListUI/ConfirmButton", "TipsBoxUI/Text \"Choose at least one\"");
            TestGame.ClickAndWait(BagScreen.RowOf("Jade Pendant") + "/SelectButton", "IconMark");
            TestGame.ClickAndWait("EquipListUI/ConfirmButton", "TipsBoxUI/Text \"Decomposed into refining stones\"");

            // Item 4006 is asserted as 4 plus 3, the count before the decompose plus what the
            // pendant gave.
            Assert.Equal(4u + 3u, BagScreen.Player.GetItemCountById(4006));
            Assert.False(BagScreen.Shows("NameLabel \"Jade Pendant\""));
        }

        [Fact]
        public void SettingAPieceMovesItToTheChosenCard()
        {
            OpenEquipment();
            TestGame.ClickAndWait("EquipListUI/SetButton", "EquipButton");
            // The card chooser lists team cards by position, and CardButton1, the second, is Su
            // Yan.
            TestGame.ClickAndWait(BagScreen.RowOf("Willow Sword") + "/EquipButton", "CardChooser/CardButton1 button=on \"Su Yan\"");
            TestGame.ClickAndWait("CardChooser/CardButton1", "TipsBoxUI/Text \"Su Yan now wears Willow Sword\"");

            Assert.True(BagScreen.Shows(BagScreen.RowOf("Willow Sword") + "/EquipedWithMark/EquipedWithCardNameLabel \"Su Yan\""));
            // Instance 2001 is now the first equipment of team card 1, and team card 0 wears
            // nothing, so the piece moved and was not duplicated.
            Assert.Equal(2001ul, BagScreen.Player.battleTeamCardList[1].equipList[0].InstanceId);
            Assert.DoesNotContain(BagScreen.Player.battleTeamCardList[0].equipList, e => e != null);
        }

        [Fact]
        public void FragmentsCombineOnlyWhenEnoughAreHeld()
        {
            OpenEquipment();
            // The fragment list shows held over needed: 12/10 for the vest and 4/10 for the
            // pendant.
            TestGame.ClickAndWait("EquipListUI/FragmentButton", "LVValueLabel \"12/10\"");
            TestGame.ClickAndWait(BagScreen.RowOf("Jade Pendant") + "/SelectButton", "TipsBoxUI/Text \"Not enough fragments: 4/10\"");
            // A short count is refused on the client, so no EquipFragmentCombineReq is sent.
            Assert.Empty(_server.Received.OfType<EquipFragmentCombineReq>());

            TestGame.ClickAndWait(BagScreen.RowOf("Quilted Vest") + "/SelectButton", "TipsBoxUI/Text \"Combined: Quilted Vest\"");
            // Combining spends ten fragments, 12/10 becoming 2/10, and adds a second equipment
            // with EquipId 2002 to the client's list.
            Assert.True(BagScreen.Shows(BagScreen.RowOf("Quilted Vest") + "/LVValueLabel \"2/10\""));
            Assert.Equal(2, BagScreen.Player.clientEquipDict.Values.Count(e => e.EquipId == 2002));
        }

        [Fact]
        public void EnhancingShowsWhatItGaveAndStopsAtTwiceThePlayersLevel()
        {
            OpenEquipment();
            TestGame.ClickAndWait(BagScreen.RowOf("Willow Sword") + "/EquipEnhanceButton", "NextAttack/NextAttackValueLabel \"55\"");
            // The next level costs 900, which is why silver reads 24100 after the single enhance.
            Assert.True(BagScreen.Shows("EnhaceInfoRightRoot/ConsumeValueLabel \"900\""));

            TestGame.ClickAndWait("EquipEnhanceReformUI/EnhaceButton", "EnhanceResultNormal/LevelUpValueLabel \"+1\"");
            Assert.True(BagScreen.Shows("EnhanceResultNormal/AttackValueLabel \"+5\""));
            Assert.True(BagScreen.Shows("EquipEnhanceReformUI/BasicLevelValueLabel \"3/10\""));
            Assert.Equal(24100, BagScreen.Player.gameMoney);

            // Auto enhance goes from 3 to the cap of 10 and is shown as a critical result of +7.
            TestGame.ClickAndWait("EquipEnhanceReformUI/AutoEnhaceButton", "EnhanceResultCritical/LevelUpValueLabel \"+7\"");
            Assert.True(BagScreen.Shows("EquipEnhanceReformUI/BasicLevelValueLabel \"10/10\""));
            TestGame.ClickAndWait("EquipEnhanceReformUI/EnhaceButton", "TipsBoxUI/Text \"Enhance level cannot pass twice your level\"");
            // Two requests in all, one for the single enhance and one for the auto enhance; the
            // refused press sends none.
            Assert.Equal(2, _server.Received.OfType<EquipEnhanceReq>().Count());
        }

        /// <summary>At level 20 the cap is 40: the enhance cost table reaches it.</summary>
        [Fact]
        public void EnhancingGoesOnPastLevelTenToTwiceAHigherLevel()
        {
            var server = new GameServer(TestGame.PlayerFile(p =>
            {
                p["PlayerInfo"]["GameMoney"] = 300000;
                // The first equipment entry starts at enhance level 10, with 300000 silver to
                // spend.
                p["Kept"]["EquipListAck"]["Equip"][0]["EnhanceLevel"] = 10;
            }));
            try
            {
                TestGame.StartAndLogin(server);
                OpenEquipment();
                TestGame.ClickAndWait(BagScreen.RowOf("Willow Sword") + "/EquipEnhanceButton", "EnhaceInfoRightRoot/ConsumeValueLabel \"3300\"");
                TestGame.ClickAndWait("EquipEnhanceReformUI/AutoEnhaceButton", "EquipEnhanceReformUI/BasicLevelValueLabel \"40/40\"");
                // Each level costs 300 times the level reached (3300 for level 11), and Range(11,
                // 30) yields levels 11 to 40, so 300 × 765 = 229500 is spent and 70500 remains.
                Assert.Equal(300000 - 300 * Enumerable.Range(11, 30).Sum(), BagScreen.Player.gameMoney);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void AReformRollIsKeptOnlyWhenAccepted()
        {
            OpenEquipment();
            TestGame.ClickAndWait(BagScreen.RowOf("Willow Sword") + "/EquipEnhanceButton", "EquipEnhanceReformUI/ReformTab");
            TestGame.ClickAndWait("EquipEnhanceReformUI/ReformTab", "ReformPropertyHP/ValueLabel \"0/100\"");
            TestGame.ClickAndWait("EquipEnhanceReformUI/Reform1Button", "EquipEnhanceReformUI/GiveUpButton");
            TestGame.ClickAndWait("EquipEnhanceReformUI/GiveUpButton", "EquipEnhanceReformUI/Reform1Button");
            // Giving up leaves the HP reform at 0/100.
            Assert.True(BagScreen.Shows("ReformPropertyHP/ValueLabel \"0/100\""));

            TestGame.ClickAndWait("EquipEnhanceReformUI/Reform1Button", "EquipEnhanceReformUI/AcceptButton");
            TestGame.ClickAndWait("EquipEnhanceReformUI/AcceptButton", "TipsBoxUI/Text \"Reform saved\"");
            int hp = BagScreen.Player.clientEquipDict[2001].ReformInfo.HP;
            // The accepted roll gives HP between 0 and 60, and the screen must show that same
            // stored value.
            Assert.InRange(hp, 0, 60);
            Assert.True(BagScreen.Shows("ReformPropertyHP/ValueLabel \"" + hp + "/100\""));
            // Two refining stones remain after the two single rolls.
            Assert.Equal(2u, BagScreen.Player.GetItemCountById(4006));

            // Five advanced rolls want ten stones and 100 gold.
            Assert.True(Engine.Click("ReformInfoDownRoot/ReformCheckBox2"));
            TestGame.ClickAndWait("EquipEnhanceReformUI/Reform5Button", "TipsBoxUI/Text \"Not enough refining stones\"");
            // Both single rolls, the one given up and the one accepted, were sent; the refused
            // five-roll adds none.
            Assert.Equal(2, _server.Received.OfType<EquipReformReq>().Count());
        }

        [Fact]
        public void ADetailShowsTheCardsItLinksWith()
        {
            OpenEquipment();
            TestGame.ClickAndWait(BagScreen.RowOf("Willow Sword") + "/IconSprite", "LinkItem0/LinkCardNameLabel \"Lin Feng\"");
            Assert.True(BagScreen.Shows("EquipKongfuDetailUI/StarLabel \"Star 3\""));
            // Only one linked card is listed for the sword.
            Assert.False(BagScreen.Shows("LinkItem1"));
            TestGame.ClickAndWait("EquipKongfuDetailUI/CloseButton", "EquipListUI/SellButton");

            TestGame.ClickAndWait("EquipListUI/ReturnButton", "MainSceneUI/KongfuButton");
            TestGame.ClickAndWait("KongfuButton", "KongfuListUI/DecomposeButton");
            // For the Kongfu, the third link row, LinkItem2, names Mei Lan.
            TestGame.ClickAndWait(BagScreen.RowOf("Still Lake Breathing") + "/IconSprite", "LinkItem2/LinkCardNameLabel \"Mei Lan\"");
        }

        [Fact]
        public void DecomposingAMartialArtTakesOnlyUnwornOnesForCardSoul()
        {
            TestGame.ClickAndWait("KongfuButton", "KongfuListUI/DecomposeButton");
            TestGame.ClickAndWait("KongfuListUI/DecomposeButton", "KongfuListUI/CancelButton");
            // Still Lake Breathing is worn, so it is not offered for decomposing.
            Assert.False(BagScreen.Shows("NameLabel \"Still Lake Breathing\""));
            TestGame.ClickAndWait(BagScreen.RowOf("Tiger Palm") + "/SelectButton", "IconMark");
            TestGame.ClickAndWait("KongfuListUI/ConfirmButton", "TipsBoxUI/Text \"Decomposed into hero soul\"");

            Assert.Equal(40 + 3, BagScreen.Player.CardSoul);
            Assert.False(BagScreen.Shows("NameLabel \"Tiger Palm\""));
        }
    }
}
