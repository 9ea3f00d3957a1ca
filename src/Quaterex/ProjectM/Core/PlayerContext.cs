/*
 * Receives decoded server messages through the IClientEventHandler callback and routes each one,
 * by its numeric id, to a dedicated handler on this partial class; it also keeps the client's view
 * of time-based state moving between messages. OnMessage logs the type of any non-null message,
 * casts it with `as` to the type that matches the id and calls the matching handler. Ids it does
 * not list are only logged as errors. InitlizeForGameStart fills several lookup tables before play
 * begins. Tick is polled repeatedly and, at most once per second, recomputes CurrentServerTime,
 * then uses it to refill counters and advance timers. CheckGacha is the helper Tick uses for each
 * gacha counter.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LibClient;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Tasks;
using ProtoBuf;
using System;

namespace Quaterex.ProjectM.Core
{
    public partial class PlayerContext : IClientEventHandler
    {
        /// <summary>
        /// Explicit interface implementation, so this method can only be called through an
        /// IClientEventHandler reference, not directly on PlayerContext. The handler is picked by
        /// msgId alone, not by the runtime type of msg.
        /// </summary>
        void IClientEventHandler.OnMessage(object msg, int msgId)
        {
            // Logging is skipped for a null message, but a null msg still reaches the switch below
            // and is passed on to the matching handler as null.
            if(msg != null)
            {
                UnityEngine.Debug.Log("OnMessage " + msg.GetType().Name);
            }
            // Each case label must be a compile-time constant and no two may be equal, so every
            // CMD value listed here is unique. If msgId and the object's actual type disagree, the
            // `as` cast yields null instead of throwing, and the handler receives null.
            switch (msgId)
            {
                // Player profile, initialisation and player-wide resource messages: experience,
                // strength and energy, money, legacy points, currency and name changes.
                case PlayerInfoAck.CMD:
                    OnPlayerInfoAck(msg as PlayerInfoAck);
                    break;
                case PlayerInitEndNtf.CMD:
                    OnPlayerInitEndNtf(msg as PlayerInitEndNtf);
                    break;
                case ServerDataInconsistentNtf.CMD:
                    OnServerDataInconsistentNtf(msg as ServerDataInconsistentNtf);
                    break;
                case ConfigDataMD5Ntf.CMD:
                    OnConfigDataMD5Ntf(msg as ConfigDataMD5Ntf);
                    break;
                case LoginAnnouncementAck.CMD:
                    OnLoginAnnouncementAck(msg as LoginAnnouncementAck);
                    break;
                case InstanceInfoAck.CMD:
                    OnInstanceInfoAck(msg as InstanceInfoAck);
                    break;
                case PlayerExpNtf.CMD:
                    OnPlayerExpNtf(msg as PlayerExpNtf);
                    break;
                case CardExpNtf.CMD:
                    OnCardExpNtf(msg as CardExpNtf);
                    break;
                case PlayerStrengthEnergyNtf.CMD:
                    OnPlayerStrengthEnergyNtf(msg as PlayerStrengthEnergyNtf);
                    break;
                case PlayerMoneyInfoNtf.CMD:
                    OnPlayerMoneyInfoNtf(msg as PlayerMoneyInfoNtf);
                    break;
                case PlayerLegacyPointNtf.CMD:
                    OnPlayerLegacyPointNtf(msg as PlayerLegacyPointNtf);
                    break;
                case PlayerCurrencyInfoNtf.CMD:
                    OnPlayerCurrencyInfoNtf(msg as PlayerCurrencyInfoNtf);
                    break;
                case PlayerNameChangeAck.CMD:
                    OnPlayerNameChangeAck(msg as PlayerNameChangeAck);
                    break;

                // Card messages: list and fragment data, gain and removal notices, and the results
                // of selling, locking, combining, enhancing, evolving, sacrificing, reborn and the
                // other card operations.
                case CardJinMaiChongXueAck.CMD:
                    OnCardJinMaiChongXueAck(msg as CardJinMaiChongXueAck);
                    break;
                case CardsListAck.CMD:
                    OnCardsListAck(msg as CardsListAck);
                    break;
                case CardFragmentsInfoAck.CMD:
                    OnCardFragmentsInfoAck(msg as CardFragmentsInfoAck);
                    break;
                case CardRemoveNtf.CMD:
                    OnCardRemoveNtf(msg as CardRemoveNtf);
                    break;
                case CardGetNtf.CMD:
                    OnCardGetNtf(msg as CardGetNtf);
                    break;
                case CardSellAck.CMD:
                    OnCardSellAck(msg as CardSellAck);
                    break;
                case CardSetLockAck.CMD:
                    OnCardSetLockAck(msg as CardSetLockAck);
                    break;
                case CardFragmentUpdateNtf.CMD:
                    OnCardFragmentUpdateNtf(msg as CardFragmentUpdateNtf);
                    break;
                case CardFragmentCombineAck.CMD:
                    OnCardFragmentCombineAck(msg as CardFragmentCombineAck);
                    break;
                case CardEnhanceAck.CMD:
                    OnCardEnhanceAck(msg as CardEnhanceAck);
                    break;
                case CardEvolutionAck.CMD:
                    OnCardEvolutionAck(msg as CardEvolutionAck);
                    break;
                case CardSacrificeAck.CMD:
                    OnCardSacrificeAck(msg as CardSacrificeAck);
                    break;
                case CardRebornAck.CMD:
                    OnCardRebornAck(msg as CardRebornAck);
                    break;
                case CardOverFlyAck.CMD:
                    OnCardOverFlyAck(msg as CardOverFlyAck);
                    break;
                
                // These two results sit outside the card group but are dispatched in exactly the
                // same way as the others.
                case StrengthEnergySupplementAck.CMD:
                    OnStrengthEnergySupplementAck(msg as StrengthEnergySupplementAck);
                    break;
                case SellLowStarCardOrEquipOnceAck.CMD:
                    OnSellLowStarCardOrEquipOnceAck(msg as SellLowStarCardOrEquipOnceAck);
                    break;

                // Battle team messages. Here the handler names do not simply echo the message
                // names, so look up the mapping in this block before searching for a handler.
                case CardBattleTeamInfoAck.CMD:
                    OnCardBattleTeamInfoAck(msg as CardBattleTeamInfoAck);
                    break;
                case BattleTeamChangeAck.CMD:
                    // BattleTeamChangeAck is routed to OnBattleTeamChangeCardAck, not to a method
                    // named after the message.
                    OnBattleTeamChangeCardAck(msg as BattleTeamChangeAck);
                    break;
                case BattleTeamChangeAccompanyCardAck.CMD:
                    OnBattleTeamChangeAccompanyCardAck(msg as BattleTeamChangeAccompanyCardAck);
                    break;
                case CardEmbattleAck.CMD:
                    // CardEmbattleAck is routed to OnBattleTeamChangeFormationAck.
                    OnBattleTeamChangeFormationAck(msg as CardEmbattleAck);
                    break;

                // Guild messages: info, search, apply, create, promotion, members, events, resign,
                // notice, dismiss, and the pray feature with its count purchase and rank list.
                case GuildInfoAck.CMD:
                    OnGuildInfoAck(msg as GuildInfoAck);
                    break;
                case GuildSearchAck.CMD:
                    OnGuildSearchAck(msg as GuildSearchAck);
                    break;
                case GuildApplyAck.CMD:
                    OnGuildApplyAck(msg as GuildApplyAck);
                    break;
                case GuildCreateAck.CMD:
                    OnGuildCreateAck(msg as GuildCreateAck);
                    break;
                case GuildPromotionAck.CMD:
                    OnGuildPromotionAck(msg as GuildPromotionAck);
                    break;
                case GuildMemberObserveAck.CMD:
                    OnGuildMemberObserveAck(msg as GuildMemberObserveAck);
                    break;
                case GuildEventAck.CMD:
                    OnGuildEventAck(msg as GuildEventAck);
                    break;
                case GuildResignAck.CMD:
                    OnGuildResignAck(msg as GuildResignAck);
                    break;
                case GuildNotcieSetAck.CMD:
                    OnGuildNotcieSetAck(msg as GuildNotcieSetAck);
                    break;
                case GuildDismissAck.CMD:
                    OnGuildDismissAck(msg as GuildDismissAck);
                    break;
                case GuildPrayInfoAck.CMD:
                    OnGuildPrayInfoAck(msg as GuildPrayInfoAck);
                    break;
                case GuildPrayAck.CMD:
                    // GuildPrayAck goes to OnProcessGuildPrayAck, whose name carries an extra word
                    // compared with its neighbours.
                    OnProcessGuildPrayAck(msg as GuildPrayAck);
                    break;
                case GuildPrayCountPurchaseAck.CMD:
                    OnGuildPrayCountPurchasAck(msg as GuildPrayCountPurchaseAck);
                    break;
                case GuildPrayRankListAck.CMD:
                    OnGuildPrayRankListAck(msg as GuildPrayRankListAck);
                    break;
                    
                // Guild instance messages, followed by item update and item use.
                // PVEGuildInstanceFightStartAck belongs to this group rather than to the fight
                // section further down.
                case GuildInstanceInfoAck.CMD:
                    OnGuildInstanceInfoAck(msg as GuildInstanceInfoAck);
                    break;
                case GuildInstanceOpenAck.CMD:
                    OnGuildInstanceOpenAck(msg as GuildInstanceOpenAck);
                    break;
                case GuildInstancePassRewardChooseAck.CMD:
                    OnGuildInstancePassRewardChooseAck(msg as GuildInstancePassRewardChooseAck);
                    break;
                case GuildInstanceDamageRankListAck.CMD:
                    OnGuildInstanceDamageRankListAck(msg as GuildInstanceDamageRankListAck);
                    break;
                case GuildInstanceLevelRankListAck.CMD:
                    OnGuildInstanceLevelRankListAck(msg as GuildInstanceLevelRankListAck);
                    break;
                case PVEGuildInstanceFightStartAck.CMD:
                    OnPVEGuildInstanceFightStartAck(msg as PVEGuildInstanceFightStartAck);
                    break;
                case ItemUpdateNtf.CMD:
                    OnItemUpdateNtf(msg as ItemUpdateNtf);
                    break;
                case ItemUseAck.CMD:
                    OnItemUseAck(msg as ItemUseAck);
                    break;

                case GalleryInfoAck.CMD:
                    OnGalleryInfoAck(msg as GalleryInfoAck);
                    break;

                // Equipment messages, covering both main and accompany slots, including the
                // auto-equip results in the next block.
                case EquipListAck.CMD:
                    OnEquipListAck(msg as EquipListAck);
                    break;
                case EquipFragmentListAck.CMD:
                    OnEquipFragmentListAck(msg as EquipFragmentListAck);
                    break;
                case EquipFragmentUpdateNtf.CMD:
                    OnEquipFragmentUpdateNtf(msg as EquipFragmentUpdateNtf);
                    break;
                case EquipFragmentCombineAck.CMD:
                    OnEquipFragmentCombineAck(msg as EquipFragmentCombineAck);
                    break;
                case EquipDecomposeAck.CMD:
                    OnEquipDecomposeAck(msg as EquipDecomposeAck);
                    break;
                case EquipSetAck.CMD:
                    OnEquipSetAck(msg as EquipSetAck);
                    break;
                case EquipSellAck.CMD:
                    OnEquipSellAck(msg as EquipSellAck);
                    break;
                case EquipUnSetAck.CMD:
                    OnEquipUnSetAck(msg as EquipUnSetAck);
                    break;
                case AccompanyEquipSetAck.CMD:
                    OnAccompanyEquipSetAck(msg as AccompanyEquipSetAck);
                    break;
                case AccompanyEquipUnSetAck.CMD:
                    OnAccompanyEquipUnSetAck(msg as AccompanyEquipUnSetAck);
                    break;
                case EquipRemoveNtf.CMD:
                    OnEquipRemoveNtf(msg as EquipRemoveNtf);
                    break;
                case EquipGetNtf.CMD:
                    OnEquipGetNtf(msg as EquipGetNtf);
                    break;
                case EquipEnhanceAck.CMD:
                    OnEquipEnhanceAck(msg as EquipEnhanceAck);
                    break;
                case EquipReformAck.CMD:
                    OnEquipReformAck(msg as EquipReformAck);
                    break;
                case EquipReformSaveResultAck.CMD:
                    OnEquipReformSaveResultAck(msg as EquipReformSaveResultAck);
                    break;
                    
                case AutoEquipAck.CMD:
                    OnAutoEquipAck(msg as AutoEquipAck);
                    break;
                case AccompanyAutoEquipAck.CMD:
                    OnAccompanyAutoEquipAck(msg as AccompanyAutoEquipAck);
                    break;

                // Kongfu messages, laid out in the same order as the equipment group: list,
                // fragments, set and unset for both slot kinds, gain and removal, enhance, reform
                // and decompose.
                case KongfuListAck.CMD:
                    OnKongfuListAck(msg as KongfuListAck);
                    break;
                case KongfuFragmentListAck.CMD:
                    OnKongfuFragmentListAck(msg as KongfuFragmentListAck);
                    break;
                case KongfuFragmentUpdateNtf.CMD:
                    OnKongfuFragmentUpdateNtf(msg as KongfuFragmentUpdateNtf);
                    break;
                case KongfuFragmentCombineAck.CMD:
                    OnKongfuFragmentCombineAck(msg as KongfuFragmentCombineAck);
                    break;
                case KongfuSetAck.CMD:
                    OnKongfuSetAck(msg as KongfuSetAck);
                    break;
                case KongfuUnSetAck.CMD:
                    OnKongfuUnSetAck(msg as KongfuUnSetAck);
                    break;
                case AccompanyKongfuSetAck.CMD:
                    OnAccompanyKongfuSetAck(msg as AccompanyKongfuSetAck);
                    break;
                case AccompanyKongfuUnSetAck.CMD:
                    OnAccompanyKongfuUnSetAck(msg as AccompanyKongfuUnSetAck);
                    break;
                case KongfuRemoveNtf.CMD:
                    OnKongfuRemoveNtf(msg as KongfuRemoveNtf);
                    break;
                case KongfuGetNtf.CMD:
                    OnKongfuGetNtf(msg as KongfuGetNtf);
                    break;
                case KongfuEnhanceAck.CMD:
                    OnKongfuEnhanceAck(msg as KongfuEnhanceAck);
                    break;
                case KongfuReformAck.CMD:
                    OnKongfuReformAck(msg as KongfuReformAck);
                    break;
                case KongfuDecomposeAck.CMD:
                    OnKongfuDecomposeAck(msg as KongfuDecomposeAck);
                    break;
                // This id is recognised but deliberately ignored: no handler runs, and because it
                // matches here it never reaches the default branch's error log.
                case PVECommonFightStartAck.CMD:
                    break;
                case PVECommonFightResultVerifyAck.CMD:
                    OnPVECommonFightResultVerifyAck(msg as PVECommonFightResultVerifyAck);
                    break;
                case InstanceChestRewardAck.CMD:
                    OnInstanceChestRewardAck(msg as InstanceChestRewardAck);
                    break;
                case InstanceChallengeRefreshAck.CMD:
                    OnInstanceChallengeRefreshAck(msg as InstanceChallengeRefreshAck);
                    break;
                // InstanceSeepAck is routed to OnInstanceSweepAck; the message type name is kept
                // exactly as it is declared in the protocol.
                case InstanceSeepAck.CMD:
                    OnInstanceSweepAck(msg as InstanceSeepAck);
                    break;
                case PVEGuildInstanceFightResultVerifyAck.CMD:
                    OnPVEGuildInstanceFightResultVerifyAck(msg as PVEGuildInstanceFightResultVerifyAck);
                    break;

                case PVPFightResultNtf.CMD:
                    OnPVPFightResultNtf(msg as PVPFightResultNtf);
                    break;
                // As with the PVE start ack, this id matches and is then ignored, which keeps it
                // out of the default error log.
                case PVPFightStartAck.CMD:
                    break;
                case PVPRecordReplayAck.CMD:
                    OnPVPRecordReplayAck(msg as PVPRecordReplayAck);
                    break;
                case PVPRecordListAck.CMD:
                    OnPVPRecordListAck(msg as PVPRecordListAck);
                    break;
                case PVPRecordShareAck.CMD:
                    OnPVPRecordShareAck(msg as PVPRecordShareAck);
                    break;
                case PVPFightNewRecordNtf.CMD:
                    OnPVPFightNewRecordNtf(msg as PVPFightNewRecordNtf);
                    break;
                    
                case ArenaInfoAck.CMD:
                    OnArenaInfoAck(msg as ArenaInfoAck);
                    break;
                case ArenaPVPFightAck.CMD:
                    OnArenaPVPFightAck(msg as ArenaPVPFightAck);
                    break;
                case ArenaChallengeNumRefreshAck.CMD:
                    OnArenaChallengeNumRefreshAck(msg as ArenaChallengeNumRefreshAck);
                    break;
                case ArenaTopRankAck.CMD:
                    OnArenaTopRankAck(msg as ArenaTopRankAck);
                    break;

                // Kongfu rob messages. The names KognfuRobPVPFightAck and
                // KognfuContinueRobPVPFightAck must be used as written, because they are the
                // declared protocol types.
                case KongfuRobAvoidingFightAck.CMD:
                    OnKongfuRobAvoidingFightAck(msg as KongfuRobAvoidingFightAck);
                    break;
                case KongfuRobWinningStreakBonusAck.CMD:
                    OnKongfuRobWinningStreakBonusAck(msg as KongfuRobWinningStreakBonusAck);
                    break;
                case KongfuRobPlayerListAck.CMD:
                    OnKongfuRobPlayerListAck(msg as KongfuRobPlayerListAck);
                    break;
                case KognfuRobPVPFightAck.CMD:
                    OnKognfuRobPVPFightAck(msg as KognfuRobPVPFightAck);
                    break;
                case KognfuContinueRobPVPFightAck.CMD:
                    OnKognfuContinueRobPVPFightAck(msg as KognfuContinueRobPVPFightAck);
                    break;

                case PVEActiveFightResultVerifyAck.CMD:
                    OnPVEActiveFightResultVerifyAck(msg as PVEActiveFightResultVerifyAck);
                    break;
                case ActiveInstanceInfoAck.CMD:
                    OnActiveInstanceInfoAck(msg as ActiveInstanceInfoAck);
                    break;
                case ActiveInstanceSweepAck.CMD:
                    // ActiveInstanceSweepAck is routed to OnActiveSweepInfoAck.
                    OnActiveSweepInfoAck(msg as ActiveInstanceSweepAck);
                    break;

                case JuxianzhuangFightResultVerifyAck.CMD:
                    OnJuxianzhuangFightResultVerifyAck(msg as JuxianzhuangFightResultVerifyAck);
                    break;
                case JuxianzhuangChallengeNumRefreshAck.CMD:
                    OnJuxianzhuangChallengeNumRefreshAck(msg as JuxianzhuangChallengeNumRefreshAck);
                    break;
                case JuxianzhuangSweepAck.CMD:
                    OnJuxianzhuangSweepAck(msg as JuxianzhuangSweepAck);
                    break;
                case JuxianzhuangActiveInfoAck.CMD:
                    OnJuXianZhuangActiveInfoAck(msg as JuxianzhuangActiveInfoAck);
                    break;
                    
                case YungongJuqiInfoAck.CMD:
                    OnYungongJuqiInfoAck(msg as YungongJuqiInfoAck);
                    break;
                case YungongJuqiSelectContentAck.CMD:
                    OnYungongJuqiSelectContentAck(msg as YungongJuqiSelectContentAck);
                    break;
                case YungongJuqiContentRefreshAck.CMD:
                    OnYungongJuqiContentRefreshAck(msg as YungongJuqiContentRefreshAck);
                    break;
                case YungongJuqiActiveCountPurchaseAck.CMD:
                    OnYungongJuqiActiveCountPurchaseAck(msg as YungongJuqiActiveCountPurchaseAck);
                    break;

                // Shop and mall messages: purchases, recharge orders, gacha and the mystery
                // merchant, plus time reward and money supplement.
                case ShopListAck.CMD:
                    OnShopListAck(msg as ShopListAck);
                    break;
                case ShopExchangeAck.CMD:
                    OnShopExchangeAck(msg as ShopExchangeAck);
                    break;

                case MallInfoAck.CMD:
                    OnMallInfoAck(msg as MallInfoAck);
                    break;
                case MallRechargeOrderSerialAck.CMD:
                    OnMallRechargeOrderSerialAck(msg as MallRechargeOrderSerialAck);
                    break;
                case MallRechargeAck.CMD:
                    OnMallRechargeAck(msg as MallRechargeAck);
                    break;
                case MallItemListAck.CMD:
                    OnMallItemListAck(msg as MallItemListAck);
                    break;
                case MallItemPurchaseAck.CMD:
                    OnMallItemPurchaseAck(msg as MallItemPurchaseAck);
                    break;
                case MysteryBussinessmanForeverSummonAck.CMD:
                    OnMysteryBussinessmanForeverSummonAck(msg as MysteryBussinessmanForeverSummonAck);
                    break;
                case MysteryBussinessmanOccurNtf.CMD:
                    // The handler name spelling OnMysterBussinessmanOccureNtf differs from the
                    // message type; keep both as declared.
                    OnMysterBussinessmanOccureNtf(msg as MysteryBussinessmanOccurNtf);
                    break;
                case MallGachaAck.CMD:
                    OnMallGachaAck(msg as MallGachaAck);
                    break;
                case TimeRewardNumberNtf.CMD:
                    // A notification (Ntf) is routed to a handler named with Ack:
                    // OnTimeRewardNumberAck.
                    OnTimeRewardNumberAck(msg as TimeRewardNumberNtf);
                    break;
                case GameMoneySupplementAck.CMD:
                    OnGameMoneySupplementAck(msg as GameMoneySupplementAck);
                    break;
                case TimeRewardAck.CMD:
                    OnTimeRewardAck(msg as TimeRewardAck);
                    break;

                case PlayerAnnouncementNtf.CMD:
                    OnPlayerAnnouncementNtf(msg as PlayerAnnouncementNtf);
                    break;
                case PlayerSignInfoAck.CMD:
                    // PlayerSignInfoAck is routed to OnSignInfoAck.
                    OnSignInfoAck(msg as PlayerSignInfoAck);
                    break;
                case PlayerSignInRewardAck.CMD:
                    OnPlayerSignInRewardAck(msg as PlayerSignInRewardAck);
                    break;

                case DailyTaskInfoAck.CMD:
                    OnDailyTaskInfoAck(msg as DailyTaskInfoAck);
                    break;
                case DailyTaskSingleRewardAck.CMD:
                    OnDailyTaskSingleRewardAck(msg as DailyTaskSingleRewardAck);
                    break;
                case DailyTaskBonusBoxAck.CMD:
                    OnDailyTaskBonusBoxAck(msg as DailyTaskBonusBoxAck);
                    break;

                case MailBriefListAck.CMD:
                    // MailBriefListAck is routed to OnMailBriefInfoAck.
                    OnMailBriefInfoAck(msg as MailBriefListAck);
                    break;
                case MailDetailInfoAck.CMD:
                    OnMailDetailInfoAck(msg as MailDetailInfoAck);
                    break;
                case MailAttachmentAck.CMD:
                    OnMailAttachmentAck(msg as MailAttachmentAck);
                    break;
                case NewMailReceiveNtf.CMD:
                    OnNewMailReceiveNtf(msg as NewMailReceiveNtf);
                    break;
                case MailAttachmentCollectionAllAck.CMD:
                    OnMailAttachmentCollectionAllAck(msg as MailAttachmentCollectionAllAck);
                    break;

                case UserChatAck.CMD:
                    OnUserChatAck(msg as UserChatAck);
                    break;
                case UserChatInfoNtf.CMD:
                    OnUserChatInfoNtf(msg as UserChatInfoNtf);
                    break;

                case MesshallInfoAck.CMD:
                    OnMesshallInfoAck(msg as MesshallInfoAck);
                    break;
                case MesshallMealAck.CMD:
                    OnMesshallMealAck(msg as MesshallMealAck);
                    break;

                case RechargeActiveInfoAck.CMD:
                    OnRechargeActiveInfoAck(msg as RechargeActiveInfoAck);
                    break;
                case RechargeActiveGiftBoxOpenAck.CMD:
                    OnRechargeActiveGiftBoxOpenAck(msg as RechargeActiveGiftBoxOpenAck);
                    break;

                case TimeLimitedGachaInfoAck.CMD:
                    OnTimeLimitedGachaInfoAck(msg as TimeLimitedGachaInfoAck);
                    break;
                case TimeLimitedGachaAck.CMD:
                    OnTimeLimitedGachaAck(msg as TimeLimitedGachaAck);
                    break;
                case TimeLimitedScoreRewardAck.CMD:
                    OnTimeLimitedScoreRewardAck(msg as TimeLimitedScoreRewardAck);
                    break;
                case TimeLimitedGachaRankInfoAck.CMD:
                    OnTimeLimitedGachaRankInfoAck(msg as TimeLimitedGachaRankInfoAck);
                    break;

                case MonthVIPInfoAck.CMD:
                    OnMonthVIPInfoAck(msg as MonthVIPInfoAck);
                    break;
                case MonthVIPBounusAck.CMD:
                    OnMonthVIPBonusAck(msg as MonthVIPBounusAck);
                    break;

                case PlayerLevelProfitInfoAck.CMD:
                    OnPlayerLevelProfitInfoAck(msg as PlayerLevelProfitInfoAck);
                    break;
                case PlayerLevelProfitGetAck.CMD:
                    OnPlayerLevelProfitGetAck(msg as PlayerLevelProfitGetAck);
                    break;

                case FightPowerGiftAck.CMD:
                    OnFightPowerGiftAck(msg as FightPowerGiftAck);
                    break;
                case FightPowerGiftInfoNtf.CMD:
                    // FightPowerGiftInfoNtf is routed to OnFightPowerGfitInfoNtf; keep that
                    // handler name as written.
                    OnFightPowerGfitInfoNtf(msg as FightPowerGiftInfoNtf);
                    break;

                case DailyRechargeActiveInfoAck.CMD:
                    // The daily recharge and consume activity handlers use shortened or altered
                    // names, such as OnDailyRechargInfoAck and OnConsumeActivityInfoAck, so search
                    // for them as written here.
                    OnDailyRechargInfoAck(msg as DailyRechargeActiveInfoAck);
                    break;
                case DailyRechargeActiveRewardAck.CMD:
                    OnDailyRechargeRewardAck(msg as DailyRechargeActiveRewardAck);
                    break;

                case ConsumeActiveInfoAck.CMD:
                    OnConsumeActivityInfoAck(msg as ConsumeActiveInfoAck);
                    break;
                    
                case ActivityRemindInfoAck.CMD:
                    OnRemindActivityInfoAck(msg as ActivityRemindInfoAck);
                    break;

                case ConsumeActiveRewardAck.CMD:
                    OnConsumeAcitivityRewardBoxOpenAck(msg as ConsumeActiveRewardAck);
                    break;

                case TreasureHuntBriefInfoAck.CMD:
                    OnTreasureHuntBriefInfoAck(msg as TreasureHuntBriefInfoAck);
                    break;
                case TreasureHuntDetailInfoAck.CMD:
                    OnTreasureHuntDetailInfoAck(msg as TreasureHuntDetailInfoAck);
                    break;
                case TreasureHuntStepMoveAck.CMD:
                    OnTreasureHuntStepMoveAck(msg as TreasureHuntStepMoveAck);
                    break;
                case TreasureHuntItemListAck.CMD:
                    OnTreasureHuntItemListAck(msg as TreasureHuntItemListAck);
                    break;
                case TreasureHuntRefreshAck.CMD:
                    // This uses the same method name as the item list case above. The compiler
                    // chooses the overload from the TreasureHuntRefreshAck argument type, so a
                    // handler accepting that type must exist under this name.
                    OnTreasureHuntItemListAck(msg as TreasureHuntRefreshAck);
                    break;

                case VIPProfitProfitInfoAck.CMD:
                    OnVIPProfitProfitInfoAck(msg as VIPProfitProfitInfoAck);
                    break;
                case VIPProfitGiftGetAck.CMD:
                    OnVIPProfitGiftGetAck(msg as VIPProfitGiftGetAck);
                    break;
                case VIPProfitQualificateBuyAck.CMD:
                    OnVIPProfitQualificateBuyAck(msg as VIPProfitQualificateBuyAck);
                    break;

                case ShortTermRechargeActiveInfoAck.CMD:
                    OnShortTermRechargeActiveInfoAck(msg as ShortTermRechargeActiveInfoAck);
                    break;
                case ShortTermRechargeActiveGiftBoxOpenAck.CMD:
                    OnShortTermRechargeActiveGiftBoxOpenAck(msg as ShortTermRechargeActiveGiftBoxOpenAck);
                    break;

                // Express task slot messages. The slot state they carry is also advanced locally
                // by Tick once a slot's completion time passes.
                case SFExpressInfoAck.CMD:
                    OnSFExpressInfoAck(msg as SFExpressInfoAck);
                    break;
                case SFExpressTaskListAck.CMD:
                    OnSFExpressTaskListAck(msg as SFExpressTaskListAck);
                    break;
                case SFExpressTaskSlotStartAck.CMD:
                    OnSFExpressTaskSlotStartAck(msg as SFExpressTaskSlotStartAck);
                    break;
                case SFExpressTaskSlotEndAck.CMD:
                    OnSFExpressTaskSlotEndAck(msg as SFExpressTaskSlotEndAck);
                    break;
                case SFExpressRefreshAck.CMD:
                    OnSFExpressRefreshAck(msg as SFExpressRefreshAck);
                    break;

                case AdventrueInfoAck.CMD:
                    OnAdventrueInfoAck(msg as AdventrueInfoAck);
                    break;
                case AdventureRoadListAck.CMD:
                    OnAdventureRoadListAck(msg as AdventureRoadListAck);
                    break;
                case AdventureRoadChoooseAck.CMD:
                    OnAdventureRoadChoooseAck(msg as AdventureRoadChoooseAck);
                    break;
                case AdventurePVEFightResultVerifyAck.CMD:
                    OnAdventurePVEFightResultVerifyAck(msg as AdventurePVEFightResultVerifyAck);
                    break;
                case AdventureGetRewardAck.CMD:
                    OnAdventureGetRewardAck(msg as AdventureGetRewardAck);
                    break;
                case AdventureHonourExchangeAck.CMD:
                    OnAdventureHonourExchangeAck(msg as AdventureHonourExchangeAck);
                    break;
                case AdventureRefreshAck.CMD:
                    OnAdventureRefreshAck(msg as AdventureRefreshAck);
                    break;
                case AdventureBonusBoxAck.CMD:
                    OnAdventureBonusBoxAck(msg as AdventureBonusBoxAck);
                    break;

                // Dojo messages, plus the user guide acknowledgement that is handled in the same
                // block.
                case DaoChangInfoAck.CMD:
                    OnDaoChangInfoAck(msg as DaoChangInfoAck);
                    break;
                case DaoChangApplicationAck.CMD:
                    OnDaoChangApplicationAck(msg as DaoChangApplicationAck);
                    break;
                case DaoChangChallengeCountPurchaseAck.CMD:
                    OnDaoChangChallengeCountPurchaseAck(msg as DaoChangChallengeCountPurchaseAck);
                    break;
                case DaoChangPVPFightResultVerifyAck.CMD:
                    OnDaoChangPVPFightResultVerifyAck(msg as DaoChangPVPFightResultVerifyAck);
                    break;
                case UserGuideAck.CMD:
                    OnUserGuideAck(msg as UserGuideAck);
                    break;

                case PlayerSelectOneInThreeAck.CMD:
                    // PlayerSelectOneInThreeAck is routed to OnCardSelectOneInThreeAck.
                    OnCardSelectOneInThreeAck(msg as PlayerSelectOneInThreeAck);
                    break;

                case CouponExchangeAck.CMD:
                    OnCouponExchangeAck(msg as CouponExchangeAck);
                    break;

                case GoldMoneyGetConsumeNtf.CMD:
                    OnGoldMoneyGetConsumeNtf(msg as GoldMoneyGetConsumeNtf);
                    break;
                case FaceBookShareAck.CMD:
                    OnFaceBookShareAck(msg as FaceBookShareAck);
                    break;
                // Any id not listed above ends up here. The message is logged as an error with its
                // id and is not processed further, so a new protocol message needs its own case
                // added above.
                default:
                    UnityEngine.Debug.LogError(string.Format("PlayerContext OnMessage unhandle msgId={0}", msgId));
                    break;
            }
        }

        /// <summary>
        /// Prepares the lookup data needed before play starts: arena rewards, instance drops, then
        /// full card, equipment and kongfu info, and finally clears the shared user-guide data. It
        /// always returns true. Any exception thrown by one of these calls propagates to the caller
        /// instead of producing a false result, and the calls after it do not run.
        /// </summary>
        public bool InitlizeForGameStart()
        {
            FillArenaRewardData();
            FillInstanceDropInfoData();
            FillAllCardInfo();
            FillAllEquipInfo();
            FillAllKongfuInfo();
            UserGuideUITask.ClearUserGuideCommonData();
            return true;
        }
        /// <summary>
        /// Meant to be called repeatedly, for example once per frame. The work inside the outer
        /// check runs at most once per second of local time. Between those passes,
        /// CurrentServerTime and the counters keep the values set by the last pass.
        /// </summary>
        public void Tick()
        {
            if (lastTimeInfoUpdateTime < DateTime.Now)
            {
                // The next pass is scheduled one second after now, rather than one second after
                // the previous schedule, so a long stall causes a single pass, not a burst of
                // passes. The refill loops below make up for any time that was missed.
                lastTimeInfoUpdateTime = DateTime.Now.AddSeconds(1.0);
                // addTicks is the offset between the client's start time and the server's start
                // time, both in ticks. The server clock is therefore the local clock shifted by
                // that offset, which is the same as server start plus the time elapsed on the
                // client. Example: client start 10:00:00 and server start 09:59:30 give an offset
                // of 30 s, so a local 10:05:00 yields a server time of 10:04:30.
                var addTicks = _clientGameStartDateTime.Ticks - _serverGameStartTime;
                CurrentServerTime = new DateTime(DateTime.Now.Ticks - addTicks);

                // Adds one strength for each whole cooldown that has passed, continuing until
                // strength reaches strengthMax. Example: strengthIncTime 10:00, strengthCD 300,
                // server time 10:12, strength 5 of 10 → points are added at 10:00, 10:05 and
                // 10:10, leaving strength 8 with the next point due at 10:15. Each iteration
                // raises strength by one, so the loop runs at most strengthMax − strength times.
                // While strength sits at its cap, this loop does not move strengthIncTime.
                while (CurrentServerTime >= strengthIncTime && strength < strengthMax)
                {
                    ++strength;
                    // The next point time is advanced from the previous schedule, not from now, so
                    // time that was missed is not lost between one-second passes.
                    strengthIncTime = strengthIncTime.AddSeconds(strengthCD);
                }
                // Energy uses the same catch-up rule as strength, with its own cap, timer and
                // cooldown.
                while (CurrentServerTime >= energyIncTime && energy < energyMax)
                {
                    ++energy;
                    energyIncTime = energyIncTime.AddSeconds(energyCD);
                }
                // Free shop refreshes use the same catch-up pattern, except that the comparison is
                // strict. A refresh is granted only once server time is past the scheduled moment,
                // not when it is exactly equal.
                while (CurrentServerTime > CardSoulShopNextFreeRefreshTime && CardSoulShopFreeRefreshCount < CardSoulShopFreeRefreshCountMax)
                {
                    ++CardSoulShopFreeRefreshCount;
                    CardSoulShopNextFreeRefreshTime = CardSoulShopNextFreeRefreshTime.AddSeconds(CardSoulShopFreeRefreshCD);
                }

                // The gacha timers and countdown strings are updated only after MallInfo has been
                // received. Whenever MallInfo is non-null, freeGachaInfo, rareGachaInfo and
                // superRareGachaInfo must also be set, because their fields are read here without
                // a check.
                if(this.MallInfo != null)
                {
                    // The schedule time and the count are passed by ref, so CheckGacha writes
                    // directly into MallInfo. That only works because they are fields, since C#
                    // can pass only variables by ref. The return value is ignored here.
                    CheckGacha(ref this.MallInfo.GachaCountAddNextTime, freeGachaInfo.FreeDrawInterval, freeGachaInfo.FreeDrawMax, ref this.MallInfo.GachaCountLeft);
                    CheckGacha(ref this.MallInfo.RareGachaCountAddNextTime, rareGachaInfo.FreeDrawInterval, rareGachaInfo.FreeDrawMax, ref this.MallInfo.RareGachaCountLeft);
                    CheckGacha(ref this.MallInfo.SuperRareGachaCountAddNextTime, superRareGachaInfo.FreeDrawInterval, superRareGachaInfo.FreeDrawMax, ref this.MallInfo.SuperRareGachaCountLeft);

                    // Countdown text for each gacha tier, computed after CheckGacha so it reflects
                    // the updated schedule. While several missed intervals are still being caught
                    // up one per pass, the span can be negative; how that shows depends on
                    // Utils.TimeSpanToString.
                    MallInfoGachaDate[GachaType.COPPER] = Utils.TimeSpanToString(this.MallInfo.GachaCountAddNextTime - CurrentServerTime);
                    MallInfoGachaDate[GachaType.GOLD] = Utils.TimeSpanToString(this.MallInfo.RareGachaCountAddNextTime - CurrentServerTime);
                    MallInfoGachaDate[GachaType.DIAMOND] = Utils.TimeSpanToString(this.MallInfo.SuperRareGachaCountAddNextTime - CurrentServerTime);
                }
                // Once server time passes NextDayZeroTime, both meal flags are cleared. This
                // method does not change NextDayZeroTime, so the reset repeats on every pass until
                // other code moves it forward.
                if (CurrentServerTime > NextDayZeroTime)
                {
                    IsLunchFinished = false;
                    IsSupperFinished = false;
                }
                // Marks express slots as complete locally once their completion time has arrived,
                // without waiting for a server message. Only slots still in the sealing state are
                // checked, and slots in any other state are left as they are.
                for (int i = 0; i < SFExpressCtx.SFExpressTaskSlotInfoList.Count; i++)
                {
                    var slot = SFExpressCtx.SFExpressTaskSlotInfoList[i];
                    if (slot.State == SFExpressTaskSlotState.sfexpressSlotSealing)
                    {
                        // CompleteTime is read as a tick count and compared against the derived
                        // server time, so it must be in the same tick scale as CurrentServerTime.
                        DateTime completetime = new DateTime(slot.CompleteTime);
                        if (completetime <= CurrentServerTime)
                        {
                            slot.State = SFExpressTaskSlotState.sfexpressSlotComplete;
                        }
                    }
                }
                // Increases by one per throttled pass, so it counts roughly the seconds of Tick
                // activity rather than real elapsed time while Tick is not being called.
                ++lastSendMessageTime;
            }
        }

        /// <summary>
        /// Advances one free-draw timer by at most one interval per call, with addTime treated as
        /// hours. A zero DateTime marks a timer that has not been set yet: it is scheduled addTime
        /// hours from now, no draw is granted, and false is returned. If the timer is due, it moves
        /// forward by one interval from its previous value, count rises only while below maxCount,
        /// and true is returned even when the count is already capped. Example: addTime 2, nextTime
        /// 10:00, server time 15:30 → successive calls move it to 12:00, 14:00 and 16:00, adding
        /// one draw each time, then return false until 16:00.
        /// </summary>
        private bool CheckGacha(ref DateTime nextTime, int addTime, int maxCount, ref int count)
        {
            // new DateTime(0) is the same value as DateTime.MinValue, the default for an
            // unassigned DateTime field.
            if(nextTime == new DateTime(0))
            {
                nextTime = CurrentServerTime.AddHours(addTime);
                return false;
            }
            if (nextTime <= CurrentServerTime)
            {
                // Only one interval is applied per call, unlike the strength loop. Several missed
                // intervals are therefore caught up over several Tick passes, one per second.
                nextTime = nextTime.AddHours(addTime);
                if (count < maxCount)
                {
                    ++count;
                }
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// True whenever a token object is held. Only null is treated as having no token.
        /// </summary>
        public bool hasSessionToken { get { return _sessionToken != null; } }

        public string ClientVersion { get; private set; }
        /// <summary>
        /// Assigned in Tick from the local clock plus the start-time offset, so readers may see a
        /// value up to about a second old.
        /// </summary>
        public DateTime CurrentServerTime { get; private set; }
        public string ServerDNName { get; private set; }
    }
}
