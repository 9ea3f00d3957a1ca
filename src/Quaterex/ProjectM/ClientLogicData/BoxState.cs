namespace Quaterex.ProjectM.ClientLogicData
{
    /// <summary>
    /// A star chest of a PVE difficulty: locked until enough stars, then ready to take.
    /// </summary>
    public enum BoxState
    {
        NotUnlock = 0,
        UnlockNotGet = 1,
    }
}
