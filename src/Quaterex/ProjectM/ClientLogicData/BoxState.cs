namespace Quaterex.ProjectM.ClientLogicData
{
    /// <summary>
    /// A reward box (a PVE difficulty's star chest, a score box): locked until enough stars or score,
    /// then ready to take, then taken.
    /// </summary>
    public enum BoxState
    {
        NotUnlock = 0,
        UnlockNotGet = 1,
        Got = 2,
    }
}
