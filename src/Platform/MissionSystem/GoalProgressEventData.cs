namespace Platform.MissionSystem
{
	/// <summary>
	/// The goal that a mission event is being tested for; a requirement may set its count itself.
	/// </summary>
	public class GoalProgressEventData : EventData
	{
		public GoalProgress progress;
	}
}
