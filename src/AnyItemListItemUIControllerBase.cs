/// <summary>
/// Base of the rows of the item lists.
/// </summary>
public class AnyItemListItemUIControllerBase : UIControllerBase
{
}
