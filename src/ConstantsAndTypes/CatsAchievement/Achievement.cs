namespace ConstantsAndTypes.CatsAchievement
{
	/// <summary>An achievement; the analytics file names the type and uses none of it.</summary>
	public class Achievement
	{
	}
}
