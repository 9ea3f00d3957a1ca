/// <summary>
/// The guild prayer screen's part for the top of the prayer screen; the screen clears it with the others.
/// </summary>
public class GuildPrayUITopController : UIControllerBase
{
}
