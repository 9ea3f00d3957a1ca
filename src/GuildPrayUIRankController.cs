/// <summary>
/// The guild prayer screen's part for the contribution ranking; the screen clears it with the others.
/// </summary>
public class GuildPrayUIRankController : UIControllerBase
{
}
