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
            CardScreens.StopScreens();
            _server.Stop();
        }

        [Fact]
        public void AnEmptySlotTakesACardThroughItsCardScreen()
        {
            CardScreens.Click("FormationButton", "BattleTeamUI/Slot2 button=on \"Slot 3: (empty)\"");
            CardScreens.Click("Slot2", "CardListUI/ContentLabel \"Slot 3\"");
            CardScreens.Click("Card1003", "CardInfoDetailPrefab/IntoBattleButton");
            CardScreens.Click("IntoBattleButton", "BattleTeamUI/Slot2 button=on \"> Slot 3: Mei Lan Lv.1\"");

            // A card already in the team can't take another slot.
            CardScreens.Click("Slot0", "CardListUI/ContentLabel \"Slot 1\"");
            CardScreens.Click("Card1003", "CardInfoDetailPrefab/IntoBattleButton");
            CardScreens.Click("IntoBattleButton", "TipsBoxUI/Text \"That hero is already in the team\"");
            Assert.Single(_server.Received.FindAll(m => m is BattleTeamChangeCardReq));
        }

        [Fact]
        public void DecomposeGivesHeroSoulsAndRefusesALockedCard()
        {
            CardScreens.Click("ExplodeButton", "DecomposeUI/Card1005 button=on \"[ ] Mei Lan Lv.1 (locked)  +20\"");
            Assert.DoesNotContain("DecomposeUI/Card1001", Engine.Show());
            CardScreens.Click("Card1005", "[x] Mei Lan");
            CardScreens.Click("ConfirmButton", "TipsBoxUI/Text \"Unlock the hero first\"");

            CardScreens.Click("Card1005", "[ ] Mei Lan");
            CardScreens.Click("Card1004", "[x] Su Yan");
            CardScreens.Click("ConfirmButton", "DecomposeUI/ContentLabel \"Hero Soul: 60\"");
            Assert.DoesNotContain("DecomposeUI/Card1004", Engine.Show());
            Assert.Null(CardScreens.Player.GetClientCardInfoById(1004));
        }

        [Fact]
        public void RebornTakesTheCardBackToLevelOneAndGivesBackWhatItTook()
        {
            CardScreens.Click("ExplodeButton", "DecomposeUI/RebornTab");
            CardScreens.Click("RebornTab", "DecomposeUI/Card1004 button=on \"[ ] Su Yan Lv.4\"");
            CardScreens.Click("Card1004", "[x] Su Yan");
            CardScreens.Click("ConfirmButton", "DecomposeUI/Card1004 button=on \"[ ] Su Yan Lv.1\"");

            Assert.Equal(0, CardScreens.Player.GetClientCardInfoById(1004).EvolutionLevel);
            Assert.Equal(150 + 50 + 100 + 150, CardScreens.Player.legacyPoint);
            Assert.Equal(2u, CardScreens.Player.GetItemCountById(4101));
            Assert.Equal(26000, (int)CardScreens.Player.gameMoney);

            // Nothing is left to give back now.
            CardScreens.Click("Card1004", "[x] Su Yan");
            CardScreens.Click("ConfirmButton", "TipsBoxUI/Text \"This hero has nothing to give back\"");
        }

        [Fact]
        public void GalleryShowsOwnedEntriesUnlockedAndOpensThem()
        {
            CardScreens.Click("HandBookButton", "BookUIPrefab/NumLabel \"3/8\"");
            CardScreens.Click("ButtonSelectCard2", "ContainerCardDefender/BookItem(Clone)/NameLabel \"Lin Feng\"");
            // Each entry lists its name, then its lock when it was never owned.
            Assert.DoesNotMatch("NameLabel \"Lin Feng\"\n[^\n]*ContainerCardDefender/BookItem\\(Clone\\)/LockSprite", Engine.Show());
            Assert.Matches("NameLabel \"Old Chen\"\n[^\n]*ContainerCardDefender/BookItem\\(Clone\\)/LockSprite", Engine.Show());
            CardScreens.Click("TabEquipUnselected", "ContainerEquipArmor/BookItem(Clone)/NameLabel \"Quilted Vest\"");
            Assert.DoesNotContain("ContainerEquipArmor/BookItem(Clone)/LockSprite", Engine.Show());
            Assert.Contains("BookUIPrefab/NumLabel \"3/3\"", Engine.Show());

            CardScreens.Click("TabCardUnselected", "TabCardSelected");
            CardScreens.Click("ButtonSelectCard2", "ContainerCardDefender/BookItem(Clone)");
            CardScreens.Click("ContainerCardDefender/BookItem(Clone)/IconSprite", "CardInfoDetailPrefab/NameLabel");
            CardScreens.Click("BackButton", "BookUIPrefab/NumLabel");
        }
    }
}
