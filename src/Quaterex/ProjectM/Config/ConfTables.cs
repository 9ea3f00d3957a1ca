// Configuration table rows, read with protobuf-net from the .bin files of the data set.
using System.Collections.Generic;
using ProtoBuf;

namespace Quaterex.ProjectM.Config
{
    /// <summary>
    /// Only the key is mapped. protobuf-net skips any other tags a serialized row carries, so extra
    /// fields in the data do no harm here.
    /// </summary>
    [ProtoContract]
    public class ConfAIInfo
    {
        /// <summary>
        /// Tag 1 is the row key in each Conf table here except ConfSoundPathTable and
        /// ConfStringTable. Changing a tag number breaks reading data already written, while
        /// renaming the property does not.
        /// </summary>
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfAccompanyEquipKongfuUnlock
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// Player levels are plain ints. A row missing this tag reads as the default, because
        /// protobuf-net leaves absent scalars unset.
        /// </summary>
        [ProtoMember(2)] public int EquipUnlockPlayerLevel { get; set; }
        [ProtoMember(3)] public int KongfuUnlockPlayerLevel { get; set; }
    }

    /// <summary>
    /// This is another key-only row. Fields added later get new tags from 2 up, and older data
    /// simply lacks them and reads them as defaults.
    /// </summary>
    [ProtoContract]
    public class ConfActiveInstanceBonus
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfActiveInstanceInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// Name and Desc are strings read as UTF-8; they stay null, not empty, when a row omits
        /// them.
        /// </summary>
        [ProtoMember(2)] public string Name { get; set; }
        [ProtoMember(3)] public string Desc { get; set; }
        /// <summary>
        /// The list is initialized empty, so a row with no entries yields an empty list rather than
        /// null; protobuf-net appends what it reads to this instance.
        /// </summary>
        [ProtoMember(4)] public List<int> LevelList { get; set; } = new List<int>();
        /// <summary>
        /// This is a separate list from LevelList. The type does not tie their lengths, so code
        /// reading both by a shared index must check each count.
        /// </summary>
        [ProtoMember(5)] public List<int> NeedLevelList { get; set; } = new List<int>();
        /// <summary>
        /// BoxIdList is also independent of the other two lists; a box list shorter than the level
        /// list is valid data as far as this type goes.
        /// </summary>
        [ProtoMember(6)] public List<int> BoxIdList { get; set; } = new List<int>();
        /// <summary>
        /// A single count for the whole row rather than one per level.
        /// </summary>
        [ProtoMember(7)] public int ChallengeCount { get; set; }
    }

    [ProtoContract]
    public class ConfActiveSkillInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// The effect names under tags 2, 4, 5, 8 and 9 are strings with no initializer, so each
        /// reads as null when its tag is absent.
        /// </summary>
        [ProtoMember(2)] public string CastingEffect { get; set; }
        /// <summary>
        /// Enums are written as their underlying integer, so renumbering FightProcessType members,
        /// or reordering members that lack explicit values, changes the meaning of stored rows.
        /// </summary>
        [ProtoMember(3)] public FightProcessType CastingProcessType { get; set; }
        [ProtoMember(4)] public string CastingStartEffect { get; set; }
        [ProtoMember(5)] public string CastingStartEffectSlave { get; set; }
        /// <summary>
        /// This is a 32-bit float on the wire, unlike the int fields around it.
        /// </summary>
        [ProtoMember(6)] public float CastingStartEffectSlaveDelay { get; set; }
        /// <summary>
        /// Read by PvpBattle. HasSkillBalls needs at least this many balls of the actor's
        /// profession in its team's pool, and PayForSkill removes that many and reports this number
        /// to the listener.
        /// </summary>
        [ProtoMember(7)] public int Cost { get; set; }
        [ProtoMember(8)] public string FallingObjectEffect { get; set; }
        [ProtoMember(9)] public string OnHitEffect { get; set; }
        [ProtoMember(10)] public string SkillDesc { get; set; }
        [ProtoMember(11)] public string SkillName { get; set; }
        /// <summary>
        /// A bool is read as a varint; an absent tag leaves it false.
        /// </summary>
        [ProtoMember(12)] public bool Target2Friend { get; set; }
        [ProtoMember(13)] public int TargetParam1 { get; set; }
        [ProtoMember(14)] public int TargetParam2 { get; set; }
        [ProtoMember(15)] public int TargetParam3 { get; set; }
        [ProtoMember(16)] public ActiveSkillTargetType TargetType { get; set; }
        /// <summary>
        /// Repeated ints under tag 17; each serialized entry becomes one element, in stored order.
        /// </summary>
        [ProtoMember(17)] public List<int> BufIdList { get; set; } = new List<int>();
    }

    [ProtoContract]
    public class ConfAdvancedEquipReformPropertyInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// MaxRate has the lower tag, and the type does not enforce MinRate &lt;= MaxRate.
        /// </summary>
        [ProtoMember(2)] public int MaxRate { get; set; }
        [ProtoMember(3)] public int MinRate { get; set; }
    }

    [ProtoContract]
    public class ConfAdventrueEventInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// Resource names are strings with no initializer, so each is null when its tag is absent.
        /// </summary>
        [ProtoMember(2)] public string BattleFailRes { get; set; }
        [ProtoMember(3)] public string BattleStandByRes { get; set; }
        [ProtoMember(4)] public string BattleVictoryRes { get; set; }
        [ProtoMember(5)] public string Desc { get; set; }
        [ProtoMember(6)] public string RewardBufDesc { get; set; }
        [ProtoMember(7)] public int BoxId { get; set; }
        [ProtoMember(8)] public int RewardHonour { get; set; }
    }

    [ProtoContract]
    public class ConfAdventrueHonourBufInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public int BufId { get; set; }
        [ProtoMember(3)] public string Name { get; set; }
        [ProtoMember(4)] public int NeedHonour { get; set; }
    }

    [ProtoContract]
    public class ConfAdventrueLevelInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// Tag 2 sits before the ID alias in the source. Source order has no effect on the wire;
        /// only tag numbers do.
        /// </summary>
        [ProtoMember(2)] public List<int> Content { get; set; } = new List<int>();
        /// <summary>
        /// ID is a read-only alias of PrimaryKey with no ProtoMember, so it is never serialized and
        /// always equals the key.
        /// </summary>
        public int ID { get { return PrimaryKey; } }
        [ProtoMember(3)] public string Name { get; set; }
        /// <summary>
        /// PveLevelId and MonsterLevel are independent ints; nothing here checks that the level id
        /// names an existing row.
        /// </summary>
        [ProtoMember(4)] public int PveLevelId { get; set; }
        [ProtoMember(5)] public int MonsterLevel { get; set; }
    }

    [ProtoContract]
    public class ConfAdventrueRoadInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfArenaFightStaticReward
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public int GameMoney { get; set; }
        [ProtoMember(3)] public int ArenaCredit { get; set; }
    }

    [ProtoContract]
    public class ConfArenaHighestRankReward
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfArenaNPCInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public string Name { get; set; }
        [ProtoMember(3)] public int Level { get; set; }
        [ProtoMember(4)] public int FightPower { get; set; }
        /// <summary>
        /// A list of card ids with one shared CardLevel, rather than a level per card.
        /// </summary>
        [ProtoMember(5)] public List<int> CardIds { get; set; } = new List<int>();
        [ProtoMember(6)] public int CardLevel { get; set; }
    }

    [ProtoContract]
    public class ConfArenaReward
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// RankMax has the lower tag; nothing here checks that RankMin and RankMax form a valid
        /// range.
        /// </summary>
        [ProtoMember(2)] public int RankMax { get; set; }
        [ProtoMember(3)] public int RankMin { get; set; }
        /// <summary>
        /// Each element is a DailyTaskInfoReward sub-message, read from its own length-delimited
        /// entry under tag 4.
        /// </summary>
        [ProtoMember(4)] public List<DailyTaskInfoReward> Reward { get; set; } = new List<DailyTaskInfoReward>();
    }

    [ProtoContract]
    public class ConfArenaShop
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public int CurrencyPrice { get; set; }
        [ProtoMember(3)] public CurrencyType CurrencyType { get; set; }
        [ProtoMember(4)] public int ExchangeLevelLimit { get; set; }
        /// <summary>
        /// This alias of PrimaryKey serves code that looks rows up by ID; it is not part of the
        /// serialized row.
        /// </summary>
        public int ID { get { return PrimaryKey; } }
        [ProtoMember(5)] public int ItemId { get; set; }
        [ProtoMember(6)] public int ItemNum { get; set; }
        [ProtoMember(7)] public ItemType ItemType { get; set; }
        /// <summary>
        /// TodayExchangeMax and TotalExchangeMax are separate ints; the type does not require one
        /// to stay within the other.
        /// </summary>
        [ProtoMember(8)] public int TodayExchangeMax { get; set; }
        [ProtoMember(9)] public int TotalExchangeMax { get; set; }
    }

    [ProtoContract]
    public class ConfAvatarInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// BodyModelRes is the only resource field; an absent tag leaves it null.
        /// </summary>
        [ProtoMember(2)] public string BodyModelRes { get; set; }
    }

    [ProtoContract]
    public class ConfBattleInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public string BackGroundSprite { get; set; }
        /// <summary>
        /// Wave ids in stored order; a row with no waves reads as an empty list.
        /// </summary>
        [ProtoMember(3)] public List<int> WaveIdList { get; set; } = new List<int>();
    }

    [ProtoContract]
    public class ConfBattleStory
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// BattleId, StoryBoardId and WaveId are plain ints; the row type itself resolves none of
        /// them.
        /// </summary>
        [ProtoMember(2)] public int BattleId { get; set; }
        [ProtoMember(3)] public int StoryBoardId { get; set; }
        /// <summary>
        /// The property is named StoryTrigerType while its type is StoryTriggerType. The data
        /// matches tag 4, not either name.
        /// </summary>
        [ProtoMember(4)] public StoryTriggerType StoryTrigerType { get; set; }
        [ProtoMember(5)] public int WaveId { get; set; }
    }

    [ProtoContract]
    public class ConfBattleTeamSlotUnlock
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public int UnlockPlayerLevel { get; set; }
    }

    [ProtoContract]
    public class ConfBattleWaveInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// BattleWaveId is the key under another name and is not written to the data.
        /// </summary>
        public int BattleWaveId { get { return PrimaryKey; } }
        [ProtoMember(2)] public int IsBossWave { get; set; }
        /// <summary>
        /// SkillBallChanceList and WaveMonsterIdList are separate repeated fields. Each element of
        /// either becomes one list entry in stored order, and their lengths are not tied.
        /// </summary>
        [ProtoMember(3)] public List<int> SkillBallChanceList { get; set; } = new List<int>();
        [ProtoMember(4)] public List<int> WaveMonsterIdList { get; set; } = new List<int>();
    }

    [ProtoContract]
    public class ConfBattleWaveMonsterInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// StartLine and MonsterId are ints with no range that the type checks.
        /// </summary>
        [ProtoMember(2)] public int StartLine { get; set; }
        [ProtoMember(3)] public int MonsterId { get; set; }
    }

    [ProtoContract]
    public class ConfBufInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public string AttachingEffectRes { get; set; }
        [ProtoMember(3)] public string AttachStartEffectRes { get; set; }
        [ProtoMember(4)] public bool SkinCollorRGB { get; set; }
        [ProtoMember(5)] public int AttachBufId { get; set; }
        [ProtoMember(6)] public BufType BufType { get; set; }
        /// <summary>
        /// Duration and Interval are ints with no unit fixed by this type.
        /// </summary>
        [ProtoMember(7)] public int Duration { get; set; }
        [ProtoMember(8)] public int Interval { get; set; }
        [ProtoMember(9)] public int Value { get; set; }
    }

    [ProtoContract]
    public class ConfCardEvolutionCost
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// Each element is a CardEvolutionCostCardList pair of a card id and a uint count.
        /// </summary>
        [ProtoMember(2)] public List<CardEvolutionCostCardList> CardList { get; set; } = new List<CardEvolutionCostCardList>();
        [ProtoMember(3)] public int GameMoney { get; set; }
        [ProtoMember(4)] public List<CardEvolutionCostItemList> ItemList { get; set; } = new List<CardEvolutionCostItemList>();
        /// <summary>
        /// This is a uint, so it cannot hold a negative count; mixing it with the int fields needs
        /// a cast.
        /// </summary>
        [ProtoMember(5)] public uint SelfCardNum { get; set; }
        /// <summary>
        /// ZhenQi is an int beside GameMoney; both are plain fields, and the row does no unit
        /// conversion.
        /// </summary>
        [ProtoMember(6)] public int ZhenQi { get; set; }
    }

    [ProtoContract]
    public class ConfCardEvolutionLevelInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// AccompanyTransferRate and PropertiesAddRate are ints; any scale applied to them lives in
        /// the code that reads them.
        /// </summary>
        [ProtoMember(2)] public int AccompanyTransferRate { get; set; }
        [ProtoMember(3)] public int NeedCardFlyLevel { get; set; }
        [ProtoMember(4)] public int NeedCardLevel { get; set; }
        [ProtoMember(5)] public int PropertiesAddRate { get; set; }
    }

    [ProtoContract]
    public class ConfCardEvolutionTemplate
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// Two independent id lists; a row with none of either reads as an empty list, not null.
        /// </summary>
        [ProtoMember(2)] public List<int> EvolutionCostIdList { get; set; } = new List<int>();
        [ProtoMember(3)] public List<int> XueWeiIdList { get; set; } = new List<int>();
    }

    [ProtoContract]
    public class ConfCardInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public int AccompanySkillId { get; set; }
        [ProtoMember(3)] public int ActiveSkillId { get; set; }
        [ProtoMember(4)] public int BookSort { get; set; }
        /// <summary>
        /// CardId is PrimaryKey under another name and is not serialized, so matching cards by
        /// CardId elsewhere matches on the key.
        /// </summary>
        public int CardId { get { return PrimaryKey; } }
        [ProtoMember(5)] public List<int> CardLink { get; set; } = new List<int>();
        [ProtoMember(6)] public int CardPictureId { get; set; }
        [ProtoMember(7)] public string CharacterDesc { get; set; }
        [ProtoMember(8)] public string CharacterName { get; set; }
        [ProtoMember(9)] public string CharacterNameSpell { get; set; }
        [ProtoMember(10)] public int CharacterSex { get; set; }
        /// <summary>
        /// Elements are CardInfoEquipLink sub-messages, each carrying only an equip id; KongfuLink
        /// has the same shape with CardInfoKongfuLink.
        /// </summary>
        [ProtoMember(11)] public List<CardInfoEquipLink> EquipLink { get; set; } = new List<CardInfoEquipLink>();
        [ProtoMember(12)] public int EvolutionTemplateId { get; set; }
        [ProtoMember(13)] public int FragmentCount { get; set; }
        [ProtoMember(14)] public int JinMaiXueWeiId { get; set; }
        [ProtoMember(15)] public List<CardInfoKongfuLink> KongfuLink { get; set; } = new List<CardInfoKongfuLink>();
        /// <summary>
        /// MainUIDialogList is one string rather than a List, so if it holds several entries, the
        /// code that reads it splits them.
        /// </summary>
        [ProtoMember(16)] public string MainUIDialogList { get; set; }
        [ProtoMember(17)] public int NameId { get; set; }
        [ProtoMember(18)] public int OverFlyTemplateId { get; set; }
        [ProtoMember(19)] public string PainterName { get; set; }
        [ProtoMember(20)] public List<int> PassiveSkillIds { get; set; } = new List<int>();
        /// <summary>
        /// CardSortByProfession orders client cards by this enum's numeric value, ascending, so the
        /// member values decide list order.
        /// </summary>
        [ProtoMember(21)] public ProfessionType ProfessionType { get; set; }
        [ProtoMember(22)] public int SellGameMoney { get; set; }
        [ProtoMember(23)] public string SkillDialog { get; set; }
        [ProtoMember(24)] public int Star { get; set; }
        [ProtoMember(25)] public int SubStar { get; set; }
        /// <summary>
        /// A list of strings; each entry is read as its own tag-26 string, in stored order.
        /// </summary>
        [ProtoMember(26)] public List<string> TalkText { get; set; } = new List<string>();
        [ProtoMember(27)] public int AvatarInfoId { get; set; }
        [ProtoMember(28)] public int InitPropertiesAttack { get; set; }
        [ProtoMember(29)] public int InitPropertiesHP { get; set; }
        [ProtoMember(30)] public int PropertiesGrowsTemplateId { get; set; }
    }

    [ProtoContract]
    public class ConfCardJinMaiChongXueInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public int CatalogId { get; set; }
        /// <summary>
        /// CatalogName, JinMaiName and XueWeiName are strings; each is null when its tag is absent.
        /// </summary>
        [ProtoMember(3)] public string CatalogName { get; set; }
        [ProtoMember(4)] public int CatalogSkillId { get; set; }
        /// <summary>
        /// IsLastInCatalog and IsLastInJinMai are ints, not bools, so the type allows values other
        /// than 0 and 1.
        /// </summary>
        [ProtoMember(5)] public int IsLastInCatalog { get; set; }
        [ProtoMember(6)] public int IsLastInJinMai { get; set; }
        [ProtoMember(7)] public int JinMaiId { get; set; }
        [ProtoMember(8)] public string JinMaiName { get; set; }
        /// <summary>
        /// A PropertiesId enum, stored by its integer value and paired with the int value under tag
        /// 10; the XueWei pair under tags 13 and 14 follows the same pattern.
        /// </summary>
        [ProtoMember(9)] public PropertiesId JinMaiPropertiesId { get; set; }
        [ProtoMember(10)] public int JinMaiPropertiesValue { get; set; }
        [ProtoMember(11)] public int NeedEvolutionLevel { get; set; }
        /// <summary>
        /// XueWeiId is an unserialized alias of PrimaryKey placed among the numbered members.
        /// </summary>
        public int XueWeiId { get { return PrimaryKey; } }
        [ProtoMember(12)] public string XueWeiName { get; set; }
        [ProtoMember(13)] public PropertiesId XueWeiPropertiesId { get; set; }
        [ProtoMember(14)] public int XueWeiPropertiesValue { get; set; }
    }

    [ProtoContract]
    public class ConfCardLevelInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public int Exp { get; set; }
    }

    [ProtoContract]
    public class ConfCardLinkInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// Name ids in stored order; a row with none reads as an empty list.
        /// </summary>
        [ProtoMember(2)] public List<int> NameIdList { get; set; } = new List<int>();
    }

    [ProtoContract]
    public class ConfCardOverFlyLevelInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// PropertiesAddRate appears here and in ConfCardEvolutionLevelInfo under different tags, 2
        /// and 5, so the two rows are not interchangeable on the wire.
        /// </summary>
        [ProtoMember(2)] public int PropertiesAddRate { get; set; }
    }

    [ProtoContract]
    public class ConfCardPictureInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public string BattleCutInRes { get; set; }
        [ProtoMember(3)] public string BookIconRes { get; set; }
        /// <summary>
        /// The icon and picture resource fields are strings, and each is null when its tag is
        /// absent.
        /// </summary>
        [ProtoMember(4)] public string IconRes { get; set; }
        [ProtoMember(5)] public string LongPicRes { get; set; }
        [ProtoMember(6)] public string NormalPicRes { get; set; }
    }

    [ProtoContract]
    public class ConfCardProfessionInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public string ProfessionName { get; set; }
        /// <summary>
        /// Returns the key as an int, not as the ProfessionType enum, so comparing it with an enum
        /// value needs a cast.
        /// </summary>
        public int ProfessionType { get { return PrimaryKey; } }
    }

    [ProtoContract]
    public class ConfCardSellBasicInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public int BasicGameMoney { get; set; }
        [ProtoMember(3)] public int CardSoul { get; set; }
    }

    [ProtoContract]
    public class ConfCardSubStartInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public int SFExpressPoint { get; set; }
    }

    [ProtoContract]
    public class ConfCommonAnimationInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// AnimationRes is under tag 2 and the name under tag 3; both are strings, and both are
        /// null when absent.
        /// </summary>
        [ProtoMember(2)] public string AnimationRes { get; set; }
        [ProtoMember(3)] public string CommonAnimationName { get; set; }
    }

    [ProtoContract]
    public class ConfConfigableConst
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// One int per key. The row gives the value no meaning, so each key's use depends on the
        /// code that reads it.
        /// </summary>
        [ProtoMember(2)] public int Value { get; set; }
    }

    [ProtoContract]
    public class ConfConsumeActiveInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfDailyRechargeActiveInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfDailyTaskBonusBox
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// AchieveNum is an int under tag 2 here and in ConfDailyTaskInfo, but the two rows differ
        /// from tag 3 on.
        /// </summary>
        [ProtoMember(2)] public int AchieveNum { get; set; }
        /// <summary>
        /// DailyTaskBonusBoxReward entries share their field layout with SignInInfoReward,
        /// DailyTaskInfoReward and StaticBoxContent, but they are separate C# types.
        /// </summary>
        [ProtoMember(3)] public List<DailyTaskBonusBoxReward> Reward { get; set; } = new List<DailyTaskBonusBoxReward>();
    }

    [ProtoContract]
    public class ConfDailyTaskInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public int AchieveNum { get; set; }
        [ProtoMember(3)] public string Desc { get; set; }
        [ProtoMember(4)] public int NeedLevel { get; set; }
        /// <summary>
        /// Uses DailyTaskInfoReward, the same element type as ConfArenaReward.Reward.
        /// </summary>
        [ProtoMember(5)] public List<DailyTaskInfoReward> Reward { get; set; } = new List<DailyTaskInfoReward>();
        [ProtoMember(6)] public string SpriteIcon { get; set; }
        [ProtoMember(7)] public string Title { get; set; }
    }

    [ProtoContract]
    public class ConfDaoChangActivityGroupInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public string GroupDesc { get; set; }
        public int ID { get { return PrimaryKey; } }
        [ProtoMember(3)] public string IconRes { get; set; }
        /// <summary>
        /// RankRewardDataList holds int ids only; the row does not carry the reward data itself.
        /// </summary>
        [ProtoMember(4)] public List<int> RankRewardDataList { get; set; } = new List<int>();
        [ProtoMember(5)] public int ReduceRankPlayerNum { get; set; }
        [ProtoMember(6)] public int RiseRankPlayerNum { get; set; }
    }

    [ProtoContract]
    public class ConfDaoChangActivityInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        public int ActiveId { get { return PrimaryKey; } }
        /// <summary>
        /// Profession limits are plain ints here, not ProfessionType values, so comparing them
        /// needs a cast.
        /// </summary>
        [ProtoMember(2)] public List<int> FightCardProfessionLimited { get; set; } = new List<int>();
        [ProtoMember(3)] public int FightCardProfessionNumLimited { get; set; }
        /// <summary>
        /// Sex limits are single ints, while the profession and sub-star limits are lists, on both
        /// the fight and reinforcement sides.
        /// </summary>
        [ProtoMember(4)] public int FightCardSexLimited { get; set; }
        [ProtoMember(5)] public List<int> FightCardSubStarLimited { get; set; } = new List<int>();
        [ProtoMember(6)] public string LimitedInfo { get; set; }
        /// <summary>
        /// RefRewardInfo and RewardInfo use two element types with the same id-and-type layout and
        /// no count field.
        /// </summary>
        [ProtoMember(7)] public List<DaoChangActivityInfoRefRewardInfo> RefRewardInfo { get; set; } = new List<DaoChangActivityInfoRefRewardInfo>();
        [ProtoMember(8)] public List<int> ReinforcementCardProfessionLimited { get; set; } = new List<int>();
        [ProtoMember(9)] public int ReinforcementCardSexLimited { get; set; }
        [ProtoMember(10)] public List<int> ReinforcementCardSubStarLimited { get; set; } = new List<int>();
        [ProtoMember(11)] public List<DaoChangActivityInfoRewardInfo> RewardInfo { get; set; } = new List<DaoChangActivityInfoRewardInfo>();
    }

    [ProtoContract]
    public class ConfDaoChangActivityOpenTime
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfDaoChangActivityTimeInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// The period fields are doubles, so they can hold fractions of a day, while the fight
        /// start and end times are ints.
        /// </summary>
        [ProtoMember(2)] public double ApplicationPeriodDays { get; set; }
        [ProtoMember(3)] public int FightEndTime { get; set; }
        [ProtoMember(4)] public double FightPeriodDays { get; set; }
        [ProtoMember(5)] public int FightStartTime { get; set; }
        [ProtoMember(6)] public double SettlementPeriodDays { get; set; }
    }

    [ProtoContract]
    public class ConfDaoChangRewardDetailData
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// DaoChangRewardDetailDataContent keeps Num as an int, where the other reward entries use
        /// uint, so a negative count can be stored here.
        /// </summary>
        [ProtoMember(2)] public List<DaoChangRewardDetailDataContent> Content { get; set; } = new List<DaoChangRewardDetailDataContent>();
        /// <summary>
        /// RefContent is a plain id list kept apart from the inline Content entries.
        /// </summary>
        [ProtoMember(3)] public List<int> RefContent { get; set; } = new List<int>();
    }

    [ProtoContract]
    public class ConfDaoChangSuperBuffInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    /// <summary>
    /// Key-only; both discount mall tables map nothing beyond tag 1.
    /// </summary>
    [ProtoContract]
    public class ConfDiscountMallInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfDiscountMallItemListTemplate
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfEquip
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// BookSort is an int here and in ConfCardInfo and ConfKongfu; the row type does not sort
        /// anything itself.
        /// </summary>
        [ProtoMember(2)] public int BookSort { get; set; }
        [ProtoMember(3)] public string BriefDesc { get; set; }
        [ProtoMember(4)] public int CombineCount { get; set; }
        [ProtoMember(5)] public string DetailDesc { get; set; }
        public int ID { get { return PrimaryKey; } }
        [ProtoMember(6)] public string IconRes { get; set; }
        [ProtoMember(7)] public int InitPropertiesAttack { get; set; }
        [ProtoMember(8)] public int InitPropertiesHP { get; set; }
        [ProtoMember(9)] public string Name { get; set; }
        /// <summary>
        /// Price is a uint, while the other amounts in this row are ints.
        /// </summary>
        [ProtoMember(10)] public uint Price { get; set; }
        /// <summary>
        /// ReformTemplateId and PropertiesGrowsTemplateId are ints; the row holds no reference to
        /// the template rows themselves.
        /// </summary>
        [ProtoMember(11)] public int ReformTemplateId { get; set; }
        [ProtoMember(12)] public int Star { get; set; }
        [ProtoMember(13)] public int SubStar { get; set; }
        [ProtoMember(14)] public EquipSubType SubType { get; set; }
        [ProtoMember(15)] public int PropertiesGrowsTemplateId { get; set; }
    }

    [ProtoContract]
    public class ConfEquipEnhanceCost
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// A list of amounts rather than a single price, so code picking an entry by index must
        /// check the count first.
        /// </summary>
        [ProtoMember(2)] public List<int> GameMoney { get; set; } = new List<int>();
    }

    [ProtoContract]
    public class ConfEquipReformTemplate
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// Each stat has an Init int and a Grows int under separate tags; the pairs are independent
        /// fields, not a nested message.
        /// </summary>
        [ProtoMember(2)] public int AttackMaxGrows { get; set; }
        [ProtoMember(3)] public int AttackMaxInit { get; set; }
        [ProtoMember(4)] public int DamageAddMaxGrows { get; set; }
        [ProtoMember(5)] public int DamageAddMaxInit { get; set; }
        [ProtoMember(6)] public int DamageRecvAddMaxGrows { get; set; }
        [ProtoMember(7)] public int DamageRecvAddMaxInit { get; set; }
        [ProtoMember(8)] public int GrowupInterval { get; set; }
        [ProtoMember(9)] public int HPMaxGrows { get; set; }
        [ProtoMember(10)] public int HPMaxInit { get; set; }
    }

    [ProtoContract]
    public class ConfFirstRechargeGiftBox
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// ItemId is read together with the ItemType under tag 3; the row stores the pair, not the
        /// id alone.
        /// </summary>
        [ProtoMember(2)] public int ItemId { get; set; }
        [ProtoMember(3)] public ItemType ItemType { get; set; }
    }

    [ProtoContract]
    public class ConfFlyObjectInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public string FlyObjectResource { get; set; }
    }

    [ProtoContract]
    public class ConfGachaInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// NeedGold, FreeDrawInterval and FreeDrawMax are independent ints; the type does not check
        /// that the limits are positive.
        /// </summary>
        [ProtoMember(2)] public int NeedGold { get; set; }
        [ProtoMember(3)] public int FreeDrawInterval { get; set; }
        [ProtoMember(4)] public int FreeDrawMax { get; set; }
    }

    [ProtoContract]
    public class ConfGameMoneySupplement
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public int GameMoneyGet { get; set; }
        [ProtoMember(3)] public int SupplementCost { get; set; }
    }

    [ProtoContract]
    public class ConfGuildInstanceLevelListInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// Reward is a single int here, where ConfPveLevelListInfo carries a list of star-and-box
        /// entries under the same name.
        /// </summary>
        [ProtoMember(2)] public int Reward { get; set; }
        /// <summary>
        /// Level ids in stored order, which this type keeps as read.
        /// </summary>
        [ProtoMember(3)] public List<int> SortLevelList { get; set; } = new List<int>();
    }

    /// <summary>
    /// A key-only row: only tag 1 maps, and anything else in the data is skipped on read.
    /// </summary>
    [ProtoContract]
    public class ConfGuildInstancePassRewardInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfGuildLevelInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfGuildPrayPointMultiInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public int KongfuStar { get; set; }
        [ProtoMember(3)] public int Num { get; set; }
    }

    [ProtoContract]
    public class ConfGuildPrayRandomRewardInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfGuildPrayRankRewardInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    /// <summary>
    /// Has the same currency, item and count fields as ConfArenaShop, but no exchange limits, and
    /// its tag numbers differ from tag 4 on.
    /// </summary>
    [ProtoContract]
    public class ConfGuildShop
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public int CurrencyPrice { get; set; }
        [ProtoMember(3)] public CurrencyType CurrencyType { get; set; }
        public int ID { get { return PrimaryKey; } }
        [ProtoMember(4)] public int ItemId { get; set; }
        [ProtoMember(5)] public int ItemNum { get; set; }
        [ProtoMember(6)] public ItemType ItemType { get; set; }
    }

    [ProtoContract]
    public class ConfItem
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public string BriefDesc { get; set; }
        [ProtoMember(3)] public string DetailDesc { get; set; }
        public int ID { get { return PrimaryKey; } }
        [ProtoMember(4)] public string Icon { get; set; }
        [ProtoMember(5)] public string Name { get; set; }
        [ProtoMember(6)] public int NeedItemId { get; set; }
        [ProtoMember(7)] public int SortId { get; set; }
        [ProtoMember(8)] public int Star { get; set; }
        /// <summary>
        /// UseFunId is typed ItemUseFunctionType even though its name ends in Id; the enum's
        /// integer value is what is stored.
        /// </summary>
        [ProtoMember(9)] public ItemUseFunctionType UseFunId { get; set; }
        /// <summary>
        /// UseParam is a single int whose meaning is not fixed by this row.
        /// </summary>
        [ProtoMember(10)] public int UseParam { get; set; }
        [ProtoMember(11)] public string UseSuccessDesc { get; set; }
    }

    [ProtoContract]
    public class ConfJuxianzhuangInstanceInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public string Name { get; set; }
        [ProtoMember(3)] public string Desc { get; set; }
        [ProtoMember(4)] public List<int> LevelList { get; set; } = new List<int>();
        [ProtoMember(5)] public List<int> NeedLevelList { get; set; } = new List<int>();
        [ProtoMember(6)] public List<int> BoxIdList { get; set; } = new List<int>();
        /// <summary>
        /// Adds MonsterLevelList to the layout of ConfActiveInstanceInfo and moves ChallengeCount
        /// from tag 7 to tag 8, so the two row types are not wire-compatible.
        /// </summary>
        [ProtoMember(7)] public List<int> MonsterLevelList { get; set; } = new List<int>();
        [ProtoMember(8)] public int ChallengeCount { get; set; }
    }

    [ProtoContract]
    public class ConfKongfu
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public int BookSort { get; set; }
        [ProtoMember(3)] public string BriefDesc { get; set; }
        [ProtoMember(4)] public int CombineCount { get; set; }
        [ProtoMember(5)] public string DetailDesc { get; set; }
        /// <summary>
        /// EnhanceExp is a single int, while ConfKongfuLevelInfo.ExpList holds uint values; the two
        /// use different integer types.
        /// </summary>
        [ProtoMember(6)] public int EnhanceExp { get; set; }
        /// <summary>
        /// EnhanceLevelMax and ReformLevelMax are separate caps, and nothing here relates them.
        /// </summary>
        [ProtoMember(7)] public int EnhanceLevelMax { get; set; }
        [ProtoMember(8)] public int EnhanceTemplateId { get; set; }
        public int ID { get { return PrimaryKey; } }
        [ProtoMember(9)] public string IconRes { get; set; }
        [ProtoMember(10)] public bool IsFragmentKeepExsit { get; set; }
        [ProtoMember(11)] public string Name { get; set; }
        [ProtoMember(12)] public int ReformLevelMax { get; set; }
        [ProtoMember(13)] public int ReformPropertiesGrowAttack { get; set; }
        [ProtoMember(14)] public int ReformPropertiesGrowDefence { get; set; }
        [ProtoMember(15)] public int ReformPropertiesGrowHP { get; set; }
        [ProtoMember(16)] public int ReformTemplateId { get; set; }
        [ProtoMember(17)] public int Star { get; set; }
        [ProtoMember(18)] public int SubStar { get; set; }
        [ProtoMember(19)] public KongfuSubType SubType { get; set; }
    }

    [ProtoContract]
    public class ConfKongfuEnhanceTemplate
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// Three property slots, each an id under tags 2 to 4 paired by number with an Init and a
        /// Grows value under tags 5 to 10. The tags interleave, so slot 2's Init is tag 7, not tag
        /// 6.
        /// </summary>
        [ProtoMember(2)] public PropertiesId PropertiesId1 { get; set; }
        [ProtoMember(3)] public PropertiesId PropertiesId2 { get; set; }
        [ProtoMember(4)] public PropertiesId PropertiesId3 { get; set; }
        [ProtoMember(5)] public int PropertiesInit1 { get; set; }
        [ProtoMember(6)] public int PropertiesGrows1 { get; set; }
        [ProtoMember(7)] public int PropertiesInit2 { get; set; }
        [ProtoMember(8)] public int PropertiesGrows2 { get; set; }
        [ProtoMember(9)] public int PropertiesInit3 { get; set; }
        [ProtoMember(10)] public int PropertiesGrows3 { get; set; }
    }

    [ProtoContract]
    public class ConfKongfuFightStaticReward
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfKongfuLevelInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// uint entries, so a value above int.MaxValue fits but needs care if cast to int.
        /// </summary>
        [ProtoMember(2)] public List<uint> ExpList { get; set; } = new List<uint>();
    }

    [ProtoContract]
    public class ConfKongfuReformCost
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public int GameMoney { get; set; }
        /// <summary>
        /// Item costs and kongfu costs use separate element types, each an id plus a uint count.
        /// </summary>
        [ProtoMember(3)] public List<KongfuReformCostItemList> ItemList { get; set; } = new List<KongfuReformCostItemList>();
        [ProtoMember(4)] public List<KongfuReformCostKongfuList> KongfuList { get; set; } = new List<KongfuReformCostKongfuList>();
    }

    [ProtoContract]
    public class ConfKongfuReformTemplate
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public List<int> ReformCostIdList { get; set; } = new List<int>();
    }

    [ProtoContract]
    public class ConfKongfuRobNPCInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfLoginGiftInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfMailInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public string Title { get; set; }
        [ProtoMember(3)] public string Content { get; set; }
        /// <summary>
        /// Attachments reuse StaticBoxContent, the same element type as ConfStaticBox.Content.
        /// </summary>
        [ProtoMember(4)] public List<StaticBoxContent> Attachment { get; set; } = new List<StaticBoxContent>();
    }

    [ProtoContract]
    public class ConfMainSceneUIFunctionLevelRequirement
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public bool IsClientLock { get; set; }
        [ProtoMember(3)] public string LowerLevelInfo { get; set; }
        [ProtoMember(4)] public int NeedLevel { get; set; }
    }

    [ProtoContract]
    public class ConfMainUIDialogInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfMallItem
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfMallRecharge
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        public int ID { get { return PrimaryKey; } }
        [ProtoMember(2)] public bool IsMonthVIP { get; set; }
        /// <summary>
        /// RMBCostNum and RechargeGoldNum are ints side by side; the row does not compute one from
        /// the other.
        /// </summary>
        [ProtoMember(3)] public int RMBCostNum { get; set; }
        [ProtoMember(4)] public int RechargeGoldNum { get; set; }
        [ProtoMember(5)] public int SortId { get; set; }
    }

    [ProtoContract]
    public class ConfMaskWordInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public string Name { get; set; }
    }

    [ProtoContract]
    public class ConfMonsterInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public int AvatarInfoId { get; set; }
        public int MonsterId { get { return PrimaryKey; } }
        /// <summary>
        /// InitPropertiesAttack, InitPropertiesHP and PropertiesGrowsTemplateId sit here under tags
        /// 3 to 5, and in ConfCardInfo under tags 28 to 30.
        /// </summary>
        [ProtoMember(3)] public int InitPropertiesAttack { get; set; }
        [ProtoMember(4)] public int InitPropertiesHP { get; set; }
        [ProtoMember(5)] public int PropertiesGrowsTemplateId { get; set; }
        /// <summary>
        /// Uses the same ProfessionType enum as ConfCardInfo, so monsters and cards compare by the
        /// same stored values.
        /// </summary>
        [ProtoMember(6)] public ProfessionType ProfessionType { get; set; }
    }

    [ProtoContract]
    public class ConfMultiSelectBox
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfMysteryBussinessman
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public int CurrencyPrice { get; set; }
        [ProtoMember(3)] public CurrencyType CurrencyType { get; set; }
        [ProtoMember(4)] public int GlodPrice { get; set; }
        public int ID { get { return PrimaryKey; } }
        [ProtoMember(5)] public int ItemId { get; set; }
        /// <summary>
        /// ItemNum is a uint here but an int in ConfMysteryShop, though both sit under tag 6.
        /// </summary>
        [ProtoMember(6)] public uint ItemNum { get; set; }
        [ProtoMember(7)] public ItemType ItemType { get; set; }
        /// <summary>
        /// PreviewSortId is the one field ConfMysteryShop lacks; otherwise the layouts match tag
        /// for tag, apart from the type of ItemNum.
        /// </summary>
        [ProtoMember(8)] public int PreviewSortId { get; set; }
    }

    [ProtoContract]
    public class ConfMysteryShop
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public int CurrencyPrice { get; set; }
        [ProtoMember(3)] public CurrencyType CurrencyType { get; set; }
        [ProtoMember(4)] public int GlodPrice { get; set; }
        public int ID { get { return PrimaryKey; } }
        [ProtoMember(5)] public int ItemId { get; set; }
        [ProtoMember(6)] public int ItemNum { get; set; }
        [ProtoMember(7)] public ItemType ItemType { get; set; }
    }

    /// <summary>
    /// The three NPC template tables are all key-only.
    /// </summary>
    [ProtoContract]
    public class ConfNPCEquipTemplate
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfNPCKongfuTemplate
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfNPCTemplate
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    /// <summary>
    /// Has the same layout as ConfAdvancedEquipReformPropertyInfo, but the two remain separate C#
    /// types.
    /// </summary>
    [ProtoContract]
    public class ConfNormalEquipReformPropertyInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public int MaxRate { get; set; }
        [ProtoMember(3)] public int MinRate { get; set; }
    }

    [ProtoContract]
    public class ConfP8MallRecharge
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfPVPRandomDropLevelBase
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfPassiveSkillInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public int FightPowerMulti { get; set; }
        public int PassiveSkillId { get { return PrimaryKey; } }
        [ProtoMember(3)] public string SkillDesc { get; set; }
        [ProtoMember(4)] public string SkillLockIcon { get; set; }
        [ProtoMember(5)] public string SkillName { get; set; }
        [ProtoMember(6)] public string SkillUnlockIcon { get; set; }
        /// <summary>
        /// A single buf id per passive skill, where ConfActiveSkillInfo carries a list.
        /// </summary>
        [ProtoMember(7)] public int BufId { get; set; }
    }

    [ProtoContract]
    public class ConfPlayerFightPowerGift
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public int ContentId { get; set; }
        [ProtoMember(3)] public int FightPower { get; set; }
    }

    [ProtoContract]
    public class ConfPlayerLevelInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// LevelUpExp is one int per key; the row holds no running total.
        /// </summary>
        [ProtoMember(2)] public int LevelUpExp { get; set; }
    }

    [ProtoContract]
    public class ConfPlayerLevelProfit
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public int NeedLevel { get; set; }
        [ProtoMember(3)] public uint GoldMoneyNum { get; set; }
    }

    [ProtoContract]
    public class ConfPlayerRandomNameInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// The three name parts are independent strings, each null when its tag is absent.
        /// </summary>
        [ProtoMember(2)] public string FirstName { get; set; }
        [ProtoMember(3)] public string LastName { get; set; }
        [ProtoMember(4)] public string MiddleName { get; set; }
    }

    [ProtoContract]
    public class ConfProfessionSkillBall
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public string SkillBallPath { get; set; }
    }

    [ProtoContract]
    public class ConfPropertiesGrowsTemplate
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public int PropertiesAttackGrows { get; set; }
        [ProtoMember(3)] public int PropertiesHPGrows { get; set; }
    }

    [ProtoContract]
    public class ConfPropertiesNameInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        public int PropertiesId { get { return PrimaryKey; } }
        [ProtoMember(2)] public string PropertiesName { get; set; }
        [ProtoMember(3)] public PropertiesType PropertiesType { get; set; }
    }

    [ProtoContract]
    public class ConfPveInstanceInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public int GuildInstanceLevelListId { get; set; }
        [ProtoMember(3)] public List<int> InstanceDifficultList { get; set; } = new List<int>();
        public int InstanceId { get { return PrimaryKey; } }
        [ProtoMember(4)] public int IsInGuildInstance { get; set; }
        [ProtoMember(5)] public string LevelsUIBackGround { get; set; }
        [ProtoMember(6)] public string LockPicture { get; set; }
        [ProtoMember(7)] public string Name { get; set; }
        [ProtoMember(8)] public string Picture { get; set; }
        /// <summary>
        /// SortId and UnlockInstanceGuildLevel are uints while the other numbers here are ints, so
        /// comparisons between them need a cast.
        /// </summary>
        [ProtoMember(9)] public uint SortId { get; set; }
        [ProtoMember(10)] public uint UnlockInstanceGuildLevel { get; set; }
        /// <summary>
        /// UnlockInstanceId, UnlockInstanceNeedGIToken and SequenceId are independent ints; the row
        /// does not check that the unlock id names another instance.
        /// </summary>
        [ProtoMember(11)] public int UnlockInstanceId { get; set; }
        [ProtoMember(12)] public int UnlockInstanceNeedGIToken { get; set; }
        [ProtoMember(13)] public int SequenceId { get; set; }
    }

    [ProtoContract]
    public class ConfPveLevelInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// BattleId is an int; the battle row with that key is not loaded with this row.
        /// </summary>
        [ProtoMember(2)] public int BattleId { get; set; }
        /// <summary>
        /// BossItemDropList and ItemDropList hold entries with only an id and an ItemType, and no
        /// count.
        /// </summary>
        [ProtoMember(3)] public List<PveLevelInfoBossItemDropList> BossItemDropList { get; set; } = new List<PveLevelInfoBossItemDropList>();
        [ProtoMember(4)] public bool IsEssence { get; set; }
        [ProtoMember(5)] public List<PveLevelInfoItemDropList> ItemDropList { get; set; } = new List<PveLevelInfoItemDropList>();
        public int LevelId { get { return PrimaryKey; } }
        [ProtoMember(6)] public uint MaxChallengeCount { get; set; }
        [ProtoMember(7)] public int MonsterLevel { get; set; }
        [ProtoMember(8)] public string Name { get; set; }
        [ProtoMember(9)] public string Picture { get; set; }
    }

    [ProtoContract]
    public class ConfPveLevelListInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// Each PveLevelListInfoReward pairs a StarNum with a BoxId; the list keeps the stored
        /// order and is not sorted by StarNum.
        /// </summary>
        [ProtoMember(2)] public List<PveLevelListInfoReward> Reward { get; set; } = new List<PveLevelListInfoReward>();
        /// <summary>
        /// SortLevelList appears here and in ConfGuildInstanceLevelListInfo, under tag 3 in both.
        /// </summary>
        [ProtoMember(3)] public List<int> SortLevelList { get; set; } = new List<int>();
    }

    [ProtoContract]
    public class ConfRandomBox
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfRechargeActiveInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfRechargeActiveRewardInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfRechargeActiveRewardTemplate
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfSFExpressTaskInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public int SubStarNeed1 { get; set; }
        [ProtoMember(3)] public SFExpressTaskType TaskType { get; set; }
        [ProtoMember(4)] public string Name { get; set; }
        [ProtoMember(5)] public string Desc { get; set; }
        [ProtoMember(6)] public int Duration { get; set; }
        [ProtoMember(7)] public int BoxId { get; set; }
    }

    [ProtoContract]
    public class ConfShortTermRechargeActiveInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfSignInInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public List<SignInInfoReward> Reward { get; set; } = new List<SignInInfoReward>();
    }

    [ProtoContract]
    public class ConfSoundPathTable
    {
        /// <summary>
        /// This table has no PrimaryKey: tag 1 is the string SoundId, so rows are keyed by string
        /// rather than by int.
        /// </summary>
        [ProtoMember(1)] public string SoundId { get; set; }
    }

    [ProtoContract]
    public class ConfStaticBox
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// Content entries keep their stored order; each carries its own id, uint count and
        /// ItemType.
        /// </summary>
        [ProtoMember(2)] public List<StaticBoxContent> Content { get; set; } = new List<StaticBoxContent>();
    }

    [ProtoContract]
    public class ConfStoryBoard
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public bool StoryEndFlag { get; set; }
    }

    [ProtoContract]
    public class ConfStrengthEnergySupplement
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public int EnergySupplementCost { get; set; }
        [ProtoMember(3)] public int StrengthSupplementCost { get; set; }
    }

    [ProtoContract]
    public class ConfStringTable
    {
        /// <summary>
        /// Two identifiers, a string under tag 1 and an int under tag 2, sit beside the text in
        /// Value; the row type does not keep the two ids in step.
        /// </summary>
        [ProtoMember(1)] public string StringId { get; set; }
        [ProtoMember(2)] public int StringIntId { get; set; }
        [ProtoMember(3)] public string Value { get; set; }
    }

    [ProtoContract]
    public class ConfSystemAnnouncement
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public string Content { get; set; }
        [ProtoMember(3)] public AnnouncementType Type { get; set; }
    }

    [ProtoContract]
    public class ConfTimeLimitedCircleInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfTimeLimitedGachaInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfTimeLimitedGachaReward
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfTimeRewardDropInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfTreasureHuntCheckerboardInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public string Desc { get; set; }
        [ProtoMember(3)] public CheckerboardType EventType { get; set; }
        [ProtoMember(4)] public string IconPath { get; set; }
        [ProtoMember(5)] public int ItemId { get; set; }
        [ProtoMember(6)] public ItemType ItemType { get; set; }
        [ProtoMember(7)] public string Name { get; set; }
        [ProtoMember(8)] public int SortId { get; set; }
    }

    [ProtoContract]
    public class ConfTreasureHuntInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfTreasureHuntMapCircleGroupInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfTreasureHuntMapCircleInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfTreasureHuntTimeInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfUserGuideData
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// The two activation flags under tags 2 and 3 can both be true or both be false, as the
        /// type does not make them exclusive.
        /// </summary>
        [ProtoMember(2)] public bool IsActivateByUIClicked { get; set; }
        [ProtoMember(3)] public bool IsActivateByUILoading { get; set; }
        [ProtoMember(4)] public string Location { get; set; }
        /// <summary>
        /// TriggerCondition and Param are raw strings; any structure in them is parsed by the code
        /// that reads this row.
        /// </summary>
        [ProtoMember(5)] public string TriggerCondition { get; set; }
        [ProtoMember(6)] public string Param { get; set; }
    }

    [ProtoContract]
    public class ConfVIPPrivilege
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        /// <summary>
        /// Cost lists sit beside separate count fields; the type does not tie a list's length to
        /// its count.
        /// </summary>
        [ProtoMember(2)] public List<int> ArenaChallengeRefreshCost { get; set; } = new List<int>();
        [ProtoMember(3)] public int ArenaChallengeRefreshCount { get; set; }
        [ProtoMember(4)] public int EnergySupplementCount { get; set; }
        [ProtoMember(5)] public int GameMoneySupplementCount { get; set; }
        [ProtoMember(6)] public List<int> GuildShopRefreshCost { get; set; } = new List<int>();
        [ProtoMember(7)] public int GuildShopRefreshMaxNum { get; set; }
        [ProtoMember(8)] public List<int> InstanceChallengeRefreshCost { get; set; } = new List<int>();
        /// <summary>
        /// InstanceChallengeRefreshCount is the one uint among these counts.
        /// </summary>
        [ProtoMember(9)] public uint InstanceChallengeRefreshCount { get; set; }
        [ProtoMember(10)] public int JuxianzhuangChallengeRefreshCount { get; set; }
        [ProtoMember(11)] public int LevelUpRechargeNum { get; set; }
        [ProtoMember(12)] public List<int> MysteryBussinessmanRefreshCost { get; set; } = new List<int>();
        [ProtoMember(13)] public int MysteryBussinessmanRefreshCount { get; set; }
        [ProtoMember(14)] public int MysteryShopFreeRefreshMaxNum { get; set; }
        [ProtoMember(15)] public int MysteryShopGoldRefreshMaxNum { get; set; }
        [ProtoMember(16)] public int StrengthSupplementCount { get; set; }
        [ProtoMember(17)] public int VIPGiftBoxID { get; set; }
        /// <summary>
        /// VIPLevel is the key, so there is one row per VIP level value; it is not serialized.
        /// </summary>
        public int VIPLevel { get { return PrimaryKey; } }
        /// <summary>
        /// The YungongJuqi fields follow the same pattern: a cost list and an int cap for each
        /// action.
        /// </summary>
        [ProtoMember(18)] public List<int> YungongJuqiActiveCountPurchaseCost { get; set; } = new List<int>();
        [ProtoMember(19)] public int YungongJuqiActiveCountPurchaseMaxNum { get; set; }
        [ProtoMember(20)] public List<int> YungongJuqiContentRefreshCost { get; set; } = new List<int>();
        [ProtoMember(21)] public int YungongJuqiContentRefreshCountMax { get; set; }
    }

    [ProtoContract]
    public class ConfVIPProfitInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfVIPProfitRewardTemplate
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfVIPRandomBoxInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    [ProtoContract]
    public class ConfYungongJuqiContentInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public int AddZhenqiCount { get; set; }
        [ProtoMember(3)] public string Desc { get; set; }
        public int ID { get { return PrimaryKey; } }
        [ProtoMember(4)] public string IconRes { get; set; }
        [ProtoMember(5)] public string Name { get; set; }
        /// <summary>
        /// StateId is a plain int; this row holds only the id, not the state row itself.
        /// </summary>
        [ProtoMember(6)] public int StateId { get; set; }
    }

    [ProtoContract]
    public class ConfYungongJuqiStateInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
        [ProtoMember(2)] public string DetailDesc { get; set; }
        /// <summary>
        /// ExtraParam is an int list with no fixed length or meaning in this type.
        /// </summary>
        [ProtoMember(3)] public List<int> ExtraParam { get; set; } = new List<int>();
        [ProtoMember(4)] public string IconRes { get; set; }
        [ProtoMember(5)] public int IsNegative { get; set; }
        [ProtoMember(6)] public string Name { get; set; }
        [ProtoMember(7)] public string ShortDesc { get; set; }
        [ProtoMember(8)] public string ShowTitle { get; set; }
    }

    [ProtoContract]
    public class ConfZhenqiSlotInfo
    {
        [ProtoMember(1)] public int PrimaryKey { get; set; }
    }

    /// <summary>
    /// The element types start here. They have no PrimaryKey and are read as entries inside the
    /// lists of the rows above.
    /// </summary>
    [ProtoContract]
    public class CardEvolutionCostCardList
    {
        [ProtoMember(1)] public int CardId { get; set; }
        /// <summary>
        /// A uint count; the card id and count travel together in one sub-message per element.
        /// </summary>
        [ProtoMember(2)] public uint Num { get; set; }
    }

    [ProtoContract]
    public class CardEvolutionCostItemList
    {
        [ProtoMember(1)] public int ItemId { get; set; }
        [ProtoMember(2)] public uint Num { get; set; }
    }

    [ProtoContract]
    public class CardInfoEquipLink
    {
        [ProtoMember(1)] public int EquipId { get; set; }
    }

    [ProtoContract]
    public class CardInfoKongfuLink
    {
        [ProtoMember(1)] public int KongfuId { get; set; }
    }

    [ProtoContract]
    public class DailyTaskBonusBoxReward
    {
        [ProtoMember(1)] public int Id { get; set; }
        [ProtoMember(2)] public uint Num { get; set; }
        [ProtoMember(3)] public ItemType Type { get; set; }
    }

    [ProtoContract]
    public class SignInInfoReward
    {
        [ProtoMember(1)] public int Id { get; set; }
        [ProtoMember(2)] public uint Num { get; set; }
        [ProtoMember(3)] public ItemType Type { get; set; }
    }

    [ProtoContract]
    public class DailyTaskInfoReward
    {
        [ProtoMember(1)] public int Id { get; set; }
        [ProtoMember(2)] public uint Num { get; set; }
        [ProtoMember(3)] public ItemType Type { get; set; }
    }

    [ProtoContract]
    public class DaoChangActivityInfoRefRewardInfo
    {
        [ProtoMember(1)] public int Id { get; set; }
        [ProtoMember(2)] public ItemType Type { get; set; }
    }

    [ProtoContract]
    public class DaoChangActivityInfoRewardInfo
    {
        [ProtoMember(1)] public int Id { get; set; }
        [ProtoMember(2)] public ItemType Type { get; set; }
    }

    [ProtoContract]
    public class DaoChangRewardDetailDataContent
    {
        [ProtoMember(1)] public int Id { get; set; }
        [ProtoMember(2)] public int Num { get; set; }
        [ProtoMember(3)] public ItemType Type { get; set; }
    }

    [ProtoContract]
    public class KongfuReformCostItemList
    {
        [ProtoMember(1)] public int ItemId { get; set; }
        [ProtoMember(2)] public uint Num { get; set; }
    }

    [ProtoContract]
    public class KongfuReformCostKongfuList
    {
        [ProtoMember(1)] public int KongfuId { get; set; }
        [ProtoMember(2)] public uint Num { get; set; }
    }

    [ProtoContract]
    public class PveLevelInfoBossItemDropList
    {
        [ProtoMember(1)] public int Id { get; set; }
        [ProtoMember(2)] public ItemType Type { get; set; }
    }

    [ProtoContract]
    public class PveLevelInfoItemDropList
    {
        [ProtoMember(1)] public int Id { get; set; }
        [ProtoMember(2)] public ItemType Type { get; set; }
    }

    [ProtoContract]
    public class PveLevelListInfoReward
    {
        [ProtoMember(1)] public int StarNum { get; set; }
        [ProtoMember(2)] public int BoxId { get; set; }
    }

    [ProtoContract]
    public class StaticBoxContent
    {
        [ProtoMember(1)] public int Id { get; set; }
        /// <summary>
        /// A uint, so only zero or positive counts fit. StaticBoxContent is shared by ConfStaticBox
        /// and ConfMailInfo, so changing it changes both.
        /// </summary>
        [ProtoMember(2)] public uint Num { get; set; }
        [ProtoMember(3)] public ItemType Type { get; set; }
    }
}
