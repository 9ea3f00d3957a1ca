/// <summary>
/// The guild prayer screen's part for the prayer sister; the screen clears it with the others.
/// </summary>
public class GuildPrayUISisterController : UIControllerBase
{
}
