/*
 * Checks the client's config loader against the ConfigData files copied next to the test binaries:
 * lookups on the shipped data, the start-line check that refuses a bad table, the name rule and
 * random names. Shipped is built lazily once and shared by every test that reads Loader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.ConfigDataLoader;
using Xunit;

namespace ProjectM.Tests
{
    public class ConfigDataLoaderTests
    {
        public static readonly string DataPath = Path.Combine(AppContext.BaseDirectory, "ConfigData");
        /// <summary>
        /// Lazy, so the shipped data is parsed only once per test run, on first use.
        /// </summary>
        private static readonly Lazy<ClientConfigDataLoader> Shipped = new Lazy<ClientConfigDataLoader>(() => new ClientConfigDataLoader(DataPath));
        public static ClientConfigDataLoader Loader { get { return Shipped.Value; } }

        [Fact]
        public void ShippedDataLoadsAndAnswersLookups()
        {
            Assert.Equal("Lin Feng", Loader.GetCardInfo(1001).CharacterName);
            Assert.Equal("Connecting to the server...", Loader.GetStringTableInfo("LoginUI_Connecting").Value);
            // An unknown key returns the given fallback text rather than failing.
            Assert.Equal("fallback", Loader.GetStringTableInfo("NoSuchKey", "fallback").Value);
            Assert.Equal(100, Loader.GetConfigableConst(ConfigableConstId.strengthMax).Value);
            Assert.Equal(Quaterex.ProjectM.LogicData.ConstDefine.VIPLevelMax, Loader.GetMaxVipLevel());
            // Every UIFunctionType value must have a level requirement, so an enum member added
            // without data fails here.
            foreach (UIFunctionType type in Enum.GetValues(typeof(UIFunctionType)))
            {
                Assert.NotNull(Loader.GetMainSceneUIFunctionLevelRequirement(type));
            }
        }

        [Fact]
        public void DoCheckRefusesABadStartLine()
        {
            // A unique temp folder holds a full copy of the shipped data, and one table is then
            // overwritten in it.
            string dir = Path.Combine(Path.GetTempPath(), "ConfigDataBad" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (string file in Directory.GetFiles(DataPath))
            {
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            }
            using (FileStream stream = File.Create(Path.Combine(dir, "BattleWaveMonsterInfo.bin")))
            {
                // One wave-monster row with key 7 and StartLine 3; the loader's constructor must
                // throw an ApplicationException that names that key.
                ProtoBuf.Serializer.Serialize(stream, new List<ConfBattleWaveMonsterInfo> { new ConfBattleWaveMonsterInfo { PrimaryKey = 7, StartLine = 3 } });
            }
            ApplicationException e = Assert.Throws<ApplicationException>(() => new ClientConfigDataLoader(dir));
            Assert.Contains("WaveMonsterInfoId=7", e.Message);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void NameCheckFollowsTheMask()
        {
            Assert.True(Loader.NameCharacterValidCheck("Swift_01"));
            // Besides ASCII letters, digits and underscore, the escaped non-ASCII name must pass,
            // while the space and exclamation mark make the last name fail.
            Assert.True(Loader.NameCharacterValidCheck("\u6797\u98ce"));
            Assert.False(Loader.NameCharacterValidCheck("Bad Name!"));
        }

        [Fact]
        public void RandomNameJoinsOnePartOfEachList()
        {
            string name = Loader.GetRandomName();
            Assert.Matches("^(Swift|Quiet|Bright)(Cloud|River|Pine)(Walker|Blade|Fan)$", name);
        }
    }
}
