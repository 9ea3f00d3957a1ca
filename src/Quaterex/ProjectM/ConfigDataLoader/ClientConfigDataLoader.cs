/*
 * Loads every client configuration table from binary files under one directory, keeps each table
 * as an in-memory lookup map, and answers game queries from those maps. The constructor stores the
 * directory and calls Initialize. Initialize reads each file through ResourceManager, deserializes
 * it with protobuf-net in LoadProtoConfigData, and inserts the rows keyed by their primary key, a
 * string id, or an enum cast of the key. Some tables also get derived data at load time: a sorted
 * key list, three random-name part lists and a name character bitmap. DoCheck runs last and throws
 * if battle or animation rows break their rules, so a bad data set fails construction; after that,
 * the getters only read the maps.
 */
using System;
using System.IO;

using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Newtonsoft.Json;

namespace Quaterex.ProjectM.ConfigDataLoader
{
	/// <summary>
	/// Marked serializable, but the constructor always runs Initialize, which rebuilds all table
	/// state from the files before the object can be used.
	/// </summary>
	[System.Serializable]
	public class ClientConfigDataLoader : IConfigDataLoader
	{
		/// <summary>
		/// Each map below holds one table and stays null until Initialize builds it. Initialize
		/// calls Dictionary.Add for every row, which throws ArgumentException on a repeated key, so
		/// a loaded map never holds two rows for one key.
		/// </summary>
		private Dictionary<int, ConfActiveSkillInfo> m_ActiveSkillInfoMap;
		private Dictionary<int, ConfAIInfo> m_AIInfoMap;
		private Dictionary<int, ConfAvatarInfo> m_AvatarInfoMap;
		private Dictionary<int, ConfBattleInfo> m_BattleInfoMap;
		private Dictionary<int, ConfBattleWaveInfo> m_BattleWaveInfoMap;
		private Dictionary<int, ConfBattleWaveMonsterInfo> m_BattleWaveMonsterInfoMap;
		private Dictionary<int, ConfBufInfo> m_BufInfoMap;
		private Dictionary<int, ConfCardInfo> m_CardInfoMap;
		private Dictionary<int, ConfCardPictureInfo> m_CardPictureInfoMap;
		/// <summary>
		/// Keyed by the row's integer primary key cast to ProfessionType. The cast does not check
		/// that the number is a defined enum member, so undefined numbers are stored as they are.
		/// </summary>
		private Dictionary<ProfessionType, ConfCardProfessionInfo> m_CardProfessionInfoMap;
		private Dictionary<int, ConfCommonAnimationInfo> m_CommonAnimationInfoMap;
		/// <summary>
		/// Keyed by ConfigableConstId through the same unchecked integer cast. GetConfigableConst
		/// therefore finds a row only when the enum value's number equals the row key in the file.
		/// </summary>
		private Dictionary<ConfigableConstId, ConfConfigableConst> m_ConfigableConstMap;
		private Dictionary<int, ConfFlyObjectInfo> m_FlyObjectInfo;
		private Dictionary<int, ConfMainUIDialogInfo> m_MainUIDialogInfoMap;
		private Dictionary<int, ConfMonsterInfo> m_MonsterInfoMap;
		private Dictionary<int, ConfPassiveSkillInfo> m_PassiveSkillInfoMap;
		private Dictionary<int, ConfPropertiesGrowsTemplate> m_PropertiesGrowsTemplateMap;
		private Dictionary<int, ConfPveInstanceInfo> m_PveInstanceInfoMap;
		private Dictionary<int, ConfPveLevelInfo> m_PveLevelMap;
		private Dictionary<int, ConfPveLevelListInfo> m_PveLevelListMap;
		private Dictionary<int, ConfPlayerLevelInfo> m_PlayerLevelInfoMap;
		private Dictionary<int, ConfCardLevelInfo> m_CardLevelInfoMap;
		private Dictionary<int, ConfCardEvolutionLevelInfo> m_CardEvolutionLevelInfoMap;
		private Dictionary<int, ConfCardOverFlyLevelInfo> m_CardOverFlyLevelInfo;
		private Dictionary<int, ConfCardSellBasicInfo> m_CardSellBasicInfoMap;
		private Dictionary<int, ConfCardEvolutionCost> m_CardEvolutionCostMap;
		private Dictionary<int, ConfCardEvolutionTemplate> m_CardEvolutionTemplateMap;
		private Dictionary<int, ConfCardJinMaiChongXueInfo> m_CardJinMaiChongXueInfoMap;
		/// <summary>
		/// Holds the keys of m_CardJinMaiChongXueInfoMap in ascending order. Initialize fills it
		/// after that map is complete and then sorts it.
		/// </summary>
		private List<int> m_CardJinMaiChongXueInfoList = new List<int>();
		private Dictionary<int, ConfItem> m_ItemMap;
		private Dictionary<int, ConfStaticBox> m_StaticBoxMap;
		private Dictionary<int, ConfVIPRandomBoxInfo> m_VIPRandomBoxInfoMap;
		private Dictionary<int, ConfRandomBox> m_RandomBoxMap;
		private Dictionary<int, ConfMultiSelectBox> m_MultiSelectBoxMap;
		private Dictionary<int, ConfArenaNPCInfo> m_ArenaNPCInfoMap;
		private Dictionary<int, ConfNPCTemplate> m_NPCTemplateMap;
		private Dictionary<int, ConfNPCEquipTemplate> m_NPCEquipTemplateMap;
		private Dictionary<int, ConfNPCKongfuTemplate> m_NPCKongfuTemplateMap;
		private Dictionary<int, ConfArenaReward> m_ArenaRewardMap;
		private Dictionary<int, ConfArenaShop> m_ArenaShopMap;
		private Dictionary<int, ConfArenaHighestRankReward> m_ArenaHighestRankRewardMap;
		private Dictionary<int, ConfVIPPrivilege> m_VIPPrivilegeMap;
		private Dictionary<int, ConfDaoChangActivityInfo> m_DaoChangActivityInfoMap;
		private Dictionary<int, ConfDaoChangRewardDetailData> m_DaoChangRewardDetailDataMap;
		private Dictionary<int, ConfDaoChangSuperBuffInfo> m_DaoChangSuperBuffInfoMap;
		private Dictionary<int, ConfDaoChangActivityGroupInfo> m_DaoChangActivityGroupInfoMap;
		private Dictionary<int, ConfDaoChangActivityTimeInfo> m_DaoChangActivityTimeInfoMap;
		private Dictionary<int, ConfEquip> m_EquipMap;
		private Dictionary<int, ConfEquipEnhanceCost> m_EquipEnhanceCostMap;
		private Dictionary<int, ConfEquipReformTemplate> m_EquipReformTemplateMap;
		/// <summary>
		/// Both reform property maps use EquipReformPropertyId keys cast from the row integer. They
		/// are loaded from separate files into separate maps, so the advanced and normal tables can
		/// use the same key without clashing.
		/// </summary>
		private Dictionary<EquipReformPropertyId, ConfAdvancedEquipReformPropertyInfo> m_AdvancedEquipReformPropertyInfoMap;
		private Dictionary<EquipReformPropertyId, ConfNormalEquipReformPropertyInfo> m_NormalEquipReformPropertyInfoMap;
		private Dictionary<int, ConfBattleTeamSlotUnlock> m_BattleTeamSlotUnlockMap;
		private Dictionary<int, ConfAccompanyEquipKongfuUnlock> m_AccompanyEquipKongfuUnlockMap;
		/// <summary>
		/// Keyed by each row's StringId text instead of a number. Unlike most tables, duplicate ids
		/// in the file do not throw: the first row with a given id is kept.
		/// </summary>
		private Dictionary<string, ConfStringTable> m_StringTablesMap;
		private Dictionary<int, ConfKongfu> m_KongfuMap;
		private Dictionary<int, ConfKongfuEnhanceTemplate> m_KongfuEnhanceTemplateMap;
		private Dictionary<int, ConfKongfuLevelInfo> m_KongfuLevelInfoMap;
		private Dictionary<int, ConfKongfuReformCost> m_KongfuReformCostMap;
		private Dictionary<int, ConfKongfuReformTemplate> m_KongfuReformTemplateMap;
		/// <summary>
		/// Unlike the other maps, these two are created empty at declaration. Their lookups
		/// therefore work on a real map even though Initialize reads no file into them.
		/// </summary>
		private Dictionary<int, ConfArenaFightStaticReward> m_ArenaFightStaticRewardMap = new Dictionary<int, ConfArenaFightStaticReward>();
		private Dictionary<int, ConfKongfuFightStaticReward> m_KongfuFightStaticRewardMap = new Dictionary<int, ConfKongfuFightStaticReward>();
		/// <summary>
		/// Keyed by ProfessionType cast from the row key, like the card profession map.
		/// GetProfessionSkillBall reads it with the enum value directly.
		/// </summary>
		private Dictionary<ProfessionType, ConfProfessionSkillBall> m_ProfessionSkillBallMap;
		private Dictionary<int, ConfMysteryShop> m_MysteryShopMap;
		private Dictionary<int, ConfActiveInstanceInfo> m_ActiveInstanceInfoMap;
		private Dictionary<int, ConfActiveInstanceBonus> m_ActiveInstanceBonusMap;
		private Dictionary<int, ConfGachaInfo> m_GachaInfoMap;
		private Dictionary<int, ConfMallRecharge> m_MallRechargeMap;
		private Dictionary<int, ConfFirstRechargeGiftBox> m_FirstRechargeGiftBoxMap;
		private Dictionary<int, ConfSignInInfo> m_SignInInfoMap;
		/// <summary>
		/// Keyed by PropertiesId cast from the integer row key. GetPropertiesNameInfo passes its
		/// enum argument straight into the lookup.
		/// </summary>
		private Dictionary<PropertiesId, ConfPropertiesNameInfo> m_PropertiesNameMap;
		private Dictionary<int, ConfDailyTaskInfo> m_DailyTaskInfoMap;
		private Dictionary<int, ConfDailyTaskBonusBox> m_DailyTaskBonusBoxMap;
		private Dictionary<int, ConfJuxianzhuangInstanceInfo> m_JuxianzhuangInstanceInfoMap;
		private Dictionary<int, ConfMailInfo> m_MailInfoMap;
		private Dictionary<int, ConfStrengthEnergySupplement> m_StrengthEnergySupplement;
		/// <summary>
		/// Keyed by UIFunctionType from an unchecked cast of the row key.
		/// GetMainSceneUIFunctionLevelRequirementMap exposes the whole map.
		/// </summary>
		private Dictionary<UIFunctionType, ConfMainSceneUIFunctionLevelRequirement> m_MainSceneUIFunctionLevelRequirementMap;
		private Dictionary<int, ConfSystemAnnouncement> m_SystemAnnouncementMap;
		private Dictionary<int, ConfBattleStory> m_BattleStoryMap;
		private Dictionary<int, ConfStoryBoard> m_StoryBoardMap;
		//音效表
		private Dictionary<string, ConfSoundPathTable> m_SoundPathMap;
		//用户引导表
		private Dictionary<int, ConfUserGuideData> m_userGuideDataMap;
		private Dictionary<int, ConfPlayerLevelProfit> m_PlayerLevelProfitMap;
		private Dictionary<int, ConfTreasureHuntCheckerboardInfo> m_TreasureHuntCheckerboardInfoMap;//唯一Id<ConfTreasureHuntCheckerboardInfo>
		private Dictionary<int, ConfTreasureHuntMapCircleInfo> m_TreasureHuntMapCircleInfoMap;//圈子Id<ConfTreasureHuntMapCircleInfo>
		private Dictionary<int, ConfTreasureHuntMapCircleGroupInfo> m_TreasureHuntMapCircleGroupInfoMap;//圈子组Id<ConfTreasureHuntMapCircleGroupInfo>
		private Dictionary<int, ConfTreasureHuntInfo> m_TreasureHuntInfoMap;//每日寻宝<Id,ConfTreasureHuntInfo>

		private Dictionary<int, ConfCardLinkInfo> m_CardLinkInfoMap;
		private Dictionary<int, ConfAdventrueEventInfo> m_AdventrueEventInfoMap;
		private Dictionary<int, ConfAdventrueHonourBufInfo> m_AdventrueHonourBufInfoMap;
		private Dictionary<int, ConfAdventrueLevelInfo> m_AdventrueLevelInfoMap;
		//战力礼包表
		private Dictionary<int, ConfPlayerFightPowerGift> m_PlayerFightPowerGiftMap;
		//顺风速运表
		private Dictionary<int, ConfSFExpressTaskInfo> m_SFExpressTaskInfoMap;
		//卡牌升星表
		private Dictionary<int, ConfCardSubStartInfo> m_CardSubStartInfoMap;
		//玩家随机姓名表
		private Dictionary<int, ConfPlayerRandomNameInfo> m_playerRandomNameInfoMap;
		/// <summary>
		/// Initialize builds these three name-part lists from the random name table, keeping only
		/// non-empty values. GetRandomName draws one entry from each list.
		/// </summary>
		private List<string> m_playerRandomNameInfoMap_FirstName = new List<string>();
		private List<string> m_playerRandomNameInfoMap_MiddleName = new List<string>();
		private List<string> m_playerRandomNameInfoMap_LastName = new List<string>();
		/// <summary>
		/// Name character bitmap: 8192 bytes hold 65536 bits, one per UTF-16 code unit. Initialize
		/// replaces this array with the bytes of the mask file, so the size in use is whatever that
		/// file holds.
		/// </summary>
		private byte[] m_arNameFilterBuf = new byte[8192];

		//禁言表
		private Dictionary<int, ConfMaskWordInfo> m_MaskWordInfoMap;

		//帮派商店表
		private Dictionary<int, ConfGuildShop> m_GuildShopMap;
		//帮派等级表
		private Dictionary<int, ConfGuildLevelInfo> m_GuildLevelInfoMap;
		//帮派祈福倍率表
		private Dictionary<int, ConfGuildPrayPointMultiInfo> m_GuildPrayPointMultiInfoMap;
		//帮派关卡要求表
		private Dictionary<int, ConfGuildInstanceLevelListInfo> m_GuildInstanceLevelListInfoMap;
		private Dictionary<int,ConfGameMoneySupplement> m_GameMoneySupplementMap;
		//神秘商人
		private Dictionary<int, ConfMysteryBussinessman> m_MysteryBussinessmanMap;

        //真气插槽表
        private Dictionary<int, ConfZhenqiSlotInfo> m_ZhenqiSlotInfoMap;
        //运功聚气状态信息表
        private Dictionary<int, ConfYungongJuqiStateInfo> m_YungongJuqiStateInfoMap;
        //运功聚气内容信息表
        private Dictionary<int, ConfYungongJuqiContentInfo> m_YungongJuqiContentInfoMap;


        /// <summary>
        /// constructor
        /// </summary>
        public ClientConfigDataLoader(string path)
		{
			// LoadPath has to be set before Initialize runs, because every file path in Initialize
			// is combined with it.
			LoadPath = path;
			// Loading runs inside the constructor. A file that fails to deserialize, a duplicate
			// key or a DoCheck failure therefore surfaces as an exception from construction, and
			// no half-built object is returned.
			Initialize();
		}

		/// <summary>
		/// Initialize
		/// </summary>
		public void Initialize()
		{
			// Every table file is read as raw bytes through this one ResourceManager instance.
			ResourceManager resManager = ResourceManager.instance;

			// Each table follows the same three steps: read the .bin bytes, deserialize them into
			// a list of rows, then add each row to a new map under its PrimaryKey. The map is
			// replaced rather than cleared, so calling Initialize again discards the previous rows
			// for that table.
			byte[] bufferActiveSkillInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "ActiveSkillInfo.bin"));
			List<ConfActiveSkillInfo> listActiveSkillInfo = LoadProtoConfigData<ConfActiveSkillInfo>(bufferActiveSkillInfo);
			m_ActiveSkillInfoMap = new Dictionary<int, ConfActiveSkillInfo>();
			listActiveSkillInfo.ForEach((ConfActiveSkillInfo elem) =>
			{
				// Dictionary.Add throws on a repeated key, so Initialize stops at the first
				// duplicate row instead of quietly keeping one of the two.
				m_ActiveSkillInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferAIInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "AIInfo.bin"));
			List<ConfAIInfo> listAIInfo = LoadProtoConfigData<ConfAIInfo>(bufferAIInfo);
			m_AIInfoMap = new Dictionary<int, ConfAIInfo>();
			listAIInfo.ForEach((ConfAIInfo elem) =>
			{
				m_AIInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferAvatarInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "AvatarInfo.bin"));
			List<ConfAvatarInfo> listAvatarInfo = LoadProtoConfigData<ConfAvatarInfo>(bufferAvatarInfo);
			m_AvatarInfoMap = new Dictionary<int, ConfAvatarInfo>();
			listAvatarInfo.ForEach((ConfAvatarInfo elem) =>
			{
				m_AvatarInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferBattleInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "BattleInfo.bin"));
			List<ConfBattleInfo> listBattleInfo = LoadProtoConfigData<ConfBattleInfo>(bufferBattleInfo);
			m_BattleInfoMap = new Dictionary<int, ConfBattleInfo>();
			listBattleInfo.ForEach((ConfBattleInfo elem) =>
			{
				m_BattleInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferBattleWaveInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "BattleWaveInfo.bin"));
			List<ConfBattleWaveInfo> listBattleWaveInfo = LoadProtoConfigData<ConfBattleWaveInfo>(bufferBattleWaveInfo);
			m_BattleWaveInfoMap = new Dictionary<int, ConfBattleWaveInfo>();
			listBattleWaveInfo.ForEach((ConfBattleWaveInfo elem) =>
			{
				m_BattleWaveInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferBattleWaveMonsterInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "BattleWaveMonsterInfo.bin"));
			List<ConfBattleWaveMonsterInfo> listBattleWaveMonsterInfo = LoadProtoConfigData<ConfBattleWaveMonsterInfo>(bufferBattleWaveMonsterInfo);
			m_BattleWaveMonsterInfoMap = new Dictionary<int, ConfBattleWaveMonsterInfo>();
			listBattleWaveMonsterInfo.ForEach((ConfBattleWaveMonsterInfo elem) =>
			{
				m_BattleWaveMonsterInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferBufInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "BufInfo.bin"));
			List<ConfBufInfo> listBufInfo = LoadProtoConfigData<ConfBufInfo>(bufferBufInfo);
			m_BufInfoMap = new Dictionary<int, ConfBufInfo>();
			listBufInfo.ForEach((ConfBufInfo elem) =>
			{
				m_BufInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferCardInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "CardInfo.bin"));
			List<ConfCardInfo> listCardInfo = LoadProtoConfigData<ConfCardInfo>(bufferCardInfo);
			m_CardInfoMap = new Dictionary<int, ConfCardInfo>();
			listCardInfo.ForEach((ConfCardInfo elem) =>
			{
				m_CardInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferCardPictureInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "CardPictureInfo.bin"));
			List<ConfCardPictureInfo> listCardPictureInfo = LoadProtoConfigData<ConfCardPictureInfo>(bufferCardPictureInfo);
			m_CardPictureInfoMap = new Dictionary<int, ConfCardPictureInfo>();
			listCardPictureInfo.ForEach((ConfCardPictureInfo elem) =>
			{
				m_CardPictureInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferCardProfessionInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "CardProfessionInfo.bin"));
			List<ConfCardProfessionInfo> listCardProfessionInfo = LoadProtoConfigData<ConfCardProfessionInfo>(bufferCardProfessionInfo);
			m_CardProfessionInfoMap = new Dictionary<ProfessionType, ConfCardProfessionInfo>();
			listCardProfessionInfo.ForEach((ConfCardProfessionInfo elem) =>
			{
				// The integer key is cast to ProfessionType without validation. For example, a row
				// with key 3 is stored under the ProfessionType whose number is 3, or under the
				// undefined value 3 if no member has that number.
				m_CardProfessionInfoMap.Add((ProfessionType)elem.PrimaryKey, elem);
			});

			byte[] bufferCommonAnimationInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "CommonAnimationInfo.bin"));
			List<ConfCommonAnimationInfo> listCommonAnimationInfo = LoadProtoConfigData<ConfCommonAnimationInfo>(bufferCommonAnimationInfo);
			m_CommonAnimationInfoMap = new Dictionary<int, ConfCommonAnimationInfo>();
			listCommonAnimationInfo.ForEach((ConfCommonAnimationInfo elem) =>
			{
				m_CommonAnimationInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferConfigableConst = resManager.LoadBytesFile(Path.Combine(LoadPath, "ConfigableConst.bin"));
			List<ConfConfigableConst> listConfigableConst = LoadProtoConfigData<ConfConfigableConst>(bufferConfigableConst);
			m_ConfigableConstMap = new Dictionary<ConfigableConstId, ConfConfigableConst>();
			listConfigableConst.ForEach((ConfConfigableConst elem) =>
			{
				// Same unchecked enum cast. Callers look rows up by ConfigableConstId, so the
				// numbers in the file must match the enum's numeric values.
				m_ConfigableConstMap.Add((ConfigableConstId)elem.PrimaryKey, elem);
			});

			byte[] bufferFlyObjectInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "FlyObjectInfo.bin"));
			List<ConfFlyObjectInfo> listFlyObjectInfo = LoadProtoConfigData<ConfFlyObjectInfo>(bufferFlyObjectInfo);
			m_FlyObjectInfo = new Dictionary<int, ConfFlyObjectInfo>();
			listFlyObjectInfo.ForEach((ConfFlyObjectInfo elem) =>
			{
				m_FlyObjectInfo.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferMainUIDialogInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "MainUIDialogInfo.bin"));
			List<ConfMainUIDialogInfo> listMainUIDialogInfo = LoadProtoConfigData<ConfMainUIDialogInfo>(bufferMainUIDialogInfo);
			m_MainUIDialogInfoMap = new Dictionary<int, ConfMainUIDialogInfo>();
			listMainUIDialogInfo.ForEach((ConfMainUIDialogInfo elem) =>
			{
				m_MainUIDialogInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferMonsterInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "MonsterInfo.bin"));
			List<ConfMonsterInfo> listMonsterInfo = LoadProtoConfigData<ConfMonsterInfo>(bufferMonsterInfo);
			m_MonsterInfoMap = new Dictionary<int, ConfMonsterInfo>();
			listMonsterInfo.ForEach((ConfMonsterInfo elem) =>
			{
				m_MonsterInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferPassiveSkillInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "PassiveSkillInfo.bin"));
			List<ConfPassiveSkillInfo> listPassiveSkillInfo = LoadProtoConfigData<ConfPassiveSkillInfo>(bufferPassiveSkillInfo);
			m_PassiveSkillInfoMap = new Dictionary<int, ConfPassiveSkillInfo>();
			listPassiveSkillInfo.ForEach((ConfPassiveSkillInfo elem) =>
			{
				m_PassiveSkillInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferPropertiesGrowsTemplate = resManager.LoadBytesFile(Path.Combine(LoadPath, "PropertiesGrowsTemplate.bin"));
			List<ConfPropertiesGrowsTemplate> listPropertiesGrowsTemplate = LoadProtoConfigData<ConfPropertiesGrowsTemplate>(bufferPropertiesGrowsTemplate);
			m_PropertiesGrowsTemplateMap = new Dictionary<int, ConfPropertiesGrowsTemplate>();
			listPropertiesGrowsTemplate.ForEach((ConfPropertiesGrowsTemplate elem) =>
			{
				m_PropertiesGrowsTemplateMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferPveInstanceInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "PveInstanceInfo.bin"));
			List<ConfPveInstanceInfo> listPveInstanceInfo = LoadProtoConfigData<ConfPveInstanceInfo>(bufferPveInstanceInfo);
			m_PveInstanceInfoMap = new Dictionary<int, ConfPveInstanceInfo>();
			listPveInstanceInfo.ForEach((ConfPveInstanceInfo elem) =>
			{
				m_PveInstanceInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferPveLevel = resManager.LoadBytesFile(Path.Combine(LoadPath, "PveLevelInfo.bin"));
			List<ConfPveLevelInfo> listPveLevel = LoadProtoConfigData<ConfPveLevelInfo>(bufferPveLevel);
			m_PveLevelMap = new Dictionary<int, ConfPveLevelInfo>();
			listPveLevel.ForEach((ConfPveLevelInfo elem) =>
			{
				m_PveLevelMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferPveLevelListInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "PveLevelListInfo.bin"));
			List<ConfPveLevelListInfo> listPveLevelListInfo = LoadProtoConfigData<ConfPveLevelListInfo>(bufferPveLevelListInfo);
			m_PveLevelListMap = new Dictionary<int, ConfPveLevelListInfo>();
			listPveLevelListInfo.ForEach((ConfPveLevelListInfo elem) =>
			{
				m_PveLevelListMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferPlayerLevelInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "PlayerLevelInfo.bin"));
			List<ConfPlayerLevelInfo> listPlayerLevelInfo = LoadProtoConfigData<ConfPlayerLevelInfo>(bufferPlayerLevelInfo);
			m_PlayerLevelInfoMap = new Dictionary<int, ConfPlayerLevelInfo>();
			listPlayerLevelInfo.ForEach((ConfPlayerLevelInfo elem) =>
			{
				m_PlayerLevelInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferCardLevelInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "CardLevelInfo.bin"));
			List<ConfCardLevelInfo> listCardLevelInfo = LoadProtoConfigData<ConfCardLevelInfo>(bufferCardLevelInfo);
			m_CardLevelInfoMap = new Dictionary<int, ConfCardLevelInfo>();
			listCardLevelInfo.ForEach((ConfCardLevelInfo elem) =>
			{
				m_CardLevelInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferCardEvolutionLevelInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "CardEvolutionLevelInfo.bin"));
			List<ConfCardEvolutionLevelInfo> listCardEvolutionLevelInfo = LoadProtoConfigData<ConfCardEvolutionLevelInfo>(bufferCardEvolutionLevelInfo);
			m_CardEvolutionLevelInfoMap = new Dictionary<int, ConfCardEvolutionLevelInfo>();
			listCardEvolutionLevelInfo.ForEach((ConfCardEvolutionLevelInfo elem) =>
			{
				m_CardEvolutionLevelInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferCardOverFlyLevelInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "CardOverFlyLevelInfo.bin"));
			List<ConfCardOverFlyLevelInfo> listCardOverFlyLevelInfo = LoadProtoConfigData<ConfCardOverFlyLevelInfo>(bufferCardOverFlyLevelInfo);
			m_CardOverFlyLevelInfo = new Dictionary<int, ConfCardOverFlyLevelInfo>();
			listCardOverFlyLevelInfo.ForEach((ConfCardOverFlyLevelInfo elem) =>
			{
				m_CardOverFlyLevelInfo.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferCardSellBasicInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "CardSellBasicInfo.bin"));
			List<ConfCardSellBasicInfo> listCardSellBasicInfo = LoadProtoConfigData<ConfCardSellBasicInfo>(bufferCardSellBasicInfo);
			m_CardSellBasicInfoMap = new Dictionary<int, ConfCardSellBasicInfo>();
			listCardSellBasicInfo.ForEach((ConfCardSellBasicInfo elem) =>
			{
				m_CardSellBasicInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferCardEvolutionCost = resManager.LoadBytesFile(Path.Combine(LoadPath, "CardEvolutionCost.bin"));
			List<ConfCardEvolutionCost> listCardEvolutionCost = LoadProtoConfigData<ConfCardEvolutionCost>(bufferCardEvolutionCost);
			m_CardEvolutionCostMap = new Dictionary<int, ConfCardEvolutionCost>();
			listCardEvolutionCost.ForEach((ConfCardEvolutionCost elem) =>
			{
				m_CardEvolutionCostMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferCardEvolutionTemplate = resManager.LoadBytesFile(Path.Combine(LoadPath, "CardEvolutionTemplate.bin"));
			List<ConfCardEvolutionTemplate> listCardEvolutionTemplate = LoadProtoConfigData<ConfCardEvolutionTemplate>(bufferCardEvolutionTemplate);
			m_CardEvolutionTemplateMap = new Dictionary<int, ConfCardEvolutionTemplate>();
			listCardEvolutionTemplate.ForEach((ConfCardEvolutionTemplate elem) =>
			{
				m_CardEvolutionTemplateMap.Add(elem.PrimaryKey, elem);
			});

			byte[] buffer_CardJinMaiChongXueInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "CardJinMaiChongXueInfo.bin"));
			List<ConfCardJinMaiChongXueInfo> list_CardJinMaiChongXueInfo = LoadProtoConfigData<ConfCardJinMaiChongXueInfo>(buffer_CardJinMaiChongXueInfo);
			m_CardJinMaiChongXueInfoMap = new Dictionary<int, ConfCardJinMaiChongXueInfo>();
			list_CardJinMaiChongXueInfo.ForEach((ConfCardJinMaiChongXueInfo elem) =>
			{
				m_CardJinMaiChongXueInfoMap.Add(elem.PrimaryKey, elem);
			});
			// The map's keys are copied into the list only after every Add has succeeded, so the
			// list holds exactly the unique keys that were loaded.
			foreach (KeyValuePair<int, ConfCardJinMaiChongXueInfo> _CardJinMaiChongXueInfo in m_CardJinMaiChongXueInfoMap)
			{
				m_CardJinMaiChongXueInfoList.Add(_CardJinMaiChongXueInfo.Key);
			}
			// Sorting puts the keys in ascending order because dictionary enumeration order is not
			// key order. For example, keys enumerated as 305, 101, 202 become 101, 202, 305.
			m_CardJinMaiChongXueInfoList.Sort();

            // The Yungong and Zhenqi tables load here, before items. Their position does not
            // matter, because no table load in Initialize reads any map other than its own.
            byte[] bufferYungongJuqiContentInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "YungongJuqiContentInfo.bin"));
            List<ConfYungongJuqiContentInfo> listYungongJuqiContentInfo = LoadProtoConfigData<ConfYungongJuqiContentInfo>(bufferYungongJuqiContentInfo);
            m_YungongJuqiContentInfoMap = new Dictionary<int, ConfYungongJuqiContentInfo>();
            listYungongJuqiContentInfo.ForEach((ConfYungongJuqiContentInfo elem) =>
			{
				m_YungongJuqiContentInfoMap.Add(elem.PrimaryKey, elem);
            });

            byte[] bufferYungongJuqiStateInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "YungongJuqiStateInfo.bin"));
            List<ConfYungongJuqiStateInfo> listYungongJuqiStateInfo = LoadProtoConfigData<ConfYungongJuqiStateInfo>(bufferYungongJuqiStateInfo);
            m_YungongJuqiStateInfoMap = new Dictionary<int, ConfYungongJuqiStateInfo>();
            listYungongJuqiStateInfo.ForEach((ConfYungongJuqiStateInfo elem) =>
            {
                m_YungongJuqiStateInfoMap.Add(elem.PrimaryKey, elem);
            });

            byte[] bufferZhenqiSlotInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "ZhenqiSlotInfo.bin"));
            List<ConfZhenqiSlotInfo> listZhenqiSlotInfo = LoadProtoConfigData<ConfZhenqiSlotInfo>(bufferZhenqiSlotInfo);
            m_ZhenqiSlotInfoMap = new Dictionary<int, ConfZhenqiSlotInfo>();
            listZhenqiSlotInfo.ForEach((ConfZhenqiSlotInfo elem) =>
            {
                m_ZhenqiSlotInfoMap.Add(elem.PrimaryKey, elem);
            });

            byte[] bufferItemInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "Item.bin"));
			List<ConfItem> listItemInfo = LoadProtoConfigData<ConfItem>(bufferItemInfo);
			m_ItemMap = new Dictionary<int, ConfItem>();
			listItemInfo.ForEach((ConfItem elem) =>
			{
				m_ItemMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferStaticBox = resManager.LoadBytesFile(Path.Combine(LoadPath, "StaticBox.bin"));
			List<ConfStaticBox> liststaticBoxInfo = LoadProtoConfigData<ConfStaticBox>(bufferStaticBox);
			m_StaticBoxMap = new Dictionary<int, ConfStaticBox>();
			liststaticBoxInfo.ForEach((ConfStaticBox elem) =>
			{
				m_StaticBoxMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferMultiSelectBox = resManager.LoadBytesFile(Path.Combine(LoadPath, "MultiSelectBox.bin"));
			List<ConfMultiSelectBox> listMultiSelectBoxInfo = LoadProtoConfigData<ConfMultiSelectBox>(bufferMultiSelectBox);
			m_MultiSelectBoxMap = new Dictionary<int, ConfMultiSelectBox>();
			listMultiSelectBoxInfo.ForEach((ConfMultiSelectBox elem) =>
			{
				m_MultiSelectBoxMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferVIPRandomBoxInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "VIPRandomBoxInfo.bin"));
			List<ConfVIPRandomBoxInfo> listVIPRandomBoxInfo = LoadProtoConfigData<ConfVIPRandomBoxInfo>(bufferVIPRandomBoxInfo);
			m_VIPRandomBoxInfoMap = new Dictionary<int, ConfVIPRandomBoxInfo>();
			listVIPRandomBoxInfo.ForEach((ConfVIPRandomBoxInfo elem) =>
			{
				m_VIPRandomBoxInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferRandomBox = resManager.LoadBytesFile(Path.Combine(LoadPath, "RandomBox.bin"));
			List<ConfRandomBox> listRandomBoxInfo = LoadProtoConfigData<ConfRandomBox>(bufferRandomBox);
			m_RandomBoxMap = new Dictionary<int, ConfRandomBox>();
			listRandomBoxInfo.ForEach((ConfRandomBox elem) =>
			{
				m_RandomBoxMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferArenaNPCInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "ArenaNPCInfo.bin"));
			List<ConfArenaNPCInfo> listArenaNpcInfo = LoadProtoConfigData<ConfArenaNPCInfo>(bufferArenaNPCInfo);
			m_ArenaNPCInfoMap = new Dictionary<int, ConfArenaNPCInfo>();
			listArenaNpcInfo.ForEach((ConfArenaNPCInfo elem) =>
			{
				m_ArenaNPCInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferNpcTemplate = resManager.LoadBytesFile(Path.Combine(LoadPath, "NPCTemplate.bin"));
			List<ConfNPCTemplate> listNpcTeamplte = LoadProtoConfigData<ConfNPCTemplate>(bufferNpcTemplate);
			m_NPCTemplateMap = new Dictionary<int, ConfNPCTemplate>();
			listNpcTeamplte.ForEach((ConfNPCTemplate elem) =>
			{
				m_NPCTemplateMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferNpcEquipTemplate = resManager.LoadBytesFile(Path.Combine(LoadPath, "NPCEquipTemplate.bin"));
			List<ConfNPCEquipTemplate> listNpcEquipTeamplte = LoadProtoConfigData<ConfNPCEquipTemplate>(bufferNpcEquipTemplate);
			m_NPCEquipTemplateMap = new Dictionary<int, ConfNPCEquipTemplate>();
			listNpcEquipTeamplte.ForEach((ConfNPCEquipTemplate elem) =>
			{
				m_NPCEquipTemplateMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferNpcKongfuTemplate = resManager.LoadBytesFile(Path.Combine(LoadPath, "NPCKongfuTemplate.bin"));
			List<ConfNPCKongfuTemplate> listNpcKongfuTeamplte = LoadProtoConfigData<ConfNPCKongfuTemplate>(bufferNpcKongfuTemplate);
			m_NPCKongfuTemplateMap = new Dictionary<int, ConfNPCKongfuTemplate>();
			listNpcKongfuTeamplte.ForEach((ConfNPCKongfuTemplate elem) =>
			{
				m_NPCKongfuTemplateMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferArenaReward = resManager.LoadBytesFile(Path.Combine(LoadPath, "ArenaReward.bin"));
			List<ConfArenaReward> listArenaReward = LoadProtoConfigData<ConfArenaReward>(bufferArenaReward);
			m_ArenaRewardMap = new Dictionary<int, ConfArenaReward>();
			listArenaReward.ForEach((ConfArenaReward elem) =>
			{
				m_ArenaRewardMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferArenaShop = resManager.LoadBytesFile(Path.Combine(LoadPath, "ArenaShop.bin"));
			List<ConfArenaShop> listArenaShop = LoadProtoConfigData<ConfArenaShop>(bufferArenaShop);
			m_ArenaShopMap = new Dictionary<int, ConfArenaShop>();
			listArenaShop.ForEach((ConfArenaShop elem) =>
			{
				m_ArenaShopMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferVIPPrivilege = resManager.LoadBytesFile(Path.Combine(LoadPath, "VIPPrivilege.bin"));
			List<ConfVIPPrivilege> listVIPPrivilege = LoadProtoConfigData<ConfVIPPrivilege>(bufferVIPPrivilege);
			m_VIPPrivilegeMap = new Dictionary<int, ConfVIPPrivilege>();
			listVIPPrivilege.ForEach((ConfVIPPrivilege elem) =>
			{
				m_VIPPrivilegeMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferEquip = resManager.LoadBytesFile(Path.Combine(LoadPath, "Equip.bin"));
			List<ConfEquip> listEquip = LoadProtoConfigData<ConfEquip>(bufferEquip);
			m_EquipMap = new Dictionary<int, ConfEquip>();
			listEquip.ForEach((ConfEquip elem) =>
			{
				m_EquipMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferEquipEnhanceCost = resManager.LoadBytesFile(Path.Combine(LoadPath, "EquipEnhanceCost.bin"));
			List<ConfEquipEnhanceCost> listEquipEnhanceCost = LoadProtoConfigData<ConfEquipEnhanceCost>(bufferEquipEnhanceCost);
			m_EquipEnhanceCostMap = new Dictionary<int, ConfEquipEnhanceCost>();
			listEquipEnhanceCost.ForEach((ConfEquipEnhanceCost elem) =>
			{
				m_EquipEnhanceCostMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferEquipReformTemplate = resManager.LoadBytesFile(Path.Combine(LoadPath, "EquipReformTemplate.bin"));
			List<ConfEquipReformTemplate> listEquipReformTemplate = LoadProtoConfigData<ConfEquipReformTemplate>(bufferEquipReformTemplate);
			m_EquipReformTemplateMap = new Dictionary<int, ConfEquipReformTemplate>();
			listEquipReformTemplate.ForEach((ConfEquipReformTemplate elem) =>
			{
				m_EquipReformTemplateMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferAdvancedEquipReformPropertyInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "AdvancedEquipReformPropertyInfo.bin"));
			List<ConfAdvancedEquipReformPropertyInfo> listAdvancedEquipReformPropertyInfo = LoadProtoConfigData<ConfAdvancedEquipReformPropertyInfo>(bufferAdvancedEquipReformPropertyInfo);
			m_AdvancedEquipReformPropertyInfoMap = new Dictionary<EquipReformPropertyId, ConfAdvancedEquipReformPropertyInfo>();
			listAdvancedEquipReformPropertyInfo.ForEach((ConfAdvancedEquipReformPropertyInfo elem) =>
			{
				// Advanced and normal reform property rows both cast their integer key to
				// EquipReformPropertyId, each into its own map.
				m_AdvancedEquipReformPropertyInfoMap.Add((EquipReformPropertyId)elem.PrimaryKey, elem);
			});

			byte[] bufferNormalEquipReformPropertyInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "NormalEquipReformPropertyInfo.bin"));
			List<ConfNormalEquipReformPropertyInfo> listNormalEquipReformPropertyInfo = LoadProtoConfigData<ConfNormalEquipReformPropertyInfo>(bufferNormalEquipReformPropertyInfo);
			m_NormalEquipReformPropertyInfoMap = new Dictionary<EquipReformPropertyId, ConfNormalEquipReformPropertyInfo>();
			listNormalEquipReformPropertyInfo.ForEach((ConfNormalEquipReformPropertyInfo elem) =>
			{
				m_NormalEquipReformPropertyInfoMap.Add((EquipReformPropertyId)elem.PrimaryKey, elem);
			});

			byte[] bufferStringTable = resManager.LoadBytesFile(Path.Combine(LoadPath, "StringTable.bin"));
			List<ConfStringTable> listStringTable = LoadProtoConfigData<ConfStringTable>(bufferStringTable);
			m_StringTablesMap = new Dictionary<string, ConfStringTable>();
			listStringTable.ForEach((ConfStringTable elem) =>
			{
				// A row whose id is already present is skipped. The first occurrence in the file
				// is therefore the one GetStringTableInfo returns, and later duplicates are
				// dropped without an error.
				if (!m_StringTablesMap.ContainsKey(elem.StringId))
				{
					m_StringTablesMap.Add(elem.StringId, elem);
				}
			});

			byte[] bufferBattleTeamSlotUnlock = resManager.LoadBytesFile(Path.Combine(LoadPath, "BattleTeamSlotUnlock.bin"));
			List<ConfBattleTeamSlotUnlock> listBattleTeamSlotUnlock = LoadProtoConfigData<ConfBattleTeamSlotUnlock>(bufferBattleTeamSlotUnlock);
			m_BattleTeamSlotUnlockMap = new Dictionary<int, ConfBattleTeamSlotUnlock>();
			listBattleTeamSlotUnlock.ForEach((ConfBattleTeamSlotUnlock elem) =>
			{
				m_BattleTeamSlotUnlockMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferAccompanyEquipKongfuUnlock = resManager.LoadBytesFile(Path.Combine(LoadPath, "AccompanyEquipKongfuUnlock.bin"));
			List<ConfAccompanyEquipKongfuUnlock> listAccompanyEquipKongfuUnlock = LoadProtoConfigData<ConfAccompanyEquipKongfuUnlock>(bufferAccompanyEquipKongfuUnlock);
			m_AccompanyEquipKongfuUnlockMap = new Dictionary<int, ConfAccompanyEquipKongfuUnlock>();
			listAccompanyEquipKongfuUnlock.ForEach((ConfAccompanyEquipKongfuUnlock elem) =>
			{
				m_AccompanyEquipKongfuUnlockMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferKongfu = resManager.LoadBytesFile(Path.Combine(LoadPath, "Kongfu.bin"));
			List<ConfKongfu> listKongfu = LoadProtoConfigData<ConfKongfu>(bufferKongfu);
			m_KongfuMap = new Dictionary<int, ConfKongfu>();
			listKongfu.ForEach((ConfKongfu elem) =>
			{
				m_KongfuMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferKongfuEnhanceTemplate = resManager.LoadBytesFile(Path.Combine(LoadPath, "KongfuEnhanceTemplate.bin"));
			List<ConfKongfuEnhanceTemplate> listKongfuEnhanceTemplate = LoadProtoConfigData<ConfKongfuEnhanceTemplate>(bufferKongfuEnhanceTemplate);
			m_KongfuEnhanceTemplateMap = new Dictionary<int, ConfKongfuEnhanceTemplate>();
			listKongfuEnhanceTemplate.ForEach((ConfKongfuEnhanceTemplate elem) =>
			{
				m_KongfuEnhanceTemplateMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferKongfuLevelInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "KongfuLevelInfo.bin"));
			List<ConfKongfuLevelInfo> listKongfuLevelInfo = LoadProtoConfigData<ConfKongfuLevelInfo>(bufferKongfuLevelInfo);
			m_KongfuLevelInfoMap = new Dictionary<int, ConfKongfuLevelInfo>();
			listKongfuLevelInfo.ForEach((ConfKongfuLevelInfo elem) =>
			{
				m_KongfuLevelInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferKongfuReformCost = resManager.LoadBytesFile(Path.Combine(LoadPath, "KongfuReformCost.bin"));
			List<ConfKongfuReformCost> listKongfuReformCost = LoadProtoConfigData<ConfKongfuReformCost>(bufferKongfuReformCost);
			m_KongfuReformCostMap = new Dictionary<int, ConfKongfuReformCost>();
			listKongfuReformCost.ForEach((ConfKongfuReformCost elem) =>
			{
				m_KongfuReformCostMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferKongfuReformTemplate = resManager.LoadBytesFile(Path.Combine(LoadPath, "KongfuReformTemplate.bin"));
			List<ConfKongfuReformTemplate> listKongfuReformTemplate = LoadProtoConfigData<ConfKongfuReformTemplate>(bufferKongfuReformTemplate);
			m_KongfuReformTemplateMap = new Dictionary<int, ConfKongfuReformTemplate>();
			listKongfuReformTemplate.ForEach((ConfKongfuReformTemplate elem) =>
			{
				m_KongfuReformTemplateMap.Add(elem.PrimaryKey, elem);
			});

            byte[] bufferProfessionSkillBall = resManager.LoadBytesFile(Path.Combine(LoadPath, "ProfessionSkillBall.bin"));
            List<ConfProfessionSkillBall> listProfessionSkillBall = LoadProtoConfigData<ConfProfessionSkillBall>(bufferProfessionSkillBall);
            m_ProfessionSkillBallMap = new Dictionary<ProfessionType, ConfProfessionSkillBall>();
            listProfessionSkillBall.ForEach((ConfProfessionSkillBall elem) =>
            {
                // Same unchecked ProfessionType cast as the card profession table, so both tables
                // must use the same numbering for professions.
                m_ProfessionSkillBallMap.Add((ProfessionType)elem.PrimaryKey, elem);
            });

			byte[] bufferMysteryShop = resManager.LoadBytesFile(Path.Combine(LoadPath, "MysteryShop.bin"));
			List<ConfMysteryShop> listMysteryShop = LoadProtoConfigData<ConfMysteryShop>(bufferMysteryShop);
			m_MysteryShopMap = new Dictionary<int, ConfMysteryShop>();
			listMysteryShop.ForEach((ConfMysteryShop elem) =>
			{
				m_MysteryShopMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferGuildShop = resManager.LoadBytesFile(Path.Combine(LoadPath, "GuildShop.bin"));
			List<ConfGuildShop> listGuildShop = LoadProtoConfigData<ConfGuildShop>(bufferGuildShop);
			m_GuildShopMap = new Dictionary<int, ConfGuildShop>();
			listGuildShop.ForEach((ConfGuildShop elem) =>
			{
				m_GuildShopMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferGuildLevelInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "GuildLevelInfo.bin"));
			List<ConfGuildLevelInfo> listGuildLevelInfo = LoadProtoConfigData<ConfGuildLevelInfo>(bufferGuildLevelInfo);
			m_GuildLevelInfoMap = new Dictionary<int, ConfGuildLevelInfo>();
			listGuildLevelInfo.ForEach((ConfGuildLevelInfo elem) =>
			{
				m_GuildLevelInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferGuildPrayPointMultiInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "GuildPrayPointMultiInfo.bin"));
			List<ConfGuildPrayPointMultiInfo> listGuildPrayPointMultiInfo = LoadProtoConfigData<ConfGuildPrayPointMultiInfo>(bufferGuildPrayPointMultiInfo);
			m_GuildPrayPointMultiInfoMap = new Dictionary<int, ConfGuildPrayPointMultiInfo>();
			listGuildPrayPointMultiInfo.ForEach((ConfGuildPrayPointMultiInfo elem) =>
			{
				m_GuildPrayPointMultiInfoMap.Add(elem.PrimaryKey, elem);
			});
            
            
			byte[] bufferGuildInstanceLevelListInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "GuildInstanceLevelListInfo.bin"));
			List<ConfGuildInstanceLevelListInfo> listGuildInstanceLevelListInfo = LoadProtoConfigData<ConfGuildInstanceLevelListInfo>(bufferGuildInstanceLevelListInfo);
			m_GuildInstanceLevelListInfoMap = new Dictionary<int, ConfGuildInstanceLevelListInfo>();
			listGuildInstanceLevelListInfo.ForEach((ConfGuildInstanceLevelListInfo elem) =>
			{
				m_GuildInstanceLevelListInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferGameMoneySupplement = resManager.LoadBytesFile(Path.Combine(LoadPath, "GameMoneySupplement.bin"));
			List<ConfGameMoneySupplement> listGameMoneySupplement = LoadProtoConfigData<ConfGameMoneySupplement>(bufferGameMoneySupplement);
			m_GameMoneySupplementMap = new Dictionary<int, ConfGameMoneySupplement>();
			listGameMoneySupplement.ForEach((ConfGameMoneySupplement elem) =>
			{
				m_GameMoneySupplementMap.Add(elem.PrimaryKey, elem);
			});
            
			byte[] bufferMysteryBussinessman = resManager.LoadBytesFile(Path.Combine(LoadPath, "MysteryBussinessman.bin"));
			List<ConfMysteryBussinessman> listMysteryBussinessman = LoadProtoConfigData<ConfMysteryBussinessman>(bufferMysteryBussinessman);
			m_MysteryBussinessmanMap = new Dictionary<int, ConfMysteryBussinessman>();
			listMysteryBussinessman.ForEach((ConfMysteryBussinessman elem) =>
			{
				m_MysteryBussinessmanMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferActiveInstanceInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "ActiveInstanceInfo.bin"));
			List<ConfActiveInstanceInfo> listActiveInstanceInfo = LoadProtoConfigData<ConfActiveInstanceInfo>(bufferActiveInstanceInfo);
			m_ActiveInstanceInfoMap = new Dictionary<int, ConfActiveInstanceInfo>();
			listActiveInstanceInfo.ForEach((ConfActiveInstanceInfo elem) =>
			{
				m_ActiveInstanceInfoMap.Add(elem.PrimaryKey, elem);
			});
            
			byte[] bufferGachaInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "GachaInfo.bin"));
			List<ConfGachaInfo> listGachaInfo = LoadProtoConfigData<ConfGachaInfo>(bufferGachaInfo);
			m_GachaInfoMap = new Dictionary<int, ConfGachaInfo>();
			listGachaInfo.ForEach((ConfGachaInfo elem) =>
			{
				m_GachaInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferPropertiesNameInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "PropertiesNameInfo.bin"));
			List<ConfPropertiesNameInfo> listPropertiesNameInfo = LoadProtoConfigData<ConfPropertiesNameInfo>(bufferPropertiesNameInfo);
			m_PropertiesNameMap = new Dictionary<PropertiesId, ConfPropertiesNameInfo>();
			listPropertiesNameInfo.ForEach((ConfPropertiesNameInfo elem) =>
			{
				// Property name rows are keyed by PropertiesId through an unchecked cast of the
				// integer key.
				m_PropertiesNameMap.Add((PropertiesId)elem.PrimaryKey, elem);
			});
            
			byte[] bufferMallRecharge = resManager.LoadBytesFile(Path.Combine(LoadPath, "MallRecharge.bin"));
			List<ConfMallRecharge> listMallRecharge = LoadProtoConfigData<ConfMallRecharge>(bufferMallRecharge);
			m_MallRechargeMap = new Dictionary<int, ConfMallRecharge>();
			listMallRecharge.ForEach((ConfMallRecharge elem) =>
			{
				m_MallRechargeMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferFirstRechargeGiftBox = resManager.LoadBytesFile(Path.Combine(LoadPath, "FirstRechargeGiftBox.bin"));
			List<ConfFirstRechargeGiftBox> listFirstRechargeGiftBox = LoadProtoConfigData<ConfFirstRechargeGiftBox>(bufferFirstRechargeGiftBox);
			m_FirstRechargeGiftBoxMap = new Dictionary<int, ConfFirstRechargeGiftBox>();
			listFirstRechargeGiftBox.ForEach((ConfFirstRechargeGiftBox elem) =>
			{
				m_FirstRechargeGiftBoxMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferSignInInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "SignInInfo.bin"));
			List<ConfSignInInfo> listSignInInfo = LoadProtoConfigData<ConfSignInInfo>(bufferSignInInfo);
			m_SignInInfoMap = new Dictionary<int, ConfSignInInfo>();
			listSignInInfo.ForEach((ConfSignInInfo elem) =>
			{
				m_SignInInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferDailyTaskInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "DailyTaskInfo.bin"));
			List<ConfDailyTaskInfo> listDailyTaskInfo = LoadProtoConfigData<ConfDailyTaskInfo>(bufferDailyTaskInfo);
			m_DailyTaskInfoMap = new Dictionary<int, ConfDailyTaskInfo>();
			listDailyTaskInfo.ForEach((ConfDailyTaskInfo elem) =>
			{
				m_DailyTaskInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferDailyTaskBonusBox = resManager.LoadBytesFile(Path.Combine(LoadPath, "DailyTaskBonusBox.bin"));
			List<ConfDailyTaskBonusBox> listDailyTaskBonusBox = LoadProtoConfigData<ConfDailyTaskBonusBox>(bufferDailyTaskBonusBox);
			m_DailyTaskBonusBoxMap = new Dictionary<int, ConfDailyTaskBonusBox>();
			listDailyTaskBonusBox.ForEach((ConfDailyTaskBonusBox elem) =>
			{
				m_DailyTaskBonusBoxMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferMailInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "MailInfo.bin"));
			List<ConfMailInfo> listMailInfo = LoadProtoConfigData<ConfMailInfo>(bufferMailInfo);
			m_MailInfoMap = new Dictionary<int, ConfMailInfo>();
			listMailInfo.ForEach((ConfMailInfo elem) =>
			{
				m_MailInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferStrengthEnergySupplement = resManager.LoadBytesFile(Path.Combine(LoadPath, "StrengthEnergySupplement.bin"));
			List<ConfStrengthEnergySupplement> listStrengthEnergySupplement = LoadProtoConfigData<ConfStrengthEnergySupplement>(bufferStrengthEnergySupplement);
			m_StrengthEnergySupplement = new Dictionary<int, ConfStrengthEnergySupplement>();
			listStrengthEnergySupplement.ForEach((ConfStrengthEnergySupplement elem) =>
			{
				m_StrengthEnergySupplement.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferMainSceneUIFunctionLevelRequirement = resManager.LoadBytesFile(Path.Combine(LoadPath, "MainSceneUIFunctionLevelRequirement.bin"));
			List<ConfMainSceneUIFunctionLevelRequirement> listMainSceneUIFunctionLevelRequirement = LoadProtoConfigData<ConfMainSceneUIFunctionLevelRequirement>(bufferMainSceneUIFunctionLevelRequirement);
			m_MainSceneUIFunctionLevelRequirementMap = new Dictionary<UIFunctionType, ConfMainSceneUIFunctionLevelRequirement>();
			listMainSceneUIFunctionLevelRequirement.ForEach((ConfMainSceneUIFunctionLevelRequirement elem) =>
			{
				// Keyed by UIFunctionType through an unchecked cast. A function type with no row
				// later makes the lookup return null.
				m_MainSceneUIFunctionLevelRequirementMap.Add((UIFunctionType)elem.PrimaryKey, elem);
			});

			byte[] bufferSystemAnnouncement = resManager.LoadBytesFile(Path.Combine(LoadPath, "SystemAnnouncement.bin"));
			List<ConfSystemAnnouncement> listSystemAnnouncement = LoadProtoConfigData<ConfSystemAnnouncement>(bufferSystemAnnouncement);
			m_SystemAnnouncementMap = new Dictionary<int, ConfSystemAnnouncement>();
			listSystemAnnouncement.ForEach((ConfSystemAnnouncement elem) =>
			{
				m_SystemAnnouncementMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferDaoChangActivityInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "DaoChangActivityInfo.bin"));
			List<ConfDaoChangActivityInfo> listDaoChangActivityInfo = LoadProtoConfigData<ConfDaoChangActivityInfo>(bufferDaoChangActivityInfo);
			m_DaoChangActivityInfoMap = new Dictionary<int, ConfDaoChangActivityInfo>();
			listDaoChangActivityInfo.ForEach((ConfDaoChangActivityInfo elem) =>
			{
				m_DaoChangActivityInfoMap.Add(elem.PrimaryKey, elem);
			});

			// The previous table's byte array variable is reused for each following DaoChang
			// table. Each call overwrites it with the next file's bytes before deserializing, so
			// only the file name decides which data is read.
			bufferDaoChangActivityInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "DaoChangRewardDetailData.bin"));
			List<ConfDaoChangRewardDetailData> listDaoChangRewardDetailData = LoadProtoConfigData<ConfDaoChangRewardDetailData>(bufferDaoChangActivityInfo);
			m_DaoChangRewardDetailDataMap = new Dictionary<int, ConfDaoChangRewardDetailData>();
			listDaoChangRewardDetailData.ForEach((ConfDaoChangRewardDetailData elem) =>
			{
				m_DaoChangRewardDetailDataMap.Add(elem.PrimaryKey, elem);
			});

			bufferDaoChangActivityInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "DaoChangSuperBuffInfo.bin"));
			List<ConfDaoChangSuperBuffInfo> listDaoChangSuperBuffInfo = LoadProtoConfigData<ConfDaoChangSuperBuffInfo>(bufferDaoChangActivityInfo);
			m_DaoChangSuperBuffInfoMap = new Dictionary<int, ConfDaoChangSuperBuffInfo>();
			listDaoChangSuperBuffInfo.ForEach((ConfDaoChangSuperBuffInfo elem) =>
			{
				m_DaoChangSuperBuffInfoMap.Add(elem.PrimaryKey, elem);
			});

			bufferDaoChangActivityInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "DaoChangActivityGroupInfo.bin"));
			List<ConfDaoChangActivityGroupInfo> listDaoChangActivityGroupInfo = LoadProtoConfigData<ConfDaoChangActivityGroupInfo>(bufferDaoChangActivityInfo);
			m_DaoChangActivityGroupInfoMap = new Dictionary<int, ConfDaoChangActivityGroupInfo>();
			listDaoChangActivityGroupInfo.ForEach((ConfDaoChangActivityGroupInfo elem) =>
			{
				m_DaoChangActivityGroupInfoMap.Add(elem.PrimaryKey, elem);
			});

			bufferDaoChangActivityInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "DaoChangActivityTimeInfo.bin"));
			List<ConfDaoChangActivityTimeInfo> listDaoChangActivityTimeInfo = LoadProtoConfigData<ConfDaoChangActivityTimeInfo>(bufferDaoChangActivityInfo);
			m_DaoChangActivityTimeInfoMap = new Dictionary<int, ConfDaoChangActivityTimeInfo>();
			listDaoChangActivityTimeInfo.ForEach((ConfDaoChangActivityTimeInfo elem) =>
			{
				m_DaoChangActivityTimeInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] battleStoryInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "BattleStory.bin"));
			List<ConfBattleStory> listBattleStory = LoadProtoConfigData<ConfBattleStory>(battleStoryInfo);
			m_BattleStoryMap = new Dictionary<int, ConfBattleStory>();
			listBattleStory.ForEach((elem) =>
			{
				m_BattleStoryMap.Add(elem.PrimaryKey, elem);
			});

			byte[] storyBordInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "StoryBoard.bin"));
			List<ConfStoryBoard> listStoryBoard = LoadProtoConfigData<ConfStoryBoard>(storyBordInfo);
			m_StoryBoardMap = new Dictionary<int, ConfStoryBoard>();
			listStoryBoard.ForEach((elem) =>
			{
				m_StoryBoardMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferSoundPathTable = resManager.LoadBytesFile(Path.Combine(LoadPath, "SoundPathTable.bin"));
			List<ConfSoundPathTable> listSoundPathTable = LoadProtoConfigData<ConfSoundPathTable>(bufferSoundPathTable);
			m_SoundPathMap = new Dictionary<string, ConfSoundPathTable>();
			listSoundPathTable.ForEach((ConfSoundPathTable elem) =>
			{
				// Sound rows are keyed by their SoundId string, not by PrimaryKey. Unlike the
				// string table, a repeated SoundId throws.
				m_SoundPathMap.Add(elem.SoundId, elem);
			});

			byte[] bufferJuxianzhuangInstanceInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "JuxianzhuangInstanceInfo.bin"));
			List<ConfJuxianzhuangInstanceInfo> listJuxianzhuangInstanceInfo = LoadProtoConfigData<ConfJuxianzhuangInstanceInfo>(bufferJuxianzhuangInstanceInfo);
			m_JuxianzhuangInstanceInfoMap = new Dictionary<int, ConfJuxianzhuangInstanceInfo>();
			listJuxianzhuangInstanceInfo.ForEach((ConfJuxianzhuangInstanceInfo elem) =>
			{
				m_JuxianzhuangInstanceInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferUserGuideData = resManager.LoadBytesFile(Path.Combine(LoadPath, "UserGuideData.bin"));
			List<ConfUserGuideData> listUserGuideData = LoadProtoConfigData<ConfUserGuideData>(bufferUserGuideData);
			m_userGuideDataMap = new Dictionary<int, ConfUserGuideData>();
			listUserGuideData.ForEach((ConfUserGuideData elem) =>
			{
				m_userGuideDataMap.Add(elem.PrimaryKey, elem);
			});

			//玩家等级收益
			byte[] bufferPlayerLevelProfit = resManager.LoadBytesFile(Path.Combine(LoadPath, "PlayerLevelProfit.bin"));
			List<ConfPlayerLevelProfit> lPlayerLevelProfitInfo = LoadProtoConfigData<ConfPlayerLevelProfit>(bufferPlayerLevelProfit);
			m_PlayerLevelProfitMap = new Dictionary<int, ConfPlayerLevelProfit>();
			lPlayerLevelProfitInfo.ForEach((elem) =>
			{
				m_PlayerLevelProfitMap.Add(elem.PrimaryKey, elem);
			});

			//寻宝相关
			byte[] bufferTreasureHuntCheckerboardInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "TreasureHuntCheckerboardInfo.bin"));
			List<ConfTreasureHuntCheckerboardInfo> lTreasureHuntCheckerboardInfo = LoadProtoConfigData<ConfTreasureHuntCheckerboardInfo>(bufferTreasureHuntCheckerboardInfo);
			m_TreasureHuntCheckerboardInfoMap = new Dictionary<int, ConfTreasureHuntCheckerboardInfo>();
			lTreasureHuntCheckerboardInfo.ForEach((elem) =>
			{
				m_TreasureHuntCheckerboardInfoMap.Add(elem.PrimaryKey, elem);
			});

			// The checkerboard buffer variable is reused for the three further treasure hunt
			// files. Each load overwrites it before the bytes are deserialized.
			bufferTreasureHuntCheckerboardInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "TreasureHuntMapCircleInfo.bin"));
			List<ConfTreasureHuntMapCircleInfo> lTreasureHuntMapCircleInfo = LoadProtoConfigData<ConfTreasureHuntMapCircleInfo>(bufferTreasureHuntCheckerboardInfo);
			m_TreasureHuntMapCircleInfoMap = new Dictionary<int, ConfTreasureHuntMapCircleInfo>();
			lTreasureHuntMapCircleInfo.ForEach((elem) =>
			{
				m_TreasureHuntMapCircleInfoMap.Add(elem.PrimaryKey, elem);
			});

			bufferTreasureHuntCheckerboardInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "TreasureHuntMapCircleGroupInfo.bin"));
			List<ConfTreasureHuntMapCircleGroupInfo> lTreasureHuntMapCircleGroupInfo = LoadProtoConfigData<ConfTreasureHuntMapCircleGroupInfo>(bufferTreasureHuntCheckerboardInfo);
			m_TreasureHuntMapCircleGroupInfoMap = new Dictionary<int, ConfTreasureHuntMapCircleGroupInfo>();
			lTreasureHuntMapCircleGroupInfo.ForEach((elem) =>
			{
				m_TreasureHuntMapCircleGroupInfoMap.Add(elem.PrimaryKey, elem);
			});

			bufferTreasureHuntCheckerboardInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "TreasureHuntInfo.bin"));
			List<ConfTreasureHuntInfo> lTreasureHuntInfo = LoadProtoConfigData<ConfTreasureHuntInfo>(bufferTreasureHuntCheckerboardInfo);
			m_TreasureHuntInfoMap = new Dictionary<int, ConfTreasureHuntInfo>();
			lTreasureHuntInfo.ForEach((elem) =>
			{
				m_TreasureHuntInfoMap.Add(elem.PrimaryKey, elem);
			});

			//冒险相关
			byte[] bufferCardLinkInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "CardLinkInfo.bin"));
			List<ConfCardLinkInfo> lCardLinkInfo = LoadProtoConfigData<ConfCardLinkInfo>(bufferCardLinkInfo);
			m_CardLinkInfoMap = new Dictionary<int, ConfCardLinkInfo>();
			lCardLinkInfo.ForEach((elem) =>
			{
				m_CardLinkInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferAdventrueEventInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "AdventrueEventInfo.bin"));
			List<ConfAdventrueEventInfo> lAdventrueEventInfo = LoadProtoConfigData<ConfAdventrueEventInfo>(bufferAdventrueEventInfo);
			m_AdventrueEventInfoMap = new Dictionary<int, ConfAdventrueEventInfo>();
			lAdventrueEventInfo.ForEach((elem) =>
			{
				m_AdventrueEventInfoMap.Add(elem.PrimaryKey, elem);
			});

			// The adventure event buffer variable is reused in the same way for the honour buff
			// and level files.
			bufferAdventrueEventInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "AdventrueHonourBufInfo.bin"));
			List<ConfAdventrueHonourBufInfo> lAdventrueHonourBufInfo = LoadProtoConfigData<ConfAdventrueHonourBufInfo>(bufferAdventrueEventInfo);
			m_AdventrueHonourBufInfoMap = new Dictionary<int, ConfAdventrueHonourBufInfo>();
			lAdventrueHonourBufInfo.ForEach((elem) =>
			{
				m_AdventrueHonourBufInfoMap.Add(elem.PrimaryKey, elem);
			});

			bufferAdventrueEventInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "AdventrueLevelInfo.bin"));
			List<ConfAdventrueLevelInfo> lAdventrueLevelInfo = LoadProtoConfigData<ConfAdventrueLevelInfo>(bufferAdventrueEventInfo);
			m_AdventrueLevelInfoMap = new Dictionary<int, ConfAdventrueLevelInfo>();
			lAdventrueLevelInfo.ForEach((elem) =>
			{
				m_AdventrueLevelInfoMap.Add(elem.PrimaryKey, elem);
			});

			byte[] bufferPlayerFightPowerGift = resManager.LoadBytesFile(Path.Combine(LoadPath, "PlayerFightPowerGift.bin"));
			List<ConfPlayerFightPowerGift> lPlayerFightPowerGift = LoadProtoConfigData<ConfPlayerFightPowerGift>(bufferPlayerFightPowerGift);
			m_PlayerFightPowerGiftMap = new Dictionary<int, ConfPlayerFightPowerGift>();
			lPlayerFightPowerGift.ForEach((elem) =>
			{
				m_PlayerFightPowerGiftMap.Add(elem.PrimaryKey, elem);
			});

			//顺风速运表
			byte[] bufferSFExpressTaskInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "SFExpressTaskInfo.bin"));
			List<ConfSFExpressTaskInfo> lSFExpressTaskInfo = LoadProtoConfigData<ConfSFExpressTaskInfo>(bufferSFExpressTaskInfo);
			m_SFExpressTaskInfoMap = new Dictionary<int, ConfSFExpressTaskInfo>();
			lSFExpressTaskInfo.ForEach((elem) =>
			{
				m_SFExpressTaskInfoMap.Add(elem.PrimaryKey, elem);
			});

			//卡牌升星表
			byte[] bufferCardSubStartInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "CardSubStartInfo.bin"));
			List<ConfCardSubStartInfo> lCardSubStartInfo = LoadProtoConfigData<ConfCardSubStartInfo>(bufferCardSubStartInfo);
			m_CardSubStartInfoMap = new Dictionary<int, ConfCardSubStartInfo>();
			lCardSubStartInfo.ForEach((elem) =>
			{
				m_CardSubStartInfoMap.Add(elem.PrimaryKey, elem);
			});

			//玩家随机表
			byte[] bufferPlayerRandomNameInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "PlayerRandomNameInfo.bin"));
			List<ConfPlayerRandomNameInfo> lPlayerRandomNameInfo = LoadProtoConfigData<ConfPlayerRandomNameInfo>(bufferPlayerRandomNameInfo);
			m_playerRandomNameInfoMap = new Dictionary<int, ConfPlayerRandomNameInfo>();
			lPlayerRandomNameInfo.ForEach((elem) =>
			{
				m_playerRandomNameInfoMap.Add(elem.PrimaryKey, elem);
			});
			// A row may supply any mix of first, middle and last name, and null or empty parts are
			// skipped. The three lists can therefore differ in length: rows (A, empty, X) and (B,
			// M, empty) give first [A, B], middle [M] and last [X].
			foreach (var item in m_playerRandomNameInfoMap)
			{
				if (!string.IsNullOrEmpty(item.Value.FirstName))
				{
					m_playerRandomNameInfoMap_FirstName.Add(item.Value.FirstName);
				}
				if (!string.IsNullOrEmpty(item.Value.MiddleName))
				{
					m_playerRandomNameInfoMap_MiddleName.Add(item.Value.MiddleName);
				}
				if (!string.IsNullOrEmpty(item.Value.LastName))
				{
					m_playerRandomNameInfoMap_LastName.Add(item.Value.LastName);
				}
			}

			byte[] bufferMaskWordInfo = resManager.LoadBytesFile(Path.Combine(LoadPath, "MaskWordInfo.bin"));
			List<ConfMaskWordInfo> listMaskWordInfo = LoadProtoConfigData<ConfMaskWordInfo>(bufferMaskWordInfo);
			m_MaskWordInfoMap = new Dictionary<int, ConfMaskWordInfo>();
			listMaskWordInfo.ForEach((ConfMaskWordInfo elem) =>
			{
				m_MaskWordInfoMap.Add(elem.PrimaryKey, elem);
			});
			// The mask file's bytes replace the default 8192-byte array. NameCharacterValidCheck
			// then indexes into an array of whatever length this file has.
			m_arNameFilterBuf = resManager.LoadBytesFile(Path.Combine(LoadPath, "CharacterFilter.mask"));
			// Validation runs last because it reads the battle wave monster, common animation and
			// battle wave maps, and all three must already be filled.
			DoCheck();
		}

		/// <summary>  
		/// ProtoBuf反序列化  
		/// </summary>       
		public static List<ValueType> LoadProtoConfigData<ValueType>(byte[] data)
		{
			// Stays null if deserialization produces anything other than a List<ValueType>,
			// because the as cast below yields null instead of throwing.
			List<ValueType> retValue = null;

			// A null data array makes the MemoryStream constructor throw ArgumentNullException
			// before any deserialization starts.
			using (MemoryStream stream = new MemoryStream(data))
			{
				// protobuf-net reads the whole stream as a single List<ValueType>, so each .bin
				// file must hold one serialized list of rows of exactly the requested row type.
				retValue = ProtoBuf.Meta.RuntimeTypeModel.Default.Deserialize(stream, null, typeof(List<ValueType>)) as List<ValueType>;
			}

			return retValue;
		}

		/// <summary>
		/// Converts a JSON object into a dictionary with typed keys. It is static and does not
		/// touch any of the loader's maps.
		/// </summary>
		public static Dictionary<KeyType, ValueType> LoadJson<KeyType, ValueType>(string json)
		{
			// The result compares keys with ValueEqualityComparer, so two keys count as equal
			// according to that comparer rather than the default one.
			Dictionary<KeyType, ValueType> result = new Dictionary<KeyType, ValueType>(new ValueEqualityComparer<KeyType>());

			// Checked once before the loop, so every key in the loop takes the same parsing path.
			bool enumFlag = typeof(KeyType).IsEnum;

			// The JSON is first read with plain string keys, because JSON property names are
			// always strings. Each name is converted to KeyType afterwards.
			Dictionary<string, ValueType> deserializeResult = JsonConvert.DeserializeObject<Dictionary<string, ValueType>>(json);
			foreach (KeyValuePair<string, ValueType> r in deserializeResult)
			{
				KeyType enumElement;
				if (enumFlag)
				{
					// Enum keys are parsed ignoring case. Enum.Parse also accepts a numeric string
					// and throws ArgumentException for a name the enum does not define.
					enumElement = (KeyType)Enum.Parse(typeof(KeyType), r.Key, true);
				}
				else
				{
					// Non-enum keys go through the type's TypeDescriptor converter with invariant
					// culture. When KeyType is int, the name "7" becomes 7; when it is double,
					// "1.5" becomes 1.5 whatever the machine's locale.
					enumElement = (KeyType)System.ComponentModel.TypeDescriptor.GetConverter(typeof(KeyType)).ConvertFromInvariantString(r.Key);
				}

				// Add throws if two JSON names convert to the same key, for example "7" and "07"
				// with int keys, or two names differing only in case with an enum.
				result.Add(enumElement, r.Value);
			}

			return result;
		}

		/// <summary>
		/// Checks the loaded tables for values the game cannot handle and throws
		/// ApplicationException with a message naming the table, the row key and the bad value.
		/// Initialize calls it last, and it can be called again later because it only reads the
		/// maps.
		/// </summary>
		public void DoCheck()
		{
			foreach (KeyValuePair<int, ConfBattleWaveMonsterInfo> item in m_BattleWaveMonsterInfoMap)
			{
				// Any StartLine other than 0, 1 or 2 fails. For example, a row with key 12 and
				// StartLine 3 throws with 12 and 3 in the message, and the first bad row found
				// stops the whole check.
				if (item.Value.StartLine != 0
					&& item.Value.StartLine != 1
					&& item.Value.StartLine != 2)
				{
					throw new ApplicationException(
					   string.Format("波次怪物数据表(BattleWaveMonsterInfo)检查失败：WaveMonsterInfoId={0}时的StartLine值={1}不合法，该值只能为0/1/2",
						item.Key.ToString(),
						item.Value.StartLine));
				}
			}

			foreach (KeyValuePair<int, ConfCommonAnimationInfo> item in m_CommonAnimationInfoMap)
			{
				// A row that has AnimationRes filled in must also have CommonAnimationName. Rows
				// with both fields empty, or with only the name set, pass.
				if (!string.IsNullOrEmpty(item.Value.AnimationRes) &&
					string.IsNullOrEmpty(item.Value.CommonAnimationName))
				{
					throw new ApplicationException(
						string.Format("通用动画信息表(CommonAnimationInfo)检查失败：CommonAnimationId={0}时，已经配置了AnimationRes，但没有配置CommonAnimationName",
						item.Key.ToString()));
				}
			}

			foreach (KeyValuePair<int, ConfBattleWaveInfo> kv in m_BattleWaveInfoMap)
			{
				// Each wave needs exactly three chance entries. Two or four entries throw, and so
				// does an empty list, with the actual count in the message.
				if (kv.Value.SkillBallChanceList.Count != 3)
				{
					string message = string.Format("波次信息表(ConfBattleWaveInfo)检查失败: BattleWaveId={0}时, SkillBallChanceList中有{1}个数据, 只能有3个数据", kv.Key.ToString(), kv.Value.SkillBallChanceList.Count.ToString());
					throw new ApplicationException(message);
				}
			}
		}

		/// <summary>
		/// 从配置文件中读取ActiveSkillInfo数据
		/// </summary>
		/// <param name="activeSkillId">主键</param>
		/// <returns>对应数据</returns>
		public ConfActiveSkillInfo GetActiveSkillInfo(int activeSkillId)
		{
			ConfActiveSkillInfo result;
			// Every single-row getter in this class uses this pattern: TryGetValue on the table's
			// map, returning the row or null when the key is absent. Callers must check for null;
			// no KeyNotFoundException reaches them.
			if (m_ActiveSkillInfoMap.TryGetValue(activeSkillId, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// 从配置文件中读取AvatarInfo数据
		/// </summary>
		/// <param name="avatarInfoId">主键</param>
		/// <returns>对应数据</returns>
		public ConfAvatarInfo GetAvatarInfo(int avatarInfoId)
		{
			ConfAvatarInfo result;
			if (m_AvatarInfoMap.TryGetValue(avatarInfoId, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// 从配置文件中读取BattleInfo数据
		/// </summary>
		/// <param name="battleId">主键</param>
		/// <returns>对应数据</returns>
		public ConfBattleInfo GetBattleInfo(int battleId)
		{
			ConfBattleInfo result;
			if (m_BattleInfoMap.TryGetValue(battleId, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// 从配置文件中读取BattleWaveInfo数据
		/// </summary>
		/// <param name="battleWaveId">主键</param>
		/// <returns>对应数据</returns>
		public ConfBattleWaveInfo GetBattleWaveInfo(int battleWaveId)
		{
			ConfBattleWaveInfo result;
			if (m_BattleWaveInfoMap.TryGetValue(battleWaveId, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// 从配置文件中读取BattleWaveMonsterInfo数据
		/// </summary>
		/// <param name="waveMonsterInfoId">主键</param>
		/// <returns>对应数据</returns>
		public ConfBattleWaveMonsterInfo GetBattleWaveMonsterInfo(int waveMonsterInfoId)
		{
			ConfBattleWaveMonsterInfo result;
			if (m_BattleWaveMonsterInfoMap.TryGetValue(waveMonsterInfoId, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// 从配置文件中读取BufInfo数据
		/// </summary>
		/// <param name="bufId">主键</param>
		/// <returns>对应数据</returns>
		public ConfBufInfo GetBufInfo(int bufId)
		{
			ConfBufInfo result;
			if (m_BufInfoMap.TryGetValue(bufId, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// 从配置文件中读取CardInfo数据
		/// </summary>
		/// <param name="CardId">主键</param>
		/// <returns>对应数据</returns>
		public ConfCardInfo GetCardInfo(int CardId)
		{
			ConfCardInfo result;
			if (m_CardInfoMap.TryGetValue(CardId, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// 从配置文件中读取CardPictureInfo数据
		/// </summary>
		/// <param name="cardPictureId">主键</param>
		/// <returns>对应数据</returns>
		public ConfCardPictureInfo GetCardPictureInfo(int cardPictureId)
		{
			ConfCardPictureInfo result;
			if (m_CardPictureInfoMap.TryGetValue(cardPictureId, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// 从配置文件中读取ProfessionType数据
		/// </summary>
		/// <param name="professionType">主键</param>
		/// <returns>对应数据</returns>
		public ConfCardProfessionInfo GetCardProfessionInfo(ProfessionType professionType)
		{
			ConfCardProfessionInfo result;
			// The enum argument is used directly as the key, matching the cast applied when the
			// table was loaded.
			if (m_CardProfessionInfoMap.TryGetValue(professionType, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// 从配置文件中读取CommonAnimationInfo数据
		/// </summary>
		/// <param name="commonAnimationId">主键</param>
		/// <returns>对应数据</returns>
		public ConfCommonAnimationInfo GetCommonAnimationInfo(int commonAnimationId)
		{
			ConfCommonAnimationInfo result;
			if (m_CommonAnimationInfoMap.TryGetValue(commonAnimationId, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// 从配置文件中读取ConfigableConst数据
		/// </summary>
		/// <param name="configableConstId">主键</param>
		/// <returns>对应数据</returns>
		public ConfConfigableConst GetConfigableConst(ConfigableConstId configableConstId)
		{
			ConfConfigableConst result;
			if (m_ConfigableConstMap.TryGetValue(configableConstId, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// 从配置文件中读取MainUIDialogInfo数据
		/// </summary>
		/// <param name="mainUIDialogId">主键</param>
		/// <returns>对应数据</returns>
		public ConfMainUIDialogInfo GetMainUIDialogInfo(int mainUIDialogId)
		{
			ConfMainUIDialogInfo result;
			if (m_MainUIDialogInfoMap.TryGetValue(mainUIDialogId, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// 从配置文件中读取MonsterInfo数据
		/// </summary>
		/// <param name="monsterId">主键</param>
		/// <returns>对应数据</returns>
		public ConfMonsterInfo GetMonsterInfo(int monsterId)
		{
			ConfMonsterInfo result;
			if (m_MonsterInfoMap.TryGetValue(monsterId, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// 从配置文件中读取PassiveSkillInfo数据
		/// </summary>
		/// <param name="passiveSkillId">主键</param>
		/// <returns>对应数据</returns>
		public ConfPassiveSkillInfo GetPassiveSkillInfo(int passiveSkillId)
		{
			ConfPassiveSkillInfo result;
			if (m_PassiveSkillInfoMap.TryGetValue(passiveSkillId, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// 从配置文件中读取PropertiesGrowsTemplate数据
		/// </summary>
		/// <param name="templateId">主键</param>
		/// <returns>对应数据</returns>
		public ConfPropertiesGrowsTemplate GetPropertiesGrowsTemplate(int templateId)
		{
			ConfPropertiesGrowsTemplate result;
			if (m_PropertiesGrowsTemplateMap.TryGetValue(templateId, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// 从配置文件中读取PveInstanceInfo数据
		/// </summary>
		/// <param name="instanceId">主键</param>
		/// <returns>对应数据</returns>
		public ConfPveInstanceInfo GetPveInstanceInfo(int instanceId)
		{
			ConfPveInstanceInfo result;
			if (m_PveInstanceInfoMap.TryGetValue(instanceId, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// 从配置文件中读取FlyObjectInfo数据
		/// </summary>
		/// <param name="flyObjectId">主键</param>
		/// <returns>对应数据</returns>
		public ConfFlyObjectInfo GetFlyObjectInfo(int flyObjectId)
		{
			ConfFlyObjectInfo result;
			if (m_FlyObjectInfo.TryGetValue(flyObjectId, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// 从配置文件中读取AIInfo数据
		/// </summary>
		/// <param name="aiId">主键</param>
		/// <returns>对应数据</returns>
		public ConfAIInfo GetAIInfo(int aiId)
		{
			ConfAIInfo result;
			if (m_AIInfoMap.TryGetValue(aiId, out result))
			{
				return result;
			}
			return null;
		}

		public ConfPveLevelListInfo GetPveLevelListInfo(int levelListId)
		{
			ConfPveLevelListInfo result;
			if (m_PveLevelListMap.TryGetValue(levelListId, out result))
			{
				return result;
			}
			return null;
		}

		public ConfPveLevelInfo GetPveLevelInfo(int levelId)
		{
			ConfPveLevelInfo result;
			if (m_PveLevelMap.TryGetValue(levelId, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// The level argument is itself the table key, so the level numbers in the file serve as
		/// row ids.
		/// </summary>
		public ConfPlayerLevelInfo GetPlayerLevelInfo(int level)
		{
			ConfPlayerLevelInfo result;
			if (m_PlayerLevelInfoMap.TryGetValue(level, out result))
			{
				return result;
			}
			return null;
		}

		public int GetMaxPlayerLevel()
		{
			// Returns the number of rows, not the highest key. It equals the highest level only
			// when the keys run from 1 to N without gaps; for example, keys 1 to 60 give 60.
			return m_PlayerLevelInfoMap.Count;
		}

		public ConfCardLevelInfo GetCardLevelInfo(int level)
		{
			ConfCardLevelInfo result;
			if (m_CardLevelInfoMap.TryGetValue(level, out result))
			{
				return result;
			}
			return null;
		}

		public ConfCardEvolutionLevelInfo GetCardEvolutionLevelInfo(int evolutionLevel)
		{
			ConfCardEvolutionLevelInfo result;
			if (m_CardEvolutionLevelInfoMap.TryGetValue(evolutionLevel, out result))
			{
				return result;
			}
			return null;
		}

		public ConfCardOverFlyLevelInfo GetCardOverFlyLevelInfo(int overFlyLevel)
		{
			ConfCardOverFlyLevelInfo result;
			if (m_CardOverFlyLevelInfo.TryGetValue(overFlyLevel, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// The card's star value is the key into the sell table, and a star with no row returns
		/// null.
		/// </summary>
		public ConfCardSellBasicInfo GetCardSellBasicInfo(int cardStar)
		{
			ConfCardSellBasicInfo result;
			if (m_CardSellBasicInfoMap.TryGetValue(cardStar, out result))
			{
				return result;
			}
			return null;
		}

		public ConfCardEvolutionCost GetCardEvolutionCost(int costId)
		{
			ConfCardEvolutionCost result;
			if (m_CardEvolutionCostMap.TryGetValue(costId, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// Reads the card evolution template map. GetNextXueweiInfo calls it and walks the returned
		/// template's XueWeiIdList.
		/// </summary>
		public ConfCardEvolutionTemplate GetCardEvoutionTemplate(int templateId)
		{
			ConfCardEvolutionTemplate result;
			if (m_CardEvolutionTemplateMap.TryGetValue(templateId, out result))
			{
				return result;
			}
			return null;
		}

		public ConfCardJinMaiChongXueInfo GetCardJinMaiChongXueInfo(int xueweiId)
		{
			ConfCardJinMaiChongXueInfo result;
			if (m_CardJinMaiChongXueInfoMap.TryGetValue(xueweiId, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// Returns every row whose key is less than or equal to xueweiId, in map enumeration order
		/// rather than sorted. For example, keys 101, 102 and 205 with xueweiId 150 give rows 101
		/// and 102, and an xueweiId below every key gives an empty list.
		/// </summary>
		public List<ConfCardJinMaiChongXueInfo> GetAllCardJinMaiChongXueInfo(int xueweiId)
		{
			List<ConfCardJinMaiChongXueInfo> result = new List<ConfCardJinMaiChongXueInfo>();
			foreach (KeyValuePair<int, ConfCardJinMaiChongXueInfo> item in m_CardJinMaiChongXueInfoMap)
			{
				if (item.Key <= xueweiId)
				{
					result.Add(item.Value);
				}
			}
			return result;
		}

		/// <summary>
		/// Looks up the given row first and returns null if it does not exist. Otherwise it scans
		/// the whole table for rows with the same CatalogId.
		/// </summary>
		public List<ConfCardJinMaiChongXueInfo> GetAllCardJinMaiChongInforByXueweiId(int xueweiId)
		{
			ConfCardJinMaiChongXueInfo confCardJinMaiChongXueInfo = GetCardJinMaiChongXueInfo(xueweiId);
			if (confCardJinMaiChongXueInfo == null)
			{
				return null;
			}
			List<ConfCardJinMaiChongXueInfo> result = new List<ConfCardJinMaiChongXueInfo>();
			foreach (KeyValuePair<int, ConfCardJinMaiChongXueInfo> item in m_CardJinMaiChongXueInfoMap)
			{
				// The starting row always matches its own CatalogId, so a non-null result holds at
				// least one row.
				if (confCardJinMaiChongXueInfo.CatalogId == item.Value.CatalogId)
				{
					result.Add(item.Value);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the loader's own map instance, not a copy, so any change a caller makes is seen
		/// by every later lookup.
		/// </summary>
		public Dictionary<int, ConfCardJinMaiChongXueInfo> GetCardJingMaiInfoMap()
		{
			return m_CardJinMaiChongXueInfoMap;
		}

		/// <summary>
		/// Collects the keys of every row whose JinMaiId equals that of the given row, or equals
		/// the fallback below.
		/// </summary>
		public List<int> GeJinMaiAllXueWeiId(int xueweiId)
		{
			List<int> rt = new List<int>();

			// The fallback JinMaiId 101 is used when xueweiId is zero or negative, and also when a
			// positive id has no row.
			int jinMaiType = 101;
			if (xueweiId > 0)
			{
				ConfCardJinMaiChongXueInfo cardJinMaiChongXueInfo = GetCardJinMaiChongXueInfo(xueweiId);
				if (cardJinMaiChongXueInfo != null)
				{
					jinMaiType = cardJinMaiChongXueInfo.JinMaiId;
				}
			}

			// Keys come back in map enumeration order, not sorted. The list is empty if no row
			// carries the chosen JinMaiId.
			foreach (KeyValuePair<int, ConfCardJinMaiChongXueInfo> kv in m_CardJinMaiChongXueInfoMap)
			{
				if (kv.Value.JinMaiId == jinMaiType)
					rt.Add(kv.Key);
			}

			return rt;
		}

		/// <summary>
		/// Walks a template's XueWeiIdList to find the entry after xueweiId. With the list [11, 12,
		/// 13], id 12 is at index 1 and yields row 13; 13 is last and yields null; an id not in the
		/// list, such as 0, yields row 11.
		/// </summary>
		public ConfCardJinMaiChongXueInfo GetNextXueweiInfo(int templeId, int xueweiId)
		{
			// The template is used without a null check, so an unknown templeId throws
			// NullReferenceException on the next line.
			ConfCardEvolutionTemplate confEvolutionTemplate = GetCardEvoutionTemplate(templeId);
			int xueweiIdNext = 0;
			int xueweiIdIndex = confEvolutionTemplate.XueWeiIdList.IndexOf(xueweiId);
			if (xueweiIdIndex == -1)
			{
				// An id not in the list starts again at the first entry. An empty list throws
				// ArgumentOutOfRangeException here.
				xueweiIdNext = confEvolutionTemplate.XueWeiIdList[0];
			}
			else
			{
				if (xueweiIdIndex == confEvolutionTemplate.XueWeiIdList.Count - 1)
				{
					return null;
				}
				xueweiIdNext = confEvolutionTemplate.XueWeiIdList[xueweiIdIndex + 1];
			}

			// The chosen next id may still have no row in the JinMaiChongXue table, in which case
			// this lookup returns null.
			return GetCardJinMaiChongXueInfo(xueweiIdNext);
		}

		public ConfYungongJuqiContentInfo GetYungongJuqiContent(int contentId)
		{
			ConfYungongJuqiContentInfo result = null;
			if (m_YungongJuqiContentInfoMap.TryGetValue(contentId, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// Builds a new list holding every content row. The list is new on each call, but the rows
		/// in it are the loader's own objects.
		/// </summary>
		public List<ConfYungongJuqiContentInfo> GetAllYungongJuqiContent()
		{
			List<ConfYungongJuqiContentInfo> result = new List<ConfYungongJuqiContentInfo>();
			foreach (KeyValuePair<int, ConfYungongJuqiContentInfo> item in m_YungongJuqiContentInfoMap)
			{
				result.Add(item.Value);
			}
			return result;
		}

		public ConfYungongJuqiStateInfo GetYungongJuqiStateInfo(int stateId)
		{
			ConfYungongJuqiStateInfo result = null;
			if (m_YungongJuqiStateInfoMap.TryGetValue(stateId, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// The int argument is compared directly with each row's IsNegative value; for example,
		/// passing 1 returns every row whose IsNegative is 1. The order follows map enumeration.
		/// </summary>
		public List<ConfYungongJuqiStateInfo> GetYungongJuqiStateInfoByTag(int isNegative)
		{
			List<ConfYungongJuqiStateInfo> result = new List<ConfYungongJuqiStateInfo>();
			foreach (KeyValuePair<int, ConfYungongJuqiStateInfo> item in m_YungongJuqiStateInfoMap)
			{
				if (item.Value.IsNegative == isNegative)
				{
					result.Add(item.Value);
				}
			}
			return result;
		}

		public ConfZhenqiSlotInfo GetZhenqiSlotInfo(int slotId)
		{
			ConfZhenqiSlotInfo result = null;
			if (m_ZhenqiSlotInfoMap.TryGetValue(slotId, out result))
			{
				return result;
			}
			return null;
		}

		public ConfItem GetItemInfo(int itemId)
		{
			ConfItem result;
			if (m_ItemMap.TryGetValue(itemId, out result))
			{
				return result;
			}
			return null;
		}

		public ConfStaticBox GetStaticBoxInfo(int sBoxId)
		{
			ConfStaticBox result;
			if (m_StaticBoxMap.TryGetValue(sBoxId, out result))
			{
				return result;
			}
			return null;
		}

		public ConfMultiSelectBox GetMultiSelectBoxInfo(int sBoxId)
		{
			ConfMultiSelectBox result;
			if (m_MultiSelectBoxMap.TryGetValue(sBoxId, out result))
			{
				return result;
			}
			return null;
		}

		public ConfVIPRandomBoxInfo GetVIPRandomBoxInfo(int vipBoxId)
		{
			ConfVIPRandomBoxInfo result;
			if (m_VIPRandomBoxInfoMap.TryGetValue(vipBoxId, out result))
			{
				return result;
			}
			return null;
		}

		public ConfRandomBox GetRandomBoxInfo(int rBoxId)
		{
			ConfRandomBox result;
			if (m_RandomBoxMap.TryGetValue(rBoxId, out result))
			{
				return result;
			}
			return null;
		}

		public ConfArenaNPCInfo GetArenaNpcInfo(int rank)
		{
			return null;
		}

		public ConfNPCTemplate GetNpcTemplate(int templateId)
		{
			ConfNPCTemplate result;
			if (m_NPCTemplateMap.TryGetValue(templateId, out result))
			{
				return result;
			}
			return null;
		}

		public ConfNPCEquipTemplate GetNpcEquipTemplate(int templateId)
		{
			ConfNPCEquipTemplate result;
			if (m_NPCEquipTemplateMap.TryGetValue(templateId, out result))
			{
				return result;
			}
			return null;
		}

		public ConfNPCKongfuTemplate GetNpcKongfuTemplate(int templateId)
		{
			ConfNPCKongfuTemplate result;
			if (m_NPCKongfuTemplateMap.TryGetValue(templateId, out result))
			{
				return result;
			}
			return null;
		}

		public ConfArenaReward GetArenaReward(int rank)
		{
			return null;
		}

		public ConfArenaShop GetArenaShopItem(int shopItemId)
		{
			ConfArenaShop result;
			if (m_ArenaShopMap.TryGetValue(shopItemId, out result))
			{
				return result;
			}
			return null;
		}

		public ConfArenaHighestRankReward GetArenaHighestRankReward(int arenaRank)
		{
			return null;
		}

		/// <summary>
		/// Exposes the shop map itself, so callers iterate and modify the same instance the loader
		/// reads.
		/// </summary>
		public Dictionary<int, ConfArenaShop> GetArenaShopMap()
		{
			return m_ArenaShopMap;
		}

		public ConfVIPPrivilege GetVIPPrivilege(int vipLevel)
		{
			ConfVIPPrivilege result;
			if (m_VIPPrivilegeMap.TryGetValue(vipLevel, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// Returns the loader's own VIP privilege map. GetMaxVipLevel scans this same instance.
		/// </summary>
		public Dictionary<int, ConfVIPPrivilege> GetVIPPrivilegeMap()
		{
			return m_VIPPrivilegeMap;
		}

		public ConfCardInfo GetRandomCardByCondition(int subStar, ProfessionType profType, List<int> excludeCardId, System.Random rd)
		{
			return null;
		}

		public ConfEquip GetEquipInfo(int equipId)
		{
			ConfEquip result;
			if (m_EquipMap.TryGetValue(equipId, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// The enhance level is the key, so each level needs its own cost row, and a missing level
		/// returns null.
		/// </summary>
		public ConfEquipEnhanceCost GetEquipEnhanceCost(int enhanceLevel)
		{
			ConfEquipEnhanceCost result;
			if (m_EquipEnhanceCostMap.TryGetValue(enhanceLevel, out result))
			{
				return result;
			}
			return null;
		}

		public ConfEquipReformTemplate GetEquipReformTemplate(int templateId)
		{
			ConfEquipReformTemplate result;
			if (m_EquipReformTemplateMap.TryGetValue(templateId, out result))
			{
				return result;
			}
			return null;
		}

		public ConfAdvancedEquipReformPropertyInfo GetAdvancedEquipReformPropertyInfo(EquipReformPropertyId propertyId)
		{
			ConfAdvancedEquipReformPropertyInfo result;
			if (m_AdvancedEquipReformPropertyInfoMap.TryGetValue(propertyId, out result))
			{
				return result;
			}
			return null;
		}

		public ConfNormalEquipReformPropertyInfo GetNormalEquipReformPropertyInfo(EquipReformPropertyId propertyId)
		{
			ConfNormalEquipReformPropertyInfo result;
			if (m_NormalEquipReformPropertyInfoMap.TryGetValue(propertyId, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// The slot index is used directly as the key, with no offset applied, so the file's keys
		/// must use the same numbering as callers.
		/// </summary>
		public ConfBattleTeamSlotUnlock GetBattleTeamSlotUnlock(int index)
		{
			ConfBattleTeamSlotUnlock result;
			if (m_BattleTeamSlotUnlockMap.TryGetValue(index, out result))
			{
				return result;
			}
			return null;
		}

		public ConfAccompanyEquipKongfuUnlock GetAccompanyEquipKongfuUnlock(int index)
		{
			ConfAccompanyEquipKongfuUnlock result;
			if (m_AccompanyEquipKongfuUnlockMap.TryGetValue(index, out result))
			{
				return result;
			}
			return null;
		}

		public ConfKongfu GetKongfuInfo(int kongfuId)
		{
			ConfKongfu result;
			if (m_KongfuMap.TryGetValue(kongfuId, out result))
			{
				return result;
			}
			return null;
		}

		public ConfKongfu GetRandomKongfuBySubType(System.Random rd, KongfuSubType subType)
		{
			return null;
		}

		public ConfKongfu GetRandomKongfuByStar(System.Random rd, byte star, List<int> excludeKongfuList)
		{
			return null;
		}

		public ConfKongfuEnhanceTemplate GetKongfuEnhanceTemplate(int templateId)
		{
			ConfKongfuEnhanceTemplate result;
			if (m_KongfuEnhanceTemplateMap.TryGetValue(templateId, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// Looks up the experience for a level and star. ExpList is indexed by star minus one, so
		/// with ExpList [100, 200, 300], star 2 returns 200.
		/// </summary>
		public uint GetKongfuLevelUpExp(int level, byte star)
		{
			ConfKongfuLevelInfo result;
			// The guard rejects a missing level, a null row, star 0, and any star above the list
			// length, such as star 4 on a three-entry list.
			if (m_KongfuLevelInfoMap.TryGetValue(level, out result) && result != null && result.ExpList.Count >= star && star >= 1)
			{
				return result.ExpList[star - 1];
			}
			// The fallback int.MaxValue converts to the uint 2147483647, a very large requirement
			// rather than 0.
			return int.MaxValue;
		}

		public ConfKongfuReformCost GetKongfuReformCost(int costId)
		{
			ConfKongfuReformCost result;
			if (m_KongfuReformCostMap.TryGetValue(costId, out result))
			{
				return result;
			}
			return null;
		}

		public ConfKongfuReformTemplate GetKongfuReformTemplate(int templateId)
		{
			ConfKongfuReformTemplate result;
			if (m_KongfuReformTemplateMap.TryGetValue(templateId, out result))
			{
				return result;
			}
			return null;
		}

		public ConfArenaFightStaticReward GetArenaFightStaticReward(int level)
		{
			ConfArenaFightStaticReward result;
			if (m_ArenaFightStaticRewardMap.TryGetValue(level, out result))
			{
				return result;
			}
			return null;
		}

		public ConfPVPRandomDropLevelBase GetPVPRandomDrop(int level, System.Random rand)
		{
			return null;
		}

		public ConfTimeRewardDropInfo GetTimeRewardDropInfo(System.Random rand)
		{
			return null;
		}

		public ConfKongfuFightStaticReward GetKongfuFightStaticReward(int level)
		{
			ConfKongfuFightStaticReward result;
			if (m_KongfuFightStaticRewardMap.TryGetValue(level, out result))
			{
				return result;
			}
			return null;
		}

		public ConfMysteryShop GetMysteryShopItem(int shopItemId)
		{
			ConfMysteryShop result;
			if (m_MysteryShopMap.TryGetValue(shopItemId, out result))
			{
				return result;
			}
			return null;
		}

		public ConfGuildShop GetGuildShopItem(int shopItemId)
		{
			ConfGuildShop result;
			if (m_GuildShopMap.TryGetValue(shopItemId, out result))
			{
				return result;
			}
			return null;
		}

		public ConfGuildLevelInfo GetGuildLevelInfo(int lv)
		{
			ConfGuildLevelInfo result;
			if (m_GuildLevelInfoMap.TryGetValue(lv, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// Scans the whole table for the first row whose KongfuStar and Num both match, because the
		/// table is keyed by its own id rather than by this pair. Returns null when no row matches.
		/// </summary>
		public ConfGuildPrayPointMultiInfo GetGuildPrayPointMultiInfo(byte kongfuStar, int num)
		{
			foreach (KeyValuePair<int, ConfGuildPrayPointMultiInfo> item in m_GuildPrayPointMultiInfoMap)
			{
				if (item.Value.KongfuStar == kongfuStar && item.Value.Num == num)
				{
					return item.Value;
				}
			}
			return null;
		}

		public ConfGuildInstanceLevelListInfo GetGuildInstanceLevelListInfo(int levelListId)
		{
			ConfGuildInstanceLevelListInfo result;
			if (m_GuildInstanceLevelListInfoMap.TryGetValue(levelListId, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// Uses the purchase count directly as the key, so each count needs its own row.
		/// </summary>
		public ConfGameMoneySupplement GetGameMoneySupplement(int buyCount)
		{
			ConfGameMoneySupplement result;
			if (m_GameMoneySupplementMap.TryGetValue(buyCount, out result))
			{
				return result;
			}
			return null;
		}

		public ConfMysteryBussinessman GetMysteryMysteryBussinessmanItem(int shopItemId)
		{
			ConfMysteryBussinessman result;
			if (m_MysteryBussinessmanMap.TryGetValue(shopItemId, out result))
			{
				return result;
			}
			return null;
		}

		public IEnumerable<KeyValuePair<int, ConfMysteryBussinessman>> GetMysteryMysteryBussinessmanMap()
		{
			return m_MysteryBussinessmanMap;
		}

		public ConfVIPProfitInfo GetVIPProfitInfoByTime(DateTime now)
		{
			return null;
		}

		public ConfVIPProfitInfo GetVIPProfitInfoById(int activeId)
		{
			return null;
		}

		public ConfVIPProfitRewardTemplate GetConfVIPProfitRewardTemplate(int id)
		{
			return null;
		}

		public ConfDiscountMallInfo GetDiscountMallInfoByTime(DateTime now)
		{
			return null;
		}

		public ConfDiscountMallItemListTemplate GetConfDiscountMallItemListTemplate(int id)
		{
			return null;
		}

		public ConfLoginGiftInfo GetLoginGiftInfoByTime(DateTime now)
		{
			return null;
		}

		public ConfMallItem GetMallItemById(int mallItemId)
		{
			return null;
		}

		public ConfGuildPrayRandomRewardInfo GetGuildPrayRandomRewardInfo(int prayPoint)
		{
			return null;
		}

		public ConfGuildPrayRankRewardInfo GetGuildPrayRankRewardInfo(int rank)
		{
			return null;
		}

		public ConfGuildInstancePassRewardInfo GetGuildInstancePassRewardInfo(System.Random rand, int level)
		{
			return null;
		}

		public ConfActiveInstanceInfo GetActiveInstanceInfo(int instanceId)
		{
			ConfActiveInstanceInfo result;
			if (m_ActiveInstanceInfoMap.TryGetValue(instanceId, out result))
			{
				return result;
			}
			return null;
		}

		public ConfPropertiesNameInfo GetPropertiesNameInfo(PropertiesId id)
		{
			ConfPropertiesNameInfo result;
			if (m_PropertiesNameMap.TryGetValue(id, out result))
			{
				return result;
			}
			return null;
		}

		public List<KeyValuePair<int, ConfActiveInstanceBonus>> GetActiveInstanceBonus(DateTime now)
		{
			return null;
		}

		public ConfMallRecharge GetMallRechargeInfo(int rechargeId)
		{
			ConfMallRecharge result;
			if (m_MallRechargeMap.TryGetValue(rechargeId, out result))
			{
				return result;
			}
			return null;
		}

		public ConfP8MallRecharge GetP8MallRechargeInfo(int rechargeId)
		{
			return null;
		}

		/// <summary>
		/// Returns the recharge map itself as an enumeration of key and row pairs; no copy is made.
		/// </summary>
		public IEnumerable<KeyValuePair<int, ConfMallRecharge>> GetMallRechargeMap()
		{
			return m_MallRechargeMap;
		}

		public IEnumerable<KeyValuePair<int, ConfFirstRechargeGiftBox>> GetFirstRechargeGfitBoxMap()
		{
			return m_FirstRechargeGiftBoxMap;
		}

		public IEnumerable<KeyValuePair<int, ConfSignInInfo>> GetSignInInfoMap()
		{
			return m_SignInInfoMap;
		}

		/// <summary>
		/// The day number is the key, and a day with no row returns null.
		/// </summary>
		public ConfSignInInfo GetSignInInfo(int day)
		{
			ConfSignInInfo result;
			if (m_SignInInfoMap.TryGetValue(day, out result))
			{
				return result;
			}
			return null;
		}

		public ConfDailyTaskInfo GetDailyTaskInfo(DailyTaskType taskType)
		{
			ConfDailyTaskInfo result;
			// The DailyTaskType value is converted to int because the map is keyed by the row's
			// integer key.
			if (m_DailyTaskInfoMap.TryGetValue((int)taskType, out result))
			{
				return result;
			}
			return null;
		}

		public IEnumerable<KeyValuePair<int, ConfDailyTaskInfo>> GetDailyTaskInfoMap()
		{
			return m_DailyTaskInfoMap;
		}

		public ConfDailyTaskBonusBox GetDailyTaskBonusBox(int boxIndex)
		{
			ConfDailyTaskBonusBox result;
			if (m_DailyTaskBonusBoxMap.TryGetValue(boxIndex, out result))
			{
				return result;
			}
			return null;
		}

		public ConfJuxianzhuangInstanceInfo GetJuxianzhuangInstanceInfo(int instanceId)
		{
			ConfJuxianzhuangInstanceInfo result;
			if (m_JuxianzhuangInstanceInfoMap.TryGetValue(instanceId, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// Always returns a row: either the stored entry, or a new row with StringIntId 0, StringId
		/// "0" and the given default value, so callers never get null. The fallback is a new object
		/// on each call and is not added to the map.
		/// </summary>
		public ConfStringTable GetStringTableInfo(string id, string defaultValue = "")
		{
			ConfStringTable result;
			// Dictionary string keys use the default ordinal comparison, so case matters: "Title"
			// and "title" are different ids.
			if (m_StringTablesMap.TryGetValue(id, out result))
			{
				return result;
			}
			return new ConfStringTable { StringIntId = 0, StringId = "0", Value = defaultValue };
		}

		public ConfTreasureHuntInfo GetTreasureHuntInfoByRand(System.Random rand, int viplevel)
		{
			return null;
		}

		public ConfTreasureHuntInfo GetTreasureHuntInfoById(int id)
		{
			ConfTreasureHuntInfo result;
			if (m_TreasureHuntInfoMap.TryGetValue(id, out result))
			{
				return result;
			}
			return null;
		}

		public ConfTreasureHuntCheckerboardInfo GetTreasureHuntCheckerboardInfoById(int id)
		{
			ConfTreasureHuntCheckerboardInfo result;
			if (m_TreasureHuntCheckerboardInfoMap.TryGetValue(id, out result))
			{
				return result;
			}
			return null;
		}

		public ConfTreasureHuntMapCircleInfo GetTreasureHuntMapCircleInfoById(int id)
		{
			ConfTreasureHuntMapCircleInfo result;
			if (m_TreasureHuntMapCircleInfoMap.TryGetValue(id, out result))
			{
				return result;
			}
			return null;
		}

		public ConfTreasureHuntMapCircleGroupInfo GetTreasureHuntMapCircleGroupInfoById(int id)
		{
			ConfTreasureHuntMapCircleGroupInfo result;
			if (m_TreasureHuntMapCircleGroupInfoMap.TryGetValue(id, out result))
			{
				return result;
			}
			return null;
		}

		public ConfTreasureHuntTimeInfo GetTreasureHuntTimeInfoByTime(DateTime now)
		{
			return null;
		}
        //根据类型和Id获取对应的排序Id
        public int GetSortIdByItemInfo(ItemType type,int id)
        {
            // Returns the SortId of the first checkerboard row whose ItemType and ItemId both
            // match, scanning the whole table. It returns 0 when nothing matches, which looks the
            // same as a row whose SortId is 0.
            foreach (KeyValuePair<int,ConfTreasureHuntCheckerboardInfo> kv in m_TreasureHuntCheckerboardInfoMap)
            {
                if (kv.Value.ItemType == type && kv.Value.ItemId == id)
                {
                    return kv.Value.SortId;
                }
            }
            return 0;
        }

        //战力礼包
        public ConfPlayerFightPowerGift GetFightPowerGiftByIndex(int index)
        {
            ConfPlayerFightPowerGift outInfo;
            if (m_PlayerFightPowerGiftMap.TryGetValue(index, out outInfo))
            {
                return outInfo;
            }
            return null;
        }

        /// <summary>
        /// Returns the loader's own map, so edits by a caller change what GetFightPowerGiftByIndex
        /// returns.
        /// </summary>
        public Dictionary<int,ConfPlayerFightPowerGift> GetFightPowerGiftMap()
        {
            return m_PlayerFightPowerGiftMap;
        }

        public ConfSFExpressTaskInfo GetSFExpressTaskInfo(int id)
        {
            ConfSFExpressTaskInfo outInfo;
            if (m_SFExpressTaskInfoMap.TryGetValue(id, out outInfo))
            {
                return outInfo;
            }
            return null;
        }

		//卡牌升星表
		public ConfCardSubStartInfo GetCardSubStartInfo(int substar)
		{
			ConfCardSubStartInfo outInfo;
			if (m_CardSubStartInfoMap.TryGetValue(substar, out outInfo))
			{
				return outInfo;
			}
			return null;
		}

		/// <summary>
		/// Concatenates one random first, middle and last name. C# string concatenation treats a
		/// null part as empty, so an empty list leaves its part out, and three empty lists give an
		/// empty string.
		/// </summary>
		public string GetRandomName()
		{
			return GetListRandomItem(m_playerRandomNameInfoMap_FirstName)
				   + GetListRandomItem(m_playerRandomNameInfoMap_MiddleName)
				   + GetListRandomItem(m_playerRandomNameInfoMap_LastName);
		}

		/// <summary>
		/// Returns null for an empty list, otherwise an entry chosen uniformly at random.
		/// </summary>
		private string GetListRandomItem(List<string> mList)
		{
			if (mList.Count == 0)
			{
				return null;
			}
			// Unity's integer Random.Range excludes the upper bound, so the index runs from 0 to
			// Count minus 1; for example, Count 5 gives 0 to 4.
			int index = UnityEngine.Random.Range(0, mList.Count);
			return mList[index];
		}

		public Dictionary<int, ConfCardInfo> GetCardInfoMap()
		{
			return m_CardInfoMap;
		}

		public Dictionary<int, ConfKongfu> GetKongfuMap()
		{
			return m_KongfuMap;
		}

		public Dictionary<int, ConfEquip> GetEquipMap()
		{
			return m_EquipMap;
		}

		public ConfDaoChangActivityInfo GetDaoChangActivityInfo(int id)
		{
			ConfDaoChangActivityInfo result;
			if (m_DaoChangActivityInfoMap.TryGetValue(id, out result))
			{
				return result;
			}
			return null;
		}

		public IEnumerable<KeyValuePair<int, ConfDaoChangActivityInfo>> GetDaoChangActivityMap()
		{
			return m_DaoChangActivityInfoMap;
		}

		public ConfDaoChangRewardDetailData GetDaoChangRewardDetailData(int id)
		{
			ConfDaoChangRewardDetailData result;
			if (m_DaoChangRewardDetailDataMap.TryGetValue(id, out result))
			{
				return result;
			}
			return null;
		}

		public ConfDaoChangSuperBuffInfo GetDaoChangSuperBuffInfo(int id)
		{
			ConfDaoChangSuperBuffInfo result;
			if (m_DaoChangSuperBuffInfoMap.TryGetValue(id, out result))
			{
				return result;
			}
			return null;
		}

		public ConfDaoChangActivityGroupInfo GetDaoChangActivityGroupInfo(int id)
		{
			ConfDaoChangActivityGroupInfo result;
			if (m_DaoChangActivityGroupInfoMap.TryGetValue(id, out result))
			{
				return result;
			}
			return null;
		}

		public IEnumerable<KeyValuePair<int, ConfDaoChangActivityGroupInfo>> GetDaoChangActivityGroupInfoMap()
		{
			return m_DaoChangActivityGroupInfoMap;
		}

		public ConfDaoChangActivityTimeInfo GetDaoChangActivityTimeInfo()
		{
			// Always reads the row with key 1. Unlike the TryGetValue getters, the indexer throws
			// KeyNotFoundException if the table has no such row.
			return m_DaoChangActivityTimeInfoMap[1];
		}

		public ConfDaoChangActivityOpenTime GetDaoChangActivityOpenTime(int realmId)
		{
			return null;
		}

		#region private function

		/// <summary>
		/// 加载路径, 该路径由外部传入
		/// </summary>
		private string LoadPath
		{
			// Set only by the constructor. Initialize combines every table file name with this
			// directory.
			get;
			set;
		}


		public int MaxVIPLevel
		{
			// Cache for GetMaxVipLevel. It starts at 0, and only that method sets it.
			get;
			private set;
		}

        #endregion


        /// <summary>
        /// Returns the first story row whose BattleId equals the level id and whose trigger type
        /// matches. If several rows match, map enumeration order decides which one is returned;
        /// null means none matched.
        /// </summary>
        public ConfBattleStory GetBattleStoryWithLevelIdAndStoryType(int _levelId, StoryTriggerType _type)
		{
			foreach (KeyValuePair<int, ConfBattleStory> confInfo in m_BattleStoryMap)
			{
				if (confInfo.Value.BattleId == _levelId && confInfo.Value.StoryTrigerType == _type)
				{
					return confInfo.Value;
				}
			}

			return null;
		}

		/// <summary>
		/// Collects consecutive storyboard rows starting at _startId. The start row is always
		/// added; then, while the current row's StoryEndFlag is true, the next key up is added. For
		/// example, start 10 with flags true, true, false on rows 10, 11 and 12 yields those three
		/// rows.
		/// </summary>
		public List<ConfStoryBoard> GetStoryBoardListWithStartId(int _startId)
		{
			List<ConfStoryBoard> confList = new List<ConfStoryBoard>();

			// Checking the start key first means a missing start id gives an empty list instead of
			// an exception.
			if (m_StoryBoardMap.ContainsKey(_startId))
			{
				ConfStoryBoard conf = m_StoryBoardMap[_startId];
				confList.Add(conf);
				while (conf.StoryEndFlag)
				{
					// The next id is read with the indexer, so if a flagged row's following key is
					// missing, this throws KeyNotFoundException instead of stopping the list.
					conf = m_StoryBoardMap[++_startId];
					confList.Add(conf);
				}
			}
			else
			{
				// An unknown start id only logs an error; the caller still gets the empty list.
				Debug.LogError("StoryBoard Id not found");
			}

			return confList;
		}

		public ConfSoundPathTable GetSoundPathWithId(string _id)
		{
			if (m_SoundPathMap.ContainsKey(_id))
			{
				return m_SoundPathMap[_id];
			}
			return null;
		}

		public IEnumerable<KeyValuePair<int, ConfUserGuideData>> GetUserGuideDataDict()
		{
			return m_userGuideDataMap;
		}

		public ConfUserGuideData GetUserGuideById(int userGuideId)
		{
			ConfUserGuideData outConf;
			if (m_userGuideDataMap.TryGetValue(userGuideId, out outConf))
			{
				return outConf;
			}
			return null;
		}

		public IEnumerable<KeyValuePair<int, ConfPlayerLevelProfit>> GetAllPlayerLevelProfitInfo()
		{
			return m_PlayerLevelProfitMap;
		}

		public ConfPlayerLevelProfit GetPlayerLevelProfitInfoByIndex(int index)
		{
			ConfPlayerLevelProfit outInfo;
			if (m_PlayerLevelProfitMap.TryGetValue(index, out outInfo))
			{
				return outInfo;
			}
			return null;
		}

		//冒险相关
		public ConfCardLinkInfo GetCardLinkInfo(int id)
		{
			ConfCardLinkInfo outInfo;
			if (m_CardLinkInfoMap.TryGetValue(id, out outInfo))
			{
				return outInfo;
			}
			return null;
		}

		public ConfAdventrueEventInfo GetAdventrueEventInfo(int id)
		{
			ConfAdventrueEventInfo outInfo;
			if (m_AdventrueEventInfoMap.TryGetValue(id, out outInfo))
			{
				return outInfo;
			}
			return null;
		}

		public ConfAdventrueHonourBufInfo GetAdventrueHonourBufInfo(int id)
		{
			ConfAdventrueHonourBufInfo outInfo;
			if (m_AdventrueHonourBufInfoMap.TryGetValue(id, out outInfo))
			{
				return outInfo;
			}
			return null;
		}

		public ConfAdventrueLevelInfo GetAdventrueLevelInfo(int level)
		{
			ConfAdventrueLevelInfo outInfo;
			if (m_AdventrueLevelInfoMap.TryGetValue(level, out outInfo))
			{
				return outInfo;
			}
			return null;
		}

		public ConfAdventrueRoadInfo GetAdventrueRoadInfo(int type)
		{
			return null;
		}

		/// <summary>
		/// Validates a name one UTF-16 code unit at a time against the bitmap loaded from the mask
		/// file. A character passes only if its bit is set, and the first failing character returns
		/// false; an empty string returns true.
		/// </summary>
		public bool NameCharacterValidCheck(string strCharacter)
		{
			for (ushort charIndex = 0; charIndex < strCharacter.Length; charIndex++)
			{
				// Character code c maps to byte c/8 and bit c%8; for example, 'A' (65) checks bit
				// 1 of byte 8. A code past the end of the loaded buffer throws
				// IndexOutOfRangeException.
				int byte_index = strCharacter[charIndex] / 8;
				int bit_model = strCharacter[charIndex] % 8;
				// A zero bit means the character is disallowed. The mask is 1 shifted left by the
				// bit position, so bit 0 is the byte's lowest bit.
				if ((m_arNameFilterBuf[byte_index] & (1 << bit_model)) == 0)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Masks every configured word found in the text. Each word is first checked with a
		/// lowercase Contains, then replaced with Regex.Replace, which treats the word as a regular
		/// expression pattern and ignores case.
		/// </summary>
		public string CheckAndReplaceMaskWordInfo(string info)
		{
			foreach (KeyValuePair<int, ConfMaskWordInfo> item in m_MaskWordInfoMap)
			{
				if (info.ToLower().Contains(item.Value.Name.ToLower()))
				{
					// Each whole match becomes a single "*" whatever its length; for example,
					// "Hello" with the word "ell" becomes "H*o". Words are applied in map order,
					// so a later word is matched against text already masked by earlier ones.
					info = System.Text.RegularExpressions.Regex.Replace(info, item.Value.Name, "*", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
				}
			}

			return info;
		}

        public ConfProfessionSkillBall GetProfessionSkillBall(ProfessionType profession)
        {
            ConfProfessionSkillBall outInfo;
            if (m_ProfessionSkillBallMap.TryGetValue(profession, out outInfo))
            {
                return outInfo;
            }
            return null;
        }

		public IEnumerable<KeyValuePair<int, ConfPveInstanceInfo>> GetPveInstanceInfoMap()
		{
			return m_PveInstanceInfoMap;
		}

        public Dictionary<int, ConfKongfuRobNPCInfo> GetKongfuRobNpcInfoMap()
        {
            return null;
        }

        public Dictionary<int, ConfArenaReward> GetArenaRewardMap()
        {
            return m_ArenaRewardMap;
        }

        public ConfGachaInfo GetGachaInfo(int gachaType)
        {
            ConfGachaInfo outInfo;
            if (m_GachaInfoMap.TryGetValue(gachaType, out outInfo))
            {
                return outInfo;
            }
            return null;
        }

        public ConfRechargeActiveInfo GetRechargeActiveInfoByTime(DateTime now)
        {
            return null;
        }

        public ConfRechargeActiveInfo GetRechargeActiveInfoById(int activeId)
        {
            return null;
        }

        public ConfShortTermRechargeActiveInfo GetShortTermRechargeActiveInfoByTime(DateTime now)
        {
            return null;
        }

        public ConfShortTermRechargeActiveInfo GetShortTermRechargeActiveInfoById(int activeId)
        {
            return null;
        }

        public ConfRechargeActiveRewardInfo GetRechargeActiveRewardInfo(int id)
        {
            return null;
        }

        public ConfRechargeActiveRewardTemplate GetConfRechargeActiveRewardTemplate(int id)
        {
            return null;
        }

        public ConfDailyRechargeActiveInfo GetDailyRechargeActiveInfoByTime(DateTime now)
        {
            return null;
        }

        public ConfDailyRechargeActiveInfo GetDailyRechargeActiveInfoById(int activeId)
        {
            return null;
        }

        public ConfConsumeActiveInfo GetConsumeActiveInfoByTime(DateTime now)
        {
            return null;
        }

        public ConfConsumeActiveInfo GetConsumeActiveInfoById(int activeId)
        {
            return null;
        }

        public ConfMailInfo GetMailInfo(int configId)
        {
            ConfMailInfo outInfo;
            if (m_MailInfoMap.TryGetValue(configId, out outInfo))
            {
                return outInfo;
            }
            return null;
        }

        public ConfStrengthEnergySupplement GetStrengthEnergySupplement(int buyCount)
        {
            ConfStrengthEnergySupplement outInfo;
            if (m_StrengthEnergySupplement.TryGetValue(buyCount, out outInfo))
            {
                return outInfo;
            }
            return null;
        }

        public ConfMainSceneUIFunctionLevelRequirement GetMainSceneUIFunctionLevelRequirement(UIFunctionType functionType)
        {
            ConfMainSceneUIFunctionLevelRequirement outInfo;
            if (m_MainSceneUIFunctionLevelRequirementMap.TryGetValue(functionType, out outInfo))
            {
                return outInfo;
            }
            return null;
        }

        public IEnumerable<KeyValuePair<UIFunctionType, ConfMainSceneUIFunctionLevelRequirement>> GetMainSceneUIFunctionLevelRequirementMap()
        {
            return m_MainSceneUIFunctionLevelRequirementMap;
        }

        public ConfSystemAnnouncement GetSystemAnnouncement(int id)
        {
            ConfSystemAnnouncement outInfo;
            if (m_SystemAnnouncementMap.TryGetValue(id, out outInfo))
            {
                return outInfo;
            }
            return null;
        }

        /// <summary>
        /// Picks one random announcement of type OnlyClient. The contents of all matching rows are
        /// gathered first, then one is chosen.
        /// </summary>
        public string GetClientOnlySystemAnnouncement()
        {
            List<string> allClientOnlyInfo = new List<string>();
            foreach (var item in m_SystemAnnouncementMap)
            {
                if (item.Value.Type == AnnouncementType.OnlyClient)
                {
                    allClientOnlyInfo.Add(item.Value.Content);
                }
            }

            // The index is drawn before the count check. With no matching rows the drawn index is
            // not used, and an empty string is returned instead.
            int index = UnityEngine.Random.Range(0, allClientOnlyInfo.Count);
            if (allClientOnlyInfo.Count > 0)
            {
                return allClientOnlyInfo[index];
            }

            return string.Empty;
        }

        public ConfTimeLimitedGachaInfo GetCurrentTimeLimitedGachaInfo(int activeId)
        {
            return null;
        }

        public ConfTimeLimitedGachaInfo GetNextTimeLimitedGachaInfo(int realmId, int activeId)
        {
            return null;
        }

        public ConfTimeLimitedCircleInfo GetTimeLimitedCircleInfo(int realmId)
        {
            return null;
        }

        public ConfTimeLimitedGachaReward GetTimeLimitedGachaReward(int rank, int configId)
        {
            return null;
        }

        public IEnumerable<KeyValuePair<int, ConfTimeLimitedGachaReward>> GetAllTimeLimitedGachaRewardInfo()
        {
            return null;
        }

        /// <summary>
        /// Filters the kongfu table by comparing IsFragmentKeepExsit with the argument; for
        /// example, passing false returns every row whose flag is false.
        /// </summary>
        public List<ConfKongfu> GetKeepExistKongfuList(bool isAlwaysExist)
        {
            List<ConfKongfu> result = new List<ConfKongfu>();
            foreach (var item in m_KongfuMap)
            {
                if (item.Value.IsFragmentKeepExsit == isAlwaysExist)
                {
                    result.Add(item.Value);
                }
            }
            return result;
        }

		/// <summary>
		/// Finds and caches the VIPLevel of the first row, in map enumeration order, whose
		/// LevelUpRechargeNum is 0.
		/// </summary>
		public int GetMaxVipLevel()
		{
			// A cached value of 0 counts as not yet computed. If no row qualifies, or the
			// qualifying level is itself 0, the scan repeats on every call and 0 is returned.
			if (MaxVIPLevel == 0)
			{
				foreach (var item in m_VIPPrivilegeMap)
				{
					if (item.Value.LevelUpRechargeNum == 0)
					{
						MaxVIPLevel = item.Value.VIPLevel;
						// Stops at the first qualifying row. If several rows have
						// LevelUpRechargeNum 0, enumeration order decides which level is cached.
						break;
					}
				}
			}

			return MaxVIPLevel;
		}
        
    }
}
