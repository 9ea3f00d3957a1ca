/*
 * Drives the running client through the battle team, decompose, reborn and gallery screens against
 * a GameServer stub, clicking named UI objects and waiting for text in the engine's scene dump.
 * The constructor starts a fresh server and logs in for each test, and Dispose stops that server,
 * so every test begins from the same player data. Assertions mix what the scene shows, what the
 * client holds in CardScreens.Player and what the stub has received.
 */
using System;
using GameServerStub;
using Quaterex.ProjectM.Protocol;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    public class BattleTeamDecomposeGalleryTests : IDisposable
    {
        private readonly GameServer _server = new GameServer();

        public BattleTeamDecomposeGalleryTests()
        {
            TestGame.StartAndLogin(_server);
        }

        public void Dispose()
        {
            _server.Stop();
        }

        [Fact]
        public void AnEmptySlotTakesACardThroughItsCardScreen()
        {
            // Slot4 is labelled "Slot 5" on screen; the expected text checks both that the slot is
            // empty and that its button is active.
            TestGame.ClickAndWait("FormationButton", "BattleTeamUI/Slot4 button=on \"Slot 5: (empty)\"");
            TestGame.ClickAndWait("Slot4", "CardListUI/ContentLabel \"Slot 5\"");
            TestGame.ClickAndWait("Card1003", "CardInfoDetailPrefab/IntoBattleButton");
            TestGame.ClickAndWait("IntoBattleButton", "BattleTeamUI/Slot4 button=on \"> Slot 5: Mei Lan Lv.1\"");

            // A card already in the team can't take another slot.
            TestGame.ClickAndWait("Slot0", "CardListUI/ContentLabel \"Slot 1\"");
            TestGame.ClickAndWait("Card1003", "CardInfoDetailPrefab/IntoBattleButton");
            TestGame.ClickAndWait("IntoBattleButton", "TipsBoxUI/Text \"That hero is already in the team\"");
            // Only the first placement reaches the server: the duplicate is refused on the client,
            // so exactly one BattleTeamChangeCardReq is recorded.
            Assert.Single(_server.Received.FindAll(m => m is BattleTeamChangeCardReq));
        }

        [Fact]
        public void DecomposeGivesHeroSoulsAndRefusesALockedCard()
        {
            TestGame.ClickAndWait("ExplodeButton", "DecomposeUI/Card1005 button=on \"[ ] Mei Lan Lv.1 (locked)  +20\"");
            // Card 1001 is not offered for decomposing at all, while locked card 1005 is listed
            // and can be ticked but is refused at confirm.
            Assert.DoesNotContain("DecomposeUI/Card1001", Engine.Show());
            TestGame.ClickAndWait("Card1005", "[x] Mei Lan");
            TestGame.ClickAndWait("ConfirmButton", "TipsBoxUI/Text \"Unlock the hero first\"");

            TestGame.ClickAndWait("Card1005", "[ ] Mei Lan");
            TestGame.ClickAndWait("Card1004", "[x] Su Yan");
            // After the confirm the card leaves both the decompose list and the client's card
            // data, as the next two checks show.
            TestGame.ClickAndWait("ConfirmButton", "DecomposeUI/ContentLabel \"Hero Soul: 60\"");
            Assert.DoesNotContain("DecomposeUI/Card1004", Engine.Show());
            Assert.Null(CardScreens.Player.GetClientCardInfoById(1004));
        }

        [Fact]
        public void RebornTakesTheCardBackToLevelOneAndGivesBackWhatItTook()
        {
            TestGame.ClickAndWait("ExplodeButton", "DecomposeUI/RebornTab");
            TestGame.ClickAndWait("RebornTab", "DecomposeUI/Card1004 button=on \"[ ] Su Yan Lv.4\"");
            TestGame.ClickAndWait("Card1004", "[x] Su Yan");
            TestGame.ClickAndWait("ConfirmButton", "DecomposeUI/Card1004 button=on \"[ ] Su Yan Lv.1\"");

            Assert.Equal(0, CardScreens.Player.GetClientCardInfoById(1004).EvolutionLevel);
            // The legacy point total is asserted as a sum of four amounts; item 4101 comes back as
            // two, and silver ends at 26000.
            Assert.Equal(150 + 50 + 100 + 150, CardScreens.Player.legacyPoint);
            Assert.Equal(2u, CardScreens.Player.GetItemCountById(4101));
            Assert.Equal(26000, (int)CardScreens.Player.gameMoney);

            // Nothing is left to give back now.
            TestGame.ClickAndWait("Card1004", "[x] Su Yan");
            // A second reborn of the same card, now level 1 with no evolution, is refused with a
            // tip.
            TestGame.ClickAndWait("ConfirmButton", "TipsBoxUI/Text \"This hero has nothing to give back\"");
        }

        [Fact]
        public void GalleryShowsOwnedEntriesUnlockedAndOpensThem()
        {
            // The gallery counter reads 5/8 on the card tab when the gallery opens.
            TestGame.ClickAndWait("HandBookButton", "BookUIPrefab/NumLabel \"5/8\"");
            TestGame.ClickAndWait("ButtonSelectCard2", "ContainerCardDefender/BookItem(Clone)/NameLabel \"Lin Feng\"");
            // Each entry lists its name, then its lock when it was never owned.
            Assert.DoesNotMatch("NameLabel \"Lin Feng\"\n[^\n]*ContainerCardDefender/BookItem\\(Clone\\)/LockSprite", Engine.Show());
            Assert.Matches("NameLabel \"Old Chen\"\n[^\n]*ContainerCardDefender/BookItem\\(Clone\\)/LockSprite", Engine.Show());
            TestGame.ClickAndWait("TabEquipUnselected", "ContainerEquipArmor/BookItem(Clone)/NameLabel \"Quilted Vest\"");
            Assert.DoesNotContain("ContainerEquipArmor/BookItem(Clone)/LockSprite", Engine.Show());
            Assert.Contains("BookUIPrefab/NumLabel \"3/3\"", Engine.Show());
            // On the equipment tab the counter reads 3/3 with no lock shown, and the card sub-tab
            // buttons are gone.
            Assert.DoesNotContain("ButtonSelectCard1", Engine.Show());

            TestGame.ClickAndWait("TabCardUnselected", "TabCardSelected");
            TestGame.ClickAndWait("ButtonSelectCard2", "ContainerCardDefender/BookItem(Clone)");
            // Clicking an entry's icon opens the card detail as a preview, and BackButton returns
            // to the gallery rather than to the card list.
            TestGame.ClickAndWait("ContainerCardDefender/BookItem(Clone)/IconSprite", "CardInfoDetailPrefab/NameLabel");
            // A preview offers none of an owned card's actions.
            Assert.DoesNotMatch("LockButton|StartEnhanceButton|StartEvolutionButton|CultivationButton", Engine.Show());
            TestGame.ClickAndWait("BackButton", "BookUIPrefab/NumLabel");
        }
    }
}
