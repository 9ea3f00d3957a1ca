/// <summary>
/// Holds a name, two IDs and a property string as a value type.
/// </summary>
public struct jingMaiRewardInfo
{
    public string Name;
    public int JingMaiID;
    public int ChongID;
    public string propertyStr;
}
