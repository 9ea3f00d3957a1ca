// Enumerations of the configuration tables. Names that files spell in several ways are aliases of one value.
namespace Quaterex.ProjectM.Config
{
    /// <summary>
    /// Every extra name below shares its value with one of the numbered members. Enum.Parse
    /// therefore turns any spelling into a single value: "Hero", "ITEM_CARD" and "Card" all give 1.
    /// The reverse does not hold one to one: ToString on an aliased value returns one of its names,
    /// and which one is not fixed, so compare values, not the strings ToString returns. A switch
    /// can hold only one case label per value, so two aliases of the same value in one switch do
    /// not compile.
    /// </summary>
    public enum ItemType
    {
        /// <summary>
        /// An ItemType field that is never assigned holds 0, so it compares equal to
        /// ItemType_INVAILD, Unknown and ITEM_NONE alike.
        /// </summary>
        ItemType_INVAILD = 0,
        Unknown = ItemType_INVAILD,
        ITEM_NONE = ItemType_INVAILD,
        Card = 1,
        CARD = Card,
        ItemType_Card = Card,
        ITEM_CARD = Card,
        ITEM_TYPE_CARD = Card,
        ItemTypeHero = Card,
        Hero = Card,
        ItemType_KongfuCard = Card,
        CardFragment = 2,
        CARD_FRAGMENT = CardFragment,
        ItemType_CardFragment = CardFragment,
        ItemTypePiece = CardFragment,
        Soldier = CardFragment,
        ItemType_KongfuCardFragment = CardFragment,
        Item = 3,
        ITEM = Item,
        ItemType_Item = Item,
        ITEM_TYPE_ITEM = Item,
        ItemTypeNormalItem = Item,
        Prop = Item,
        ItemType_ConsumableItem = Item,
        Equip = 4,
        EQUIP = Equip,
        ItemType_Equip = Equip,
        ItemTypeEquip = Equip,
        ItemType_KongfuEquip = Equip,
        EquipFragment = 5,
        EQUIPFRAGMENT = EquipFragment,
        ItemType_EquipFragment = EquipFragment,
        ItemTypeEquipPiece = EquipFragment,
        Jueji = EquipFragment,
        ItemType_KongfuEquipFragment = EquipFragment,
        Kongfu = 6,
        WUXUE = Kongfu,
        ItemType_Kongfu = Kongfu,
        ItemTypeKongfu = Kongfu,
        BattleSoul = Kongfu,
        ItemType_KongfuBook = Kongfu,
        KongfuFragment = 7,
        WUXUE_FRAGMENT = KongfuFragment,
        ItemType_KongfuFragment = KongfuFragment,
        ItemTypeKongfuPiece = KongfuFragment,
        CampSoul = KongfuFragment,
        ItemType_KongfuBookFragment = KongfuFragment,
        /// <summary>
        /// Members 8 to 15 each get a number of their own, and only GOLDMONEY has a second
        /// spelling.
        /// </summary>
        GAMEMONEY = 8,
        GOLDMONEY = 9,
        GoldMoney = GOLDMONEY,
        CARD_SOUL = 10,
        ArenaCredit = 11,
        GuildContribute = 12,
        IT_COUPON = 13,
        ZhenQi = 14,
        LEGACY = 15,
        /// <summary>
        /// These four names reuse earlier numbers instead of adding new ones, so once parsed they
        /// cannot be told apart from those members: (int)ItemType.Gem is 4, and ItemType.Gem ==
        /// ItemType.Equip is true. Code that must treat them differently needs something other than
        /// the ItemType value.
        /// </summary>
        Gem = Equip,
        Mirror = EquipFragment,
        RandomCaipu = Item,
        KongfuManual = KongfuFragment,
        /// <summary>
        /// No member is numbered 16, 17 or 18. Casting one of those numbers gives a value for which
        /// Enum.IsDefined is false, and ToString prints the number, so ((ItemType)17).ToString() is
        /// "17".
        /// </summary>
        MALLTYPE_GIFT = 19,
    }

    /// <summary>
    /// Each nonzero value has several spellings that parse to it: "mage", "Xinfa" and
    /// "PROFESSION_WIZARD" all give 3. Neutral (0) is what an unset field holds.
    /// </summary>
    public enum ProfessionType
    {
        Neutral = 0,
        Defender = 1,
        /// <summary>
        /// Enum.Parse is case sensitive unless ignoreCase is passed. "warrior" and "Warrior" are
        /// therefore separate names here, and both resolve to 1.
        /// </summary>
        warrior = Defender,
        PROFESSION_WARRIOR = Defender,
        Warrior = Defender,
        Qingqu = Defender,
        Attacker = 2,
        assassin = Attacker,
        PROFESSION_ROGUE = Attacker,
        Ciku = Attacker,
        Shooter = 3,
        mage = Shooter,
        PROFESSION_WIZARD = Shooter,
        Xinfa = Shooter,
        Healer = 4,
        priest = Healer,
        PROFESSION_PRIEST = Healer,
        Chapu = Healer,
    }

    public enum PropertiesId
    {
        PropertiesId_Invalid = 0,
        HP = 1,
        PROP_HP = HP,
        Attack = 2,
        PROP_ATTACK = Attack,
        /// <summary>
        /// DmgAdd is an alias of Attack (2), not of DmgAddPct (4), so parsing "DmgAdd" yields the
        /// attack id.
        /// </summary>
        DmgAdd = Attack,
        Defence = 3,
        DmgAddPct = 4,
        PROP_DAMAGE_ADD = DmgAddPct,
        PropertiesId_DamageAdd = DmgAddPct,
        DmgDec = 5,
        PROP_DAMAGE_RECVADD = DmgDec,
        PropertiesId_DamageRecvAdd = DmgDec,
        /// <summary>
        /// No member is numbered 6, so (PropertiesId)6 is undefined and prints as "6".
        /// </summary>
        ADDITION_SSPRITE_ATK_MAXVALUE = 7,
        ADDITION_SSPRITE_HP_MAXVALUE = 8,
        ADDITION_SSPRITE_LEGION_ATK_MAXVALUE = 9,
        ADDITION_SSPRITE_LEGION_HP_MAXVALUE = 10,
    }

    /// <summary>
    /// No member is numbered 0. An unset UIFunctionType field therefore holds a value with no name,
    /// and Enum.IsDefined returns false for it.
    /// </summary>
    public enum UIFunctionType
    {
        UI_FUNCTION_TYPE_CHARGE = 1,
        /// <summary>
        /// Unlike its neighbours, 2 has no UI_FUNCTION_TYPE_ spelling and parses only from "_Mall".
        /// </summary>
        _Mall = 2,
        UI_FUNCTION_TYPE_DAILY = 3,
        _DailyTask = UI_FUNCTION_TYPE_DAILY,
        UI_FUNCTION_TYPE_SIGNIN = 4,
        _SignIn = UI_FUNCTION_TYPE_SIGNIN,
        UI_FUNCTION_TYPE_PVE = 5,
        _PVE = UI_FUNCTION_TYPE_PVE,
        UI_FUNCTION_TYPE_DECOMPOSE = 6,
        _CardDecompose = UI_FUNCTION_TYPE_DECOMPOSE,
        TreasureHunt = 7,
        _TreasureHunt = TreasureHunt,
        UI_FUNCTION_TYPE_DAO_CHANG = 8,
        DaoChang = UI_FUNCTION_TYPE_DAO_CHANG,
        DaoChangActivity = UI_FUNCTION_TYPE_DAO_CHANG,
        /// <summary>
        /// The two spellings differ by one letter and both parse to 9, so data written with either
        /// one reads back the same.
        /// </summary>
        ChuangWangBaoZang = 9,
        ChuanWangBaoZang = ChuangWangBaoZang,
        Adventure = 10,
        AdventrueEnter = Adventure,
        SFExpress = 11,
        SFExpressage = SFExpress,
        JuXianZhuang = 12,
        UI_FUNCTION_AUTO_BATTLE = 13,
        UI_FUNCTION_TYPE_GALLERY = 14,
        UI_FUNCTION_TYPE_GUILD = 15,
        UI_FUNCTION_TYPE_PVE_EVENT = 16,
        UI_FUNCTION_TYPE_PVP = 17,
        ChangeCard = 18,
        EncounterMonster = 19,
        FightPowerGift = 20,
        InstanceHouXin = 21,
        InstanceMoneyOrExp = 22,
        JinmaiChongxue = 23,
        JuxianzhuangActive9 = 24,
        KongFuRob = 25,
        MarriageCeremony = 26,
        MoJiaoRuQin = 27,
        YungongJuqi = 28,
    }

    /// <summary>
    /// Values run from 0 to 54 with no gaps and no aliases, so each of the 55 names stands for
    /// exactly one id.
    /// </summary>
    public enum ConfigableConstId
    {
        CONF_EQUIP_RESTORE_ITEM_ID = 0,
        CONF_CARD_PASSIVESKILL_NORMALRESET_ITEM_COUNT = 1,
        CONF_CARD_PASSIVESKILL_ADVANCERESET_ITEM_COUNT = 2,
        CONF_CARD_PASSIVESKILL_ADVANCERESET_GOLD_COUNT = 3,
        ArenaChallengeMax = 4,
        CLOSED_RANGED_ATTACK_DISTANCE = 5,
        /// <summary>
        /// The numbers in the CONFIG_CONSTANTS_ID names are not the members' values:
        /// CONFIG_CONSTANTS_ID_170 is 6 and CONFIG_CONSTANTS_ID_74 is 7.
        /// </summary>
        CONFIG_CONSTANTS_ID_170 = 6,
        CONFIG_CONSTANTS_ID_74 = 7,
        CONFIG_CONSTANTS_ID_77 = 8,
        CONFIG_CONSTANTS_ID_78 = 9,
        CONFIG_CONSTANTS_ID_81 = 10,
        CONFIG_CONSTANTS_ID_83 = 11,
        CONFIG_CONSTANTS_ID_84 = 12,
        CONFIG_CONSTANTS_ID_85 = 13,
        CONFIG_CONSTANTS_ID_96 = 14,
        CONFIG_CONSTANTS_ID_97 = 15,
        ConfigableConstId_GameEventAnnouncementShowCount = 16,
        ConfigableConstId_MysteryShopFreeRefreshCD = 17,
        ConfigableConstId_MysteryShopGoldRefreshCost = 18,
        ConfigableConstId_MysteryShopRefreshItemId = 19,
        ConstMyseryBussinessmarForeverBuyPrice = 20,
        ConstMyseryBussinessmarForeverBuyVIPLevel = 21,
        ConstVIPFirstStageProfitMaxDays = 22,
        DAOCHANG_BUY_CHALLENGE_COUNT_REWARD = 23,
        DaoChangChallengeCountRefreshCount = 24,
        DaoChangChallengeCountRefreshExpense = 25,
        DaoChangChallengeCountRefreshMax = 26,
        DaoChangDefaultChallengeNum = 27,
        EnergyCD = 28,
        EnergyMax = 29,
        GUILD_BATTLE_SECONDS = 30,
        GUILD_CREATE_LEVEL_BJ = 31,
        GUILD_CREATE_LEVEL_GOLD = 32,
        GUILD_CREATE_LEVEL_VIP = 33,
        HAS_MORE_CARD_THRESHOLD = 34,
        MIDDLE_LINE_Y = 35,
        MIDDLE_RANGED_ATTACK_DISTANCE = 36,
        MealRewardTimeLunch = 37,
        MealRewardTimeSupper = 38,
        MysteryBussinessmanFirstOnline = 39,
        MysteryBussinessmanOneMinute = 40,
        MysteryBussinessmanOpenLevel = 41,
        MysteryBussinessmanTenMinute = 42,
        MysteryBussinessmanThirtySecond = 43,
        StrengthCD = 44,
        TimeLimitedGachaSSROrTenGetNeedGold = 45,
        VIPProfit_FirstStage_BuyNeedGold = 46,
        VIPProfit_FirstStage_BuyNeedVIPLevel = 47,
        VIPProfit_SecondStage_BuyNeedGold = 48,
        VIPProfit_SecondStage_BuyNeedVIPLevel = 49,
        YungongJuqiActiveCountItemId = 50,
        YungongJuqiActiveCountMax = 51,
        YungongJuqiQigongBoxNum = 52,
        strengthMax = 53,
        GuildPrayCountPurchaseGold = 54,
    }

    /// <summary>
    /// This DEFAULT_USER_GUIDE_NULL is 14, while the member with the same name in
    /// UserGuideTriggerStage is 0. After casting both to int, they differ.
    /// </summary>
    public enum DailyTaskType
    {
        DAILY_TASK_TYPE_BATTLE_FOR_JU_XIANZHUANG = 0,
        DAILY_TASK_TYPE_DAILY_ACTIVITY = 1,
        DAILY_TASK_TYPE_ENERGY_ADVENTURE = 2,
        DAILY_TASK_TYPE_FACEBOOK_SHARE = 3,
        DAILY_TASK_TYPE_FUWEN_PVE_SELECT = 4,
        DAILY_TASK_TYPE_GAME_MONEY_SUPPLEMENT = 5,
        DAILY_TASK_TYPE_GUILD_PRAY = 6,
        DAILY_TASK_TYPE_KILL_MONSTER = 7,
        DAILY_TASK_TYPE_KUNGFU_STEALING = 8,
        DAILY_TASK_TYPE_MEET_GOD = 9,
        DAILY_TASK_TYPE_PVE = 10,
        DAILY_TASK_TYPE_PVP = 11,
        DAILY_TASK_TYPE_SHORP = 12,
        DAILY_TASK_TYPE_SONG_SHUIYUN_EXPRESS = 13,
        DEFAULT_USER_GUIDE_NULL = 14,
    }

    public enum TipsVisibility
    {
        alertVisibleType = 0,
    }

    /// <summary>
    /// AdvInit is 0 here but 1 in AdventrueEventType, and Start is 7 here but 3 in
    /// DaoChangActivityState. An int written from one of these enums cannot be read back as
    /// another.
    /// </summary>
    public enum AdventrueState
    {
        AdvInit = 0,
        FightPoint = 1,
        FightPointFailRes = 2,
        FightPointWinRes = 3,
        OtherPoint = 4,
        OtherRes = 5,
        StandPoint = 6,
        Start = 7,
        TreasurePoint = 8,
        _BetrayWait = 9,
        _BuyReward = 10,
        _ChallengeLose = 11,
    }

    public enum AdventrueEventType
    {
        Activity = 0,
        AdvInit = 1,
        Battle = 2,
        Mics = 3,
        Normal = 4,
        Specific = 5,
        Treasure1 = 6,
        Treasure2 = 7,
        Treasure3 = 8,
        VeryRare = 9,
    }

    /// <summary>
    /// None is 0. Each title has four spellings: "GuildMaster", "GuildTitle_CEO", "_CEO" and "CEO"
    /// all give 1.
    /// </summary>
    public enum GuildTitle
    {
        None = 0,
        CEO = 1,
        GuildMaster = CEO,
        GuildTitle_CEO = CEO,
        _CEO = CEO,
        VP = 2,
        ViceGuildMaster = VP,
        GuildTitle_VP = VP,
        _VP = VP,
        Staff = 3,
        Member = Staff,
        GuildTitle_Staff = Staff,
        _Staff = Staff,
    }

    /// <summary>
    /// Only Weapon, Armor and Jewelry have EST_ aliases. Mianju, Shoe and Wujiang (4 to 6) parse
    /// from one name each.
    /// </summary>
    public enum EquipSubType
    {
        None = 0,
        EQUIP_SUBTYPE_NON = None,
        Weapon = 1,
        EST_Weapon = Weapon,
        Armor = 2,
        EST_Armor = Armor,
        Yifu = Armor,
        Jewelry = 3,
        EST_Jewelry = Jewelry,
        Mianju = 4,
        Shoe = 5,
        Wujiang = 6,
    }

    /// <summary>
    /// Values 1 to 4 each have a KongfuSubType_ alias, and 5 to 10 have one name each. Attack here
    /// is 5, which has no link to PropertiesId.Attack (2) or FightProcessType.Attack (0).
    /// </summary>
    public enum KongfuSubType
    {
        None = 0,
        KONGFU_SUBTYPE_NON = None,
        NeiGong = 1,
        KongfuSubType_NeiGong = NeiGong,
        WaiGong = 2,
        KongfuSubType_WaiGong = WaiGong,
        QingGong = 3,
        KongfuSubType_QingGong = QingGong,
        QiTaGong = 4,
        KongfuSubType_QiTaGong = QiTaGong,
        Attack = 5,
        AttackUp = 6,
        KongfuAttr = 7,
        KongfuBattle = 8,
        KongfuSpecial = 9,
        Recover = 10,
    }

    /// <summary>
    /// Numbers 4 and 5 have no name, so a state number 4 or 5 read from data is undefined. An unset
    /// field holds 0, which is Apply, also spelled Registering and _Application.
    /// </summary>
    public enum DaoChangActivityState
    {
        Apply = 0,
        Registering = Apply,
        _Application = Apply,
        Fight = 1,
        Processing = Fight,
        _Release = Fight,
        Finish = 2,
        Prepare = 3,
        Start = Prepare,
        Rest = 6,
        Settlement = 7,
    }

    public enum UserGuideTriggerStage
    {
        DEFAULT_USER_GUIDE_NULL = 0,
        USER_GUIDE_CHANGE_NAME = 1,
    }

    /// <summary>
    /// No member is 0, so the default of a field of this type is unnamed. "_Difficult" parses to 2
    /// and "_die" parses to 3.
    /// </summary>
    public enum InstanceDifficultType
    {
        InstanceDifficultType_Easy = 1,
        InstanceDifficultType_Hard = 2,
        _Difficult = InstanceDifficultType_Hard,
        InstanceDifficultType_Hell = 3,
        _die = InstanceDifficultType_Hell,
    }

    public enum StoryTriggerType
    {
        BattleEnd = 0,
        BattleWave = 1,
    }

    public enum AnnouncementType
    {
        OnlyClient = 0,
    }


    /// <summary>
    /// The shops' currencies, numbered as the player's currencies (MoneyItemID) they are paid from.
    /// </summary>
    public enum CurrencyType
    {
        Credit = 1,
        CardSoul = 2,
        Guild = 3,
    }

    /// <summary>
    /// ItemUseFunctionTypeOpenBox (7) and OpenBox (9) are different values, and so are
    /// ItemUseFunctionTypeKey (5) and UseKey (10). A check against one of each pair does not match
    /// the other.
    /// </summary>
    public enum ItemUseFunctionType
    {
        GetItem = 0,
        ItemUseFunctionTypeBuyChest = 1,
        ItemUseFunctionTypeBuyRes = 2,
        ItemUseFunctionTypeBuyStamina = 3,
        ItemUseFunctionTypeChangePlayerName = 4,
        ItemUseFunctionTypeKey = 5,
        ItemUseFunctionTypeMutiSelectBox = 6,
        ItemUseFunctionTypeOpenBox = 7,
        ItemUseFunctionreateGuild = 8,
        OpenBox = 9,
        UseKey = 10,
    }

    public enum SFExpressTaskType
    {
        SFExpressTaskType_SpecificCard = 0,
        SFExpressTaskType_SubStar = 1,
    }

    /// <summary>
    /// CPT_NONE is 2, so an unset field holds CPT_CASH (0), not CPT_NONE.
    /// </summary>
    public enum CheckerboardType
    {
        CPT_CASH = 0,
        CPT_ITEM = 1,
        CPT_NONE = 2,
        CPT_PVE = 3,
        CPT_VIP = 4,
    }

    public enum PropertiesType
    {
        PropertiesValue = 0,
    }

    /// <summary>
    /// Each draw kind has two spellings: COPPER and Low are 1, GOLD and Nomal are 2, DIAMOND and
    /// High are 3. PlayerContext passes these numbers as gacha config ids. No member is 0.
    /// </summary>
    public enum GachaType
    {
        COPPER = 1,
        Low = COPPER,
        GOLD = 2,
        Nomal = GOLD,
        DIAMOND = 3,
        High = DIAMOND,
    }

    /// <summary>
    /// All four results are below zero, and none is 0 or above.
    /// </summary>
    public enum ConfPlayerNameChangeResult
    {
        CONFIG_PLAYER_NAME_CHANGE_RESULT_ILLEGAL = -1,
        CONFIG_PLAYER_NAME_CHANGE_RESULT_SAMENAME = -2,
        CONFIG_PLAYER_NAME_CHANGE_RESULT_COST = -3,
        CONFIG_PLAYER_NAME_CHANGE_RESULT_TOO_LONG = -4,
    }

    public enum ConfGlobalReturnCode
    {
        CONFIG_GLOBAL_RETURN_CODE_DEFAULT = 0,
    }

    public enum ActiveSkillTargetType
    {
        ADJACENT_ROUND = 0,
        FULLRANGE = 1,
        LARGER = 2,
        RANGE_ROUND = 3,
        SELF = 4,
        THINER = 5,
    }

    /// <summary>
    /// PROCESS_NONE is 12, not 0, so an unset field holds Attack (0).
    /// </summary>
    public enum FightProcessType
    {
        Attack = 0,
        BulletAttack = 1,
        BulletAttackOnly = 2,
        CastingEffect = 3,
        EnergyCharge = 4,
        FallingObject = 5,
        FlyObject = 6,
        ForceAttack = 7,
        HealSingle = 8,
        MultiSlash = 9,
        NormalAttack = 10,
        NormalAttack2 = 11,
        PROCESS_NONE = 12,
        PROCESS_START = 13,
        PowerAttackMelee = 14,
        PowerAttackRange = 15,
        RangeAppear = 16,
        RangeAttack = 17,
        SingMagic = 18,
        SingleMagic = 19,
        SlashTwice = 20,
    }

    /// <summary>
    /// Here HP is 0 and Attack is 1, while in PropertiesId HP is 1 and Attack is 2. A cast between
    /// the two enums does not map one to the other: (PropertiesId)(int)EquipReformPropertyId.Attack
    /// is PropertiesId.HP.
    /// </summary>
    public enum EquipReformPropertyId
    {
        HP = 0,
        Attack = 1,
        DamageAdd = 2,
        DamageRecvAdd = 3,
    }

    /// <summary>
    /// What a buf does while attached: raises attack or HP by Value percent, takes or gives Value
    /// HP every Interval ms, or gives its owner's team a skill ball for each kill.
    /// </summary>
    public enum BufType
    {
        AttackAdd = 0,
        HPAdd = 1,
        DamageOverTime = 2,
        HealOverTime = 3,
        SkillBallOnKill = 4,
    }

    /// <summary>
    /// With no members, every AdventrueRoadType value, including the default 0, has no name and
    /// prints as its number.
    /// </summary>
    public enum AdventrueRoadType
    {
    }
}
