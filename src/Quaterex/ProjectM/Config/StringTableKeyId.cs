// Keys of the string table that the code names through constants.
namespace Quaterex.ProjectM.Config
{
    /// <summary>
    /// Each constant's value is the same text as its name, so the key looked up in the string table
    /// is exactly the identifier. Because the constants are const, their strings are compiled into
    /// the code that uses them, and another assembly picks up a changed value only after it is
    /// rebuilt.
    /// </summary>
    public static class StringTableKeyId
    {
        public const string BiaoJuProfitGetFinished = "BiaoJuProfitGetFinished";
        public const string BiaoJuProfitGetLevelNotEnough = "BiaoJuProfitGetLevelNotEnough";
        public const string EquipInfoUI_NeedMoreGoldMoney = "EquipInfoUI_NeedMoreGoldMoney";
        public const string FightPowerGiftIsGeted = "FightPowerGiftIsGeted";
        public const string FightPowerGiftPowerIsLack = "FightPowerGiftPowerIsLack";
        /// <summary>
        /// Keys are matched character for character, so this string must keep the same spelling the
        /// table uses. Renaming the constant leaves the key unchanged; editing the string does not.
        /// </summary>
        public const string GameActivityUI_AcitivityIsOver = "GameActivityUI_AcitivityIsOver";
        public const string GameActivityUI_AlreadyGotBonus = "GameActivityUI_AlreadyGotBonus";
        public const string GameActivityUI_AlreadyGotToday = "GameActivityUI_AlreadyGotToday";
        public const string GameActivityUI_Eated = "GameActivityUI_Eated";
        public const string GameActivityUI_NonArrival = "GameActivityUI_NonArrival";
        public const string GameActivityUI_NormalStrengthAdd = "GameActivityUI_NormalStrengthAdd";
        public const string GameActivityUI_NotEnoughConsume = "GameActivityUI_NotEnoughConsume";
        public const string GameActivityUI_NotEnoughRecharge = "GameActivityUI_NotEnoughRecharge";
        public const string GameActivityUI_PackedStrengthAdd = "GameActivityUI_PackedStrengthAdd";
        public const string GameActivityUI_PurchaseMonthCard = "GameActivityUI_PurchaseMonthCard";
        /// <summary>
        /// The VIPProfit keys share one prefix but are separate strings, and none is built from
        /// another at run time.
        /// </summary>
        public const string GameActivityUI_VIPProfitBuyFirstStageInfo = "GameActivityUI_VIPProfitBuyFirstStageInfo";
        public const string GameActivityUI_VIPProfitBuySecondStageInfo = "GameActivityUI_VIPProfitBuySecondStageInfo";
        public const string GameActivityUI_VIPProfitFirstStageBuyTwice = "GameActivityUI_VIPProfitFirstStageBuyTwice";
        public const string GameActivityUI_VIPProfitGetRewardTwice = "GameActivityUI_VIPProfitGetRewardTwice";
        public const string GameActivityUI_VIPProfitNeedBuyFirstStage = "GameActivityUI_VIPProfitNeedBuyFirstStage";
        public const string GameActivityUI_VIPProfitNeedBuySecondStage = "GameActivityUI_VIPProfitNeedBuySecondStage";
        public const string GameActivityUI_VIPProfitNeedVIPLevelInfo = "GameActivityUI_VIPProfitNeedVIPLevelInfo";
        public const string GameActivityUI_VIPProfitNotEnoughToBuySecondStage = "GameActivityUI_VIPProfitNotEnoughToBuySecondStage";
        public const string GameActivityUI_VIPProfitSecondStageBuyTwice = "GameActivityUI_VIPProfitSecondStageBuyTwice";
        public const string GameActivityUI_VIPProfitTitleTipsInfo = "GameActivityUI_VIPProfitTitleTipsInfo";
        public const string MallItemGiftBuySucceed = "MallItemGiftBuySucceed";
        /// <summary>
        /// The three NetTask keys are looked up as three distinct strings: NetTaskFail,
        /// NetTaskFailRelogin and NetTaskFailRetry.
        /// </summary>
        public const string NetTaskFail = "NetTaskFail";
        public const string NetTaskFailRelogin = "NetTaskFailRelogin";
        public const string NetTaskFailRetry = "NetTaskFailRetry";
        public const string NotEnoughVIPLevel = "NotEnoughVIPLevel";
    }
}
