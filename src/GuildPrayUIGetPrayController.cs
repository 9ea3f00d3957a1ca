/// <summary>
/// The guild prayer screen's part for the prayer count purchase; the screen clears it with the others.
/// </summary>
public class GuildPrayUIGetPrayController : UIControllerBase
{
}
