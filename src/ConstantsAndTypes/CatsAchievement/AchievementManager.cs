namespace ConstantsAndTypes.CatsAchievement
{
	/// <summary>The achievements' manager; the analytics file names the type and uses none of it.</summary>
	public class AchievementManager
	{
	}
}
