// Message ids: every message class has a unique CMD, numbered from 1001 in the alphabetical order of the names.
namespace Quaterex.ProjectM.Protocol
{
    public enum ResultCode
    {
        Success,
    }
    public enum ErrorCodes
    {
        OK,
    }
    public enum SFExpressTaskType
    {
        SFExpressTaskType_SpecificCard,
    }
    public enum VIPPorfitQualificateResult
    {
        SUCCESS,
    }
    public enum RechargeActivityStatus
    {
        GiftBox_UNI_MPLEMENT,
        GiftBox_TAKE_ABLE,
        GiftBox_TAKEN,
    }
    public enum CheckerboardType
    {
        CPT_NONE,
        CPT_ITEM,
        CPT_CASH,
        CPT_PVE,
        CPT_VIP,
    }
    public enum UpdateType
    {
        ItemUpdateAll,
        ItemUpdateAdd,
        ItemUpdateRemove,
    }
    public enum GuildEvent
    {
        GuildEvent_AddMember,
        GuildEvent_RemoveMember,
        GuildEvent_KickMember,
        GuildEvent_SetToCEO,
        GuildEvent_SetToVP,
        GuildEvent_SetToStaff,
        GuildEvent_LevelUp,
        GuildEvent_InstanceOpen,
    }
    public enum PVPFightType
    {
        PFT_Arena,
        PFT_KongfuRob,
        MonthCheng,
    }
    public enum MallItemType
    {
        MALLTYPE_COMMODITY,
        MALLTYPE_GIFT,
        MALLTYPE_RECHARGE,
        MALLTYPE_DISCOUNT,
    }
    public enum ProGameMoneySupplementResult
    {
        NumLimit,
        NoMoney,
        Annouuce,
    }
    public enum ProSimBattleResultType
    {
    }
    public static class SFExpressTaskSlotState
    {
        public const int sfexpressSlotSealing = 2;
        public const int sfexpressSlotComplete = 3;
    }
}
