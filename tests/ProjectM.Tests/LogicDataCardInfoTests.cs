/*
 * Unit-tests CardInfo's stat arithmetic against the configuration that
 * ConfigDataLoaderTests.Loader supplies, with no running client. NewCard points the static
 * LogicDataHelper at that loader before constructing the card, then loads the card's instance
 * data.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;
using Xunit;

namespace ProjectM.Tests
{
    public class LogicDataCardInfoTests
    {
        private static CardInfo NewCard(ushort level)
        {
            LogicDataHelper.ConfigDataLoader = ConfigDataLoaderTests.Loader;
            CardInfo card = new CardInfo(1001);
            card.Level = level;
            card.InitializeWithInstanceData();
            return card;
        }

        [Fact]
        public void StatsFollowLevelAndEvolution()
        {
            CardInfo card = NewCard(1);
            // Traced values: from level 1 to level 5 attack rises 12 per level (120 + 4×12 = 168)
            // and HPMax rises 90 per level (900 + 360 = 1260). Evolution level 1 then scales by
            // 1.2: 1260 → 1512, and 168 → 201.6, truncated to 201.
            Assert.Equal(120, card.Attack);
            Assert.Equal(900, card.HPMax);
            card.Level = 5;
            Assert.Equal(168, card.Attack);
            Assert.Equal(1260, card.HPMax);
            card.EvolutionLevel = 1;
            Assert.Equal(201, card.Attack);
            Assert.Equal(1512, card.HPMax);
        }

        [Fact]
        public void EquipAndKongfuBonusesAreCachedUntilDirty()
        {
            CardInfo card = NewCard(1);
            EquipInfo sword = new EquipInfo(1, 2001, 2, null);
            card.InitCardEquip(new[] { sword });
            card.InitCardKongfu(new[] { new KongfuInfo(2, 3001, 1, 1) });
            // The sword adds 50 attack and 60 HP, and the martial art adds 21 attack and 140 HP.
            Assert.Equal(120 + 50 + 21, card.Attack);
            Assert.Equal(900 + 60 + 140, card.HPMax);
            sword.EnhanceLevel = 4;
            // Raising the enhance level alone leaves the cached total at 191. Only
            // SetEquipDirtyFlag recomputes it, giving 201, with the sword now worth 60.
            Assert.Equal(191, card.Attack);
            card.SetEquipDirtyFlag();
            Assert.Equal(201, card.Attack);
        }

        [Fact]
        public void OpenedAcupointsAddTheirProperties()
        {
            CardInfo card = NewCard(1);
            card.XueweiId = 3;
            Assert.Equal(30, card.CalcPropertiesFromXueWei(PropertiesId.ADDITION_SSPRITE_ATK_MAXVALUE));
            // Acupoint 3 adds 150 to HPMax on top of the level-1 900.
            Assert.Equal(900 + 150, card.HPMax);
        }
    }
}
