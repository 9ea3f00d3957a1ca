// Message ids: every message class has a unique CMD, numbered from 1001 in the alphabetical order of the names.
namespace Quaterex.ProjectM.Protocol
{
    /// <summary>
    /// ResultCode, ErrorCodes and VIPPorfitQualificateResult each name only their implicit value 0.
    /// That is also what an unset int Result field on any ack below holds.
    /// </summary>
    public enum ResultCode
    {
        Success,
    }
    public enum ErrorCodes
    {
        OK,
    }
    public enum VIPPorfitQualificateResult
    {
        SUCCESS,
    }
    /// <summary>
    /// These are plain int constants rather than an enum, so they can be stored in or compared with
    /// int fields without casts.
    /// </summary>
    public static class RechargeActivityStatus
    {
        public const int GiftBox_UNI_MPLEMENT = 0;
        public const int GiftBox_TAKE_ABLE = 1;
        public const int GiftBox_TAKEN = 2;
    }
    public enum InstanceStatus
    {
        InstanceStatus_Finish = 2,
    }
    /// <summary>
    /// Numbering starts at 1, as it does for PVPFightType and MoneyItemID, so
    /// default(eCardJinMaiClearActionType), which is 0, matches no named member.
    /// </summary>
    public enum eCardJinMaiClearActionType
    {
        passJinMai = 1,
        catalogClear = 2,
        allClear = 3,
    }
    /// <summary>
    /// The members take implicit values 0, 1 and 2 from their position. Inserting or reordering
    /// members changes the number that any stored or sent int carries.
    /// </summary>
    public enum UpdateType
    {
        ItemUpdateAll,
        ItemUpdateAdd,
        ItemUpdateRemove,
    }
    /// <summary>
    /// The members take implicit values 0 through 7 in declaration order, for example
    /// GuildEvent_LevelUp is 6. Existing numbers stay the same only if new members are appended at
    /// the end.
    /// </summary>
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
        PFT_Arena = 1,
        PFT_KongfuRob = 2,
        MonthCheng = 3,
    }
    public enum MallItemType
    {
        MALLTYPE_COMMODITY,
        MALLTYPE_GIFT,
        MALLTYPE_RECHARGE,
        MALLTYPE_DISCOUNT,
    }
    /// <summary>
    /// Every value here is negative, so a zero or positive result never matches one of these names.
    /// </summary>
    public enum ProGameMoneySupplementResult
    {
        NumLimit = -1,
        NoMoney = -2,
        Annouuce = -3,
    }
    public enum ProSimBattleResultType
    {
        Team0Win = 0,
        Team1Win = 1,
    }
    public static class SFExpressTaskSlotState
    {
        public const int sfexpressSlotSealing = 2;
        public const int sfexpressSlotComplete = 3;
    }
    public enum MoneyItemID
    {
        MONEY_ITEM_ID_CHICKEN = 1,
        MONEY_ITEM_ID_CardSoul = 2,
        MONEY_ITEM_ID_GUILD_CONTRIBUTION = 3,
    }
    public enum ChatType
    {
        World,
        Gang,
        Private,
    }
    public enum ResultStatusCode
    {
        RST_PVE_GUILD_INSTANCE_FIGHT_RESULT_COMMITTED = 101,
    }
}
