/// <summary>
/// The guild prayer screen's part for today's prayer kongfu; the screen clears it with the others.
/// </summary>
public class GuildPrayUITodayController : UIControllerBase
{
}
