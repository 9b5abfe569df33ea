namespace Platform.MissionSystem
{
	/// <summary>
	/// What a mission notification tells the player.
	/// </summary>
	public enum MissionState
	{
		NONE,
		MISSION_COMPLETED,
		MISSION_HURRY,
		MISSION_NEW,
		MISSION_UPDATED,
		MISSION_NEW_REWARDS,
	}
}
