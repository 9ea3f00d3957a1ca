/// <summary>
/// The sweep panel of a level screen; its owner only shows it and clears it.
/// </summary>
public class JuXianZhuangLevelActionUIController : UIControllerBase
{
}
