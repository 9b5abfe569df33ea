namespace EncounterMap.Objectives
{
	/// <summary>
	/// Win by finding the way off the map's last level.
	/// </summary>
	public class ExploreObjective : Objective
	{
	}
}
