
/*
 * Sort orders chosen by number, from Default (0) to SubStarDec (7).
 */
namespace Quaterex.ProjectM.ClientLogicData
{
	public enum SortType
	{
		Default = 0,
		Profession = 1,
		Hp = 2,
		Star = 3,
		Level = 4,
		Attack = 5,
        Type = 6,
        SubStarDec = 7,
	}
}
