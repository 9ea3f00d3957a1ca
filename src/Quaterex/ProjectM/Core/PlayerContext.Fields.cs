/*
 * Holds the player's state between server replies: cards, equipment, kongfu, items, shops, mail,
 * chat and activities, plus the time each list was last refreshed. It also exposes events for
 * server messages, which screens subscribe to. GameClient creates it with the client version, and
 * FakeLibClient keeps it as its IClientEventHandler. The explicit callbacks at the end store the
 * session token after a successful login and pass results and failures on through events. The
 * gacha properties query the configuration on every read, so LogicDataHelper.ConfigDataLoader must
 * be set first, which GameClient.InitlizeForGameStart does before it creates the context.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.BattleSimulater;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LibClient;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;

namespace Quaterex.ProjectM.Core
{
    /// <summary>
    /// The player's state as the server reports it: fields, events, construction and the connection's callbacks.
    /// </summary>
    public partial class PlayerContext : IClientEventHandler
    {
        /// <summary>
        /// The state machine is created along with the context. GameClient.ClearForReturnToLogin
        /// replaces the whole context, so the next login starts with a new machine and fresh
        /// fields.
        /// </summary>
        private PlayerContextStateMachine _fsm = new PlayerContextStateMachine();
        /// <summary>
        /// Starts null, because the constructor does not set it.
        /// </summary>
        private Connection _serverConnection;
        /// <summary>
        /// Set by the auth-token callback when its result is 0. The session-token callback leaves
        /// it as it is, and it stays null until a successful auth-token login.
        /// </summary>
        private string _sessionToken;
        private long _serverGameStartTime;
        private DateTime _clientGameStartDateTime;
        /// <summary>
        /// Starts at DateTime.MinValue, and lastSendMessageTime below starts at 0.
        /// </summary>
        private DateTime lastTimeInfoUpdateTime;
        private int lastSendMessageTime;
        /// <summary>
        /// These activity contexts are created together with the object, so each one is non-null
        /// from construction. A screen that reads them before any reply sees their initial state.
        /// </summary>
        private TreasureHuntContext _treasureHuntCtx = new TreasureHuntContext();
        public ClientAdventrueContext clientAdventrueInfo = new ClientAdventrueContext();
        public ClientDaoChangActivity clientDaoChangInfo = new ClientDaoChangActivity();
        public ConsumeActivityContext ConsumeActivityCtx = new ConsumeActivityContext();
        public DailyRechargeActivityContext DailyRechargeActivityCtx = new DailyRechargeActivityContext();
        public RechargeActivityContext RechargeActivityCtx = new RechargeActivityContext();
        public RemindActivityContext RemindActivityCtx = new RemindActivityContext();
        public ShortTermRechargeActivityContext ShortTermRechargeActivityCtx = new ShortTermRechargeActivityContext();
        public YungongJuqiContext YungongJuqiCtx = new YungongJuqiContext();
        private MysteryBussinessmanContext mysteryBussinessmanCtx = new MysteryBussinessmanContext();
        private SFExpressContext sFExpressCtx = new SFExpressContext();
        private GuildContext guildCtx = new GuildContext();
        /// <summary>
        /// Null until an equipment reform result is stored.
        /// </summary>
        private ClientEquipInfo currentEquipReformResult;
        /// <summary>
        /// Each read asks the loader again, so the result follows whatever
        /// LogicDataHelper.ConfigDataLoader holds at that moment. The ids passed are the GachaType
        /// numbers: COPPER is 1, GOLD is 2 and DIAMOND is 3.
        /// </summary>
        private ConfGachaInfo freeGachaInfo { get { return LogicDataHelper.ConfigDataLoader.GetGachaInfo((int)GachaType.COPPER); } }
        private ConfGachaInfo rareGachaInfo { get { return LogicDataHelper.ConfigDataLoader.GetGachaInfo((int)GachaType.GOLD); } }
        private ConfGachaInfo superRareGachaInfo { get { return LogicDataHelper.ConfigDataLoader.GetGachaInfo((int)GachaType.DIAMOND); } }
        public List<string> proLoginAnnouncementInfo = new List<string>();
        /// <summary>
        /// These configuration lists and maps, including the public AllCardInfoList,
        /// AllEquipInfoList and AllKongfuInfoList, have no initialiser and are null until filled.
        /// The collections from ArenaRewardData on are created empty at construction.
        /// </summary>
        private List<ConfFirstRechargeGiftBox> _firstRechargeGiftBoxList;
        private List<ConfMallRecharge> _mallRechargeInfoList;
        private List<ConfVIPPrivilege> _vipPrivilageList;
        public List<ConfCardInfo> AllCardInfoList;
        private Dictionary<int, ConfCardInfo> AllCardInfoMap;
        public List<ConfEquip> AllEquipInfoList;
        private Dictionary<int, ConfEquip> AllEquipInfoMap;
        public List<ConfKongfu> AllKongfuInfoList;
        private Dictionary<int, ConfKongfu> AllKongfuInfoMap;
        private List<ConfArenaReward> ArenaRewardData = new List<ConfArenaReward>();
        public List<ClientCardInfo> battleTeamCardList = new List<ClientCardInfo>();
        private List<Vector2D> battleTeamGridList = new List<Vector2D>();
        public List<PlayerLevelProfitInfo> BiaoJuProfitInfoList = new List<PlayerLevelProfitInfo>();
        /// <summary>
        /// The seven drop dictionaries, one for each kind from Card to KongfuFragment, are keyed by
        /// int. Only CardFragmentDropDict and ItemDropDict are public.
        /// </summary>
        private Dictionary<int, List<FragmentDropInfo>> CardDropDict = new Dictionary<int, List<FragmentDropInfo>>();
        public Dictionary<int, List<FragmentDropInfo>> CardFragmentDropDict = new Dictionary<int, List<FragmentDropInfo>>();
        private Dictionary<int, List<FragmentDropInfo>> EquipDropDict = new Dictionary<int, List<FragmentDropInfo>>();
        private Dictionary<int, List<FragmentDropInfo>> EquipFragmentDropDict = new Dictionary<int, List<FragmentDropInfo>>();
        public Dictionary<int, List<FragmentDropInfo>> ItemDropDict = new Dictionary<int, List<FragmentDropInfo>>();
        private Dictionary<int, List<FragmentDropInfo>> KongfuDropDict = new Dictionary<int, List<FragmentDropInfo>>();
        private Dictionary<int, List<FragmentDropInfo>> KongfuFragmentDropDict = new Dictionary<int, List<FragmentDropInfo>>();
        /// <summary>
        /// Three shop lists are public, while PvpCreditShopItemList is private, and all four start
        /// empty.
        /// </summary>
        public List<ClientShopItemInfo> CardSoulShopItemList = new List<ClientShopItemInfo>();
        public List<ClientShopItemInfo> GuildShopItemList = new List<ClientShopItemInfo>();
        public List<ClientShopItemInfo> MysteryBussinessmanShopItemList = new List<ClientShopItemInfo>();
        private List<ClientShopItemInfo> PvpCreditShopItemList = new List<ClientShopItemInfo>();
        /// <summary>
        /// Guild chat is kept apart from world and system chat, so each list grows independently.
        /// chatLogMaxCount below is per instance, not a constant.
        /// </summary>
        private List<ChatLogItem> ChatLogGuildList = new List<ChatLogItem>();
        private List<ChatLogItem> ChatLogWorldAndSystemList = new List<ChatLogItem>();
        private List<ClientCardFragmentInfo> clientCardFragmentList = new List<ClientCardFragmentInfo>();
        /// <summary>
        /// Cards, equipment and kongfu are keyed by ulong, while items (clientItemDict) are keyed
        /// by int. With Dictionary, Add on an existing key throws ArgumentException, whereas
        /// assignment through the indexer replaces the entry.
        /// </summary>
        private Dictionary<ulong, ClientCardInfo> clientCardInfoDict = new Dictionary<ulong, ClientCardInfo>();
        public List<ClientCardInfo> clientCardInfoList = new List<ClientCardInfo>();
        public Dictionary<ulong, ClientEquipInfo> clientEquipDict = new Dictionary<ulong, ClientEquipInfo>();
        public List<ClientEquipFragmentInfo> clientEquipFragmentList = new List<ClientEquipFragmentInfo>();
        public Dictionary<int, ClientPveInstanceInfo> clientInstanceDict = new Dictionary<int, ClientPveInstanceInfo>();
        public Dictionary<int, ClientItemInfo> clientItemDict = new Dictionary<int, ClientItemInfo>();
        public Dictionary<ulong, ClientKongfuInfo> clientKongfuDict = new Dictionary<ulong, ClientKongfuInfo>();
        public List<ClientKongfuFragmentInfo> clientKongfuFragmentList = new List<ClientKongfuFragmentInfo>();
        private Dictionary<int, int> currencyDict = new Dictionary<int, int>();
        public List<ProDailyTaskInfo> DailyTaskInfoList = new List<ProDailyTaskInfo>();
        public List<ClientMallItemInfo> DiscountItemList = new List<ClientMallItemInfo>();
        public List<FightPowerGiftInfo> FightPowerGiftInfoList = new List<FightPowerGiftInfo>();
        private List<ProRechargeInfo> FirstRechargeInfoList = new List<ProRechargeInfo>();
        public Dictionary<ulong, ProMailBriefInfo> MailBriefInfoDic = new Dictionary<ulong, ProMailBriefInfo>();
        private List<ClientMallItemInfo> MallGiftList = new List<ClientMallItemInfo>();
        /// <summary>
        /// The key is the GachaType value, so Low and COPPER reach the same entry. No comparer is
        /// passed, so the default one for the enum is used.
        /// </summary>
        private Dictionary<GachaType, string> MallInfoGachaDate = new Dictionary<GachaType, string>();
        private List<ClientMallItemInfo> MallItemList = new List<ClientMallItemInfo>();
        public List<ProDropItemInfo> MonthVIPDailyBonus = new List<ProDropItemInfo>();
        public List<int> TimeLimitedGachaCardList = new List<int>();
        public List<ProScoreRank> TimeLimitedGachaRankList = new List<ProScoreRank>();
        /// <summary>
        /// ScoreReward is a type nested in TimeLimitedGachaInfoAck, so this list holds entries of
        /// that message's own type.
        /// </summary>
        public List<TimeLimitedGachaInfoAck.ScoreReward> TimeLimitedGachaScoreRewardList = new List<TimeLimitedGachaInfoAck.ScoreReward>();
        public List<int> TimeRewardIndexList = new List<int>();
        private List<string> titleAdvertiseStringList = new List<string>();
        private List<string> titleGameEventStringList = new List<string>();
        /// <summary>
        /// Refresh and sweep each keep their own instance id, level id and difficulty string, so
        /// setting one target leaves the other unchanged.
        /// </summary>
        private int _currRefreshInstanceId;
        private int _currRefreshLevelId;
        private string _currRefreshDifficulty;
        private int _currSweepInstanceId;
        private int _currSweepLevelId;
        private string _currSweepDifficulty;
        private string _mallRechargeOrderIdStr;
        /// <summary>
        /// These four unset requests are null until assigned.
        /// </summary>
        private AccompanyEquipUnSetReq accompanyEquipUnSet;
        private AccompanyKongfuUnSetReq accompanyKongfuUnSet;
        private EquipUnSetReq equipUnSet;
        private KongfuUnSetReq kongfuUnSet;
        public long avoidBattleEndTime;
        public bool canShowAnnouncement = true;
        /// <summary>
        /// The shop counters start at 0 and their next-refresh times at DateTime.MinValue.
        /// </summary>
        private int CardSoulShopFreeRefreshCount;
        private int CardSoulShopGoldRefreshCount;
        private DateTime CardSoulShopNextFreeRefreshTime;
        private int chatLogMaxCount = 50;
        private int CurrentRobKongfuId;
        private int CurrentRobKongfuIndex;
        private int firstInstanceConfigId;
        private DateTime GuildShopNextFreeRefreshTime;
        private int GuildShopRefreshCount;
        private bool hasNewChatLog;
        /// <summary>
        /// The getter is public and the setter private, so only PlayerContext changes it. It is
        /// false until set.
        /// </summary>
        public bool HasSignInToday { get; private set; }
        public bool IsNextRechargeFirstRecharge;
        /// <summary>The fight power gifts are offered while one of them is not taken yet (state 1).</summary>
        public bool IsOpenFightPowerGift { get { return FightPowerGiftInfoList.Exists(g => g.State != 1); } }
        /// <summary>
        /// Every last-update time starts at DateTime.MinValue, so until a list is first received it
        /// compares as older than any real time.
        /// </summary>
        public DateTime LastBattleTeamInfoUpdateTime;
        private DateTime LastCardFragmentListUpdateTime;
        private DateTime LastCardPackageUpdateTime;
        private DateTime LastCardSoulShopListUpdateTime;
        private DateTime LastEquipFragmentListUpdateTime;
        private DateTime LastGuildShopListUpdateTime;
        public DateTime lastItemListUpdateTime;
        private DateTime LastKongfuFragmentListUpdateTime;
        private DateTime LastMysteryBussinessmanShopListUpdateTime;
        private DateTime LastPvpCreditShopListUpdateTime;
        private DateTime LastTreasureHuntStepCtxUpdateTime;
        private int levelType;
        private MallItemType MallItemTypeTemp;
        public int MallRechargeNumTotal;
        private int MysteryBussinessmanFreeRefreshCount;
        private int MysteryBussinessmanShopGoldRefreshCount;
        private DateTime MysteryBussinessmanShopNextFreeRefreshTime;
        private bool NewMailFlag;
        private DateTime SendTime;
        /// <summary>
        /// Despite the List in its name, this is an int with a private setter, and it is 0 until
        /// set.
        /// </summary>
        public int SigInInfoList { get; private set; }

        /// <summary>
        /// These are field-like events: outside code can only add or remove handlers, and only
        /// PlayerContext raises them. A replaced context takes its handlers with it, so after
        /// ClearForReturnToLogin screens must subscribe to the new
        /// GameClient.instance.playerContext.
        /// </summary>
        public event Action<GuildPrayCountPurchaseAck> EventGuildPrayCountPurchaseAck;
        public event Action<AccompanyAutoEquipAck> EventOnAccompanyAutoEquipAck;
        public event Action<AccompanyEquipSetAck> EventOnAccompanyEquipSetAck;
        public event Action<AccompanyEquipUnSetAck> EventOnAccompanyEquipUnSetAck;
        public event Action<AccompanyKongfuSetAck> EventOnAccompanyKongfuSetAck;
        public event Action<AccompanyKongfuUnSetAck> EventOnAccompanyKongfuUnSetAck;
        public event Action<ActiveInstanceInfoAck> EventOnActiveInstanceInfoAck;
        public event Action<ActiveInstanceSweepAck> EventOnActiveSweepInfoAck;
        public event Action<AdventrueInfoAck> EventOnAdventrueInfoAck;
        public event Action<AdventureBonusBoxAck> EventOnAdventureBonusBoxAck;
        public event Action<AdventureGetRewardAck> EventOnAdventureGetRewardAck;
        public event Action<AdventureHonourExchangeAck> EventOnAdventureHonourExchangeAck;
        public event Action<AdventurePVEFightResultVerifyAck> EventOnAdventurePVEFightResultVerifyAck;
        public event Action<AdventureRefreshAck> EventOnAdventureRefreshAck;
        public event Action<AdventureRoadChoooseAck> EventOnAdventureRoadChoooseAck;
        public event Action<AdventureRoadListAck> EventOnAdventureRoadListAck;
        public event Action<ArenaChallengeNumRefreshAck> EventOnArenaChallengeNumRefreshAck;
        public event Action<ArenaInfoAck> EventOnArenaInfoAck;
        public event Action<ArenaPVPFightAck> EventOnArenaPVPFightAck;
        public event Action<ArenaTopRankAck> EventOnArenaTopRankAck;
        public event Action<AutoEquipAck> EventOnAutoEquipAck;
        public event Action<int> EventOnBattleTeamChangeAccompanyCardAck;
        public event Action<int> EventOnBattleTeamChangeCardAck;
        public event Action<int> EventOnBattleTeamChangeFormationAck;
        public event Action EventOnCardBattleTeamInfoAck;
        /// <summary>
        /// The decompose event carries a CardSacrificeAck.
        /// </summary>
        public event Action<CardSacrificeAck> EventOnCardDecomposeAck;
        public event Action<CardEnhanceAck> EventOnCardEnhanceAck;
        public event Action<CardEvolutionAck> EventOnCardEvolutionAck;
        public event Action EventOnCardFragmentCombineAck;
        public event Action<CardJinMaiChongXueAck> EventOnCardJinMaiChongXueAck;
        public event Action<CardOverFlyAck> EventOnCardOverFlyAck;
        public event Action<CardRebornAck> EventOnCardRebornAck;
        public event Action<PlayerSelectOneInThreeAck> EventOnCardSelectOneInThreeAck;
        public event Action<CardSellAck> EventOnCardSellAck;
        public event Action<CardSetLockAck> EventOnCardSetLockAck;
        public event Action EventOnCardsListAck;
        public event Action EventOnChatStateUpdate;
        public event Action<bool> EventOnConfigDataMD5Ntf;
        /// <summary>
        /// The four connection failure events (connect, disconnect, send, receive) take no argument
        /// and are raised by the IClientEventHandler callbacks at the end.
        /// </summary>
        public event Action EventOnConnectFail;
        public event Action<ConsumeActiveInfoAck> EventOnConsumeActivityInfoAck;
        public event Action<ConsumeActiveRewardAck> EventOnConsumeActivityRewardBoxOpenAck;
        public event Action<CouponExchangeAck> EventOnCouponExchangeAck;
        public event Action<DailyRechargeActiveInfoAck> EventOnDailyRechargeInfoAck;
        public event Action<DailyRechargeActiveRewardAck> EventOnDailyRechargeRewardAck;
        public event Action<DailyTaskBonusBoxAck> EventOnDailyTaskBonusBoxAck;
        public event Action EventOnDailyTaskInfoAck;
        public event Action<DailyTaskSingleRewardAck> EventOnDailyTaskSingleRewardAck;
        public event Action<DaoChangApplicationAck> EventOnDaoChangApplicationAck;
        public event Action<DaoChangChallengeCountPurchaseAck> EventOnDaoChangChallengeCountPurchaseAck;
        public event Action<DaoChangInfoAck> EventOnDaoChangInfoAck;
        public event Action<DaoChangPVPFightResultVerifyAck> EventOnDaoChangPVPFightResultVerifyAck;
        public event Action EventOnDisconnected;
        public event Action<EquipDecomposeAck> EventOnEquipDecomposeAck;
        public event Action<EquipEnhanceAck, int, int, int> EventOnEquipEnhanceAck;
        public event Action<EquipFragmentCombineAck> EventOnEquipFragmentCombineAck;
        public event Action EventOnEquipGetNtf;
        public event Action<EquipReformAck> EventOnEquipReformAck;
        public event Action<EquipReformSaveResultAck> EventOnEquipReformSaveResultAck;
        public event Action EventOnEquipRemoveNtf;
        public event Action<EquipSellAck> EventOnEquipSellAck;
        public event Action<EquipSetAck> EventOnEquipSetAck;
        public event Action<EquipUnSetAck> EventOnEquipUnSetAck;
        public event Action<FaceBookShareAck> EventOnFaceBookShareAck;
        public event Action<FightPowerGiftAck> EventOnFightPowerGiftAck;
        public event Action<GalleryInfoAck> EventOnGalleryInfoAck;
        public event Action<GameMoneySupplementAck> EventOnGameMoneySupplementAck;
        public event Action<GoldMoneyGetConsumeNtf> EventOnGoldMoneyGetConsumeNtf;
        public event Action<GuildApplyAck> EventOnGuildApplyAck;
        public event Action<GuildCreateAck> EventOnGuildCreateAck;
        public event Action<GuildDismissAck> EventOnGuildDismissAck;
        public event Action<GuildEventAck> EventOnGuildEventAck;
        public event Action<GuildInfoAck> EventOnGuildInfoAck;
        public event Action<GuildInstanceDamageRankListAck> EventOnGuildInstanceDamageRankListAck;
        public event Action<PVEGuildInstanceFightStartAck> EventOnGuildInstanceFightStartAck;
        public event Action<GuildInstanceInfoAck> EventOnGuildInstanceInfoAck;
        public event Action<GuildInstanceLevelRankListAck> EventOnGuildInstanceLevelRankListAck;
        public event Action<GuildInstanceOpenAck> EventOnGuildInstanceOpenAck;
        public event Action<GuildInstancePassRewardChooseAck> EventOnGuildInstancePassRewardChooseAck;
        public event Action<GuildMemberObserveAck> EventOnGuildMemberObserveAck;
        public event Action<GuildNotcieSetAck> EventOnGuildNotcieSetAck;
        /// <summary>
        /// This event carries GuildPrayInfoAck, while EventProcessGuildPrayAck carries
        /// GuildPrayAck. They are different message types.
        /// </summary>
        public event Action<GuildPrayInfoAck> EventOnGuildPrayAck;
        public event Action<GuildPrayRankListAck> EventOnGuildPrayRankListAck;
        public event Action<GuildPromotionAck> EventOnGuildPromotionAck;
        public event Action<GuildResignAck> EventOnGuildResignAck;
        public event Action<GuildSearchAck> EventOnGuildSearchAck;
        public event Action<InstanceChallengeRefreshAck> EventOnInstanceChallengeRefreshAck;
        public event Action<InstanceChestRewardAck> EventOnInstanceChestRewardAck;
        public event Action<InstanceSeepAck> EventOnInstanceSweepAck;
        public event Action<ItemUseAck> EventOnItemUseAck;
        public event Action<JuxianzhuangActiveInfoAck> EventOnJuXianZhuangActiveInfoAck;
        public event Action<JuxianzhuangChallengeNumRefreshAck> EventOnJuxianzhuangChallengeNumRefreshAck;
        public event Action<JuxianzhuangFightResultVerifyAck> EventOnJuxianzhuangFightResultVerifyAck;
        public event Action<JuxianzhuangSweepAck> EventOnJuxianzhuangSweepAck;
        public event Action<KognfuContinueRobPVPFightAck> EventOnKongfuContinueRobPVPFightAck;
        public event Action<KongfuDecomposeAck> EventOnKongfuDecomposeAck;
        public event Action<KongfuEnhanceAck> EventOnKongfuEnhanceAck;
        public event Action<KongfuFragmentCombineAck> EventOnKongfuFragmentCombineAck;
        public event Action<KongfuFragmentListAck> EventOnKongfuFragmentListAck;
        public event Action EventOnKongfuFragmentUpdateNtf;
        public event Action EventOnKongfuGetNtf;
        public event Action<KongfuReformAck> EventOnKongfuReformAck;
        public event Action EventOnKongfuRemoveNtf;
        public event Action<KongfuRobAvoidingFightAck> EventOnKongfuRobAvoidingFightAck;
        public event Action<KongfuRobPlayerListAck> EventOnKongfuRobPlayerListAck;
        public event Action<KognfuRobPVPFightAck> EventOnKongfuRobPVPFightAck;
        public event Action<KongfuRobWinningStreakBonusAck> EventOnKongfuRobWinningStreakBonusAck;
        public event Action<KongfuSetAck> EventOnKongfuSetAck;
        public event Action<KongfuUnSetAck> EventOnKongfuUnSetAck;
        /// <summary>
        /// Both login callbacks raise this event with their result code. A handler gets 0 on
        /// success whichever login replied, and cannot tell the two apart from the event alone.
        /// </summary>
        public event Action<int> EventOnLoginByAuthTokenAck;
        public event Action<MailAttachmentAck> EventOnMailAttachmentAck;
        public event Action<MailAttachmentCollectionAllAck> EventOnMailAttachmentCollectionAllAck;
        public event Action EventOnMailBriefInfoAck;
        public event Action<MailDetailInfoAck> EventOnMailDetailInfoAck;
        public event Action EventOnMailStateUpdate;
        public event Action<MallGachaAck> EventOnMallGachaReturnInfo;
        /// <summary>
        /// The argument is a MallInfo, which is built from a MallInfoAck, so handlers receive
        /// DateTime values rather than raw ticks.
        /// </summary>
        public event Action<MallInfo> EventOnMallInfoAck;
        public event Action<MallItemPurchaseAck> EventOnMallItemBuyAck;
        public event Action<MallItemListAck> EventOnMallItemListAck;
        public event Action<MallRechargeAck> EventOnMallRechargeAck;
        public event Action<MallRechargeOrderSerialAck> EventOnMallRechargeOrderSerialAck;
        public event Action<MesshallInfoAck> EventOnMesshallInfoAck;
        public event Action<MesshallMealAck> EventOnMesshallMealAck;
        public event Action<MonthVIPBounusAck> EventOnMonthVIPBonusAck;
        public event Action<MonthVIPInfoAck> EventOnMonthVIPInfoAck;
        public event Action<MysteryBussinessmanForeverSummonAck> EventOnMysteryBussinessmanForeverSummonAck;
        public event Action<MysteryBussinessmanOccurNtf> EventOnMysteryBussinessmanOccurNtf;
        public event Action EventOnNewMailReceiveNtf;
        public event Action<PlayerInfoAck> EventOnOnPlayerInfoAck;
        public event Action EventOnPlayerAnnouncementNtf;
        public event Action EventOnPlayerInfoUpdate;
        public event Action EventOnPlayerInitEndNtf;
        public event Action<PlayerLevelProfitGetAck> EventOnPlayerLevelProfitGetAck;
        public event Action<PlayerLevelProfitInfoAck> EventOnPlayerLevelProfitInfoAck;
        public event Action<PlayerNameChangeAck> EventOnPlayerNameChangeAck;
        public event Action<PlayerSignInRewardAck> EventOnPlayerSignInRewardAck;
        public event Action<PVEActiveFightResultVerifyAck> EventOnPVEActiveFightResultVerifyAck;
        public event Action<PVECommonFightResultVerifyAck> EventOnPVECommonFightResultVerifyAck;
        public event Action<PVEGuildInstanceFightResultVerifyAck> EventOnPVEGuildInstanceFightResultVerifyAck;
        public event Action<PVPFightResultNtf> EventOnPVPFightResultNtf;
        public event Action<PVPRecordListAck> EventOnPVPRecordListAck;
        public event Action<PVPRecordReplayAck> EventOnPVPRecordReplayAck;
        public event Action<PVPRecordShareAck> EventOnPVPRecordShareAck;
        public event Action<RechargeActiveGiftBoxOpenAck> EventOnRechargeActiveGiftBoxOpenAck;
        public event Action<RechargeActiveInfoAck> EventOnRechargeActiveInfoAck;
        public event Action EventOnRecvDataFail;
        public event Action<ActivityRemindInfoAck> EventOnRemindActivityInfoAck;
        public event Action<SellLowStarCardOrEquipOnceAck> EventOnSellLowStarCardOrEquipOnceAck;
        public event Action EventOnSendDataFail;
        public event Action EventOnServerDataInconsistentNtf;
        public event Action<SFExpressInfoAck> EventOnSFExpressInfoAck;
        public event Action<SFExpressRefreshAck> EventOnSFExpressRefreshAck;
        public event Action<SFExpressTaskListAck> EventOnSFExpressTaskListAck;
        public event Action<SFExpressTaskSlotEndAck> EventOnSFExpressTaskSlotEndAck;
        public event Action<SFExpressTaskSlotStartAck> EventOnSFExpressTaskSlotStartAck;
        public event Action<ShopExchangeAck> EventOnShopExchangeAck;
        public event Action<ShopListAck> EventOnShopListAck;
        public event Action<ShortTermRechargeActiveGiftBoxOpenAck> EventOnShortTermRechargeActiveGiftBoxOpenAck;
        public event Action<ShortTermRechargeActiveInfoAck> EventOnShortTermRechargeActiveInfoAck;
        public event Action<PlayerSignInfoAck> EventOnSignInInfoAck;
        public event Action<StrengthEnergySupplementAck> EventOnStrengthEnergySupplementAck;
        /// <summary>
        /// This event uses MallItemListAck, the same type as EventOnMallItemListAck, so one handler
        /// can be added to both. They are still separate events.
        /// </summary>
        public event Action<MallItemListAck> EventOnTimeLimitedDiscountInfoAck;
        public event Action<TimeLimitedGachaAck> EventOnTimeLimitedGachaAck;
        public event Action<TimeLimitedGachaInfoAck> EventOnTimeLimitedGachaInfoAck;
        public event Action<TimeLimitedGachaRankInfoAck> EventOnTimeLimitedRankInfoAck;
        public event Action<TimeLimitedScoreRewardAck> EventOnTimeLimitedScoreRewardAck;
        public event Action<TimeRewardAck> EventOnTimeRewardAck;
        public event Action<int> EventOnTimeRewardNumberNtf;
        public event Action<TreasureHuntBriefInfoAck> EventOnTreasureHuntBriefInfoAck;
        public event Action<TreasureHuntDetailInfoAck> EventOnTreasureHuntDetailInfoAck;
        public event Action<TreasureHuntItemListAck> EventOnTreasureHuntItemListAck;
        public event Action<TreasureHuntRefreshAck> EventOnTreasureHuntRefreshAck;
        public event Action<TreasureHuntStepMoveAck> EventOnTreasureHuntStepMoveAck;
        public event Action<UserChatAck> EventOnUserChatAck;
        public event Action<UserChatInfoNtf> EventOnUserChatInfoNtf;
        public event Action<UserGuideAck> EventOnUserGuideAck;
        public event Action<VIPProfitGiftGetAck> EventOnVIPProfitGiftGetAck;
        public event Action<VIPProfitProfitInfoAck> EventOnVIPProfitProfitInfoAck;
        public event Action<VIPProfitQualificateBuyAck> EventOnVIPProfitQualificateBuyAck;
        public event Action<YungongJuqiActiveCountPurchaseAck> EventOnYungongJuqiActiveCountPurchaseAck;
        public event Action<YungongJuqiContentRefreshAck> EventOnYungongJuqiContentRefreshAck;
        public event Action<YungongJuqiInfoAck> EventOnYungongJuqiInfoAck;
        public event Action<YungongJuqiSelectContentAck> EventOnYungongJuqiSelectContentAck;
        /// <summary>
        /// Carries GuildPrayAck, unlike EventOnGuildPrayAck, which carries GuildPrayInfoAck.
        /// </summary>
        public event Action<GuildPrayAck> EventProcessGuildPrayAck;

        /// <summary>
        /// Only the client version is set here. Every collection with an initialiser is already
        /// created before this body runs, while the configuration lists stay null. GameClient
        /// passes preferences.ClientVersion.
        /// </summary>
        public PlayerContext(string clientVersion)
        {
            ClientVersion = clientVersion;
        }

        /// <summary>
        /// Because this is an explicit interface implementation, it is callable only through an
        /// IClientEventHandler reference, as FakeLibClient uses it. The token is stored only on
        /// result 0, and any other result keeps the previous token or null. The event fires with
        /// the result either way. Offline, FakeLibClient.LoginByAuthToken calls this with 0 and the
        /// auth token, so the auth token becomes the session token.
        /// </summary>
        void IClientEventHandler.OnLoginByAuthTokenAck(int result, string sessionToken)
        {
            if (result == 0)
                _sessionToken = sessionToken;
            // A field-like event is null while it has no handlers, so checking first avoids a
            // NullReferenceException when no screen has subscribed.
            if (EventOnLoginByAuthTokenAck != null)
                EventOnLoginByAuthTokenAck(result);
        }

        /// <summary>
        /// No token is stored here. The result goes out through the same event as an auth-token
        /// login.
        /// </summary>
        void IClientEventHandler.OnLoginBySessionTokenAck(int result)
        {
            if (EventOnLoginByAuthTokenAck != null)
                EventOnLoginByAuthTokenAck(result);
        }

        /// <summary>
        /// Each failure callback only forwards to its event and records nothing in the context, so
        /// a handler added later does not learn of an earlier failure.
        /// </summary>
        void IClientEventHandler.OnConnectFail()
        {
            if (EventOnConnectFail != null)
                EventOnConnectFail();
        }

        void IClientEventHandler.OnDisconnected()
        {
            if (EventOnDisconnected != null)
                EventOnDisconnected();
        }

        void IClientEventHandler.OnSendDataFail()
        {
            if (EventOnSendDataFail != null)
                EventOnSendDataFail();
        }

        void IClientEventHandler.OnRecvDataFail()
        {
            if (EventOnRecvDataFail != null)
                EventOnRecvDataFail();
        }
    }
}
