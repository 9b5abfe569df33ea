/// <summary>
/// How the quest window's story mission panel shows: in progress, ready to claim, or claimed.
/// </summary>
public enum MainMissionState
{
	IDLE,
	READY,
	COMPLETE,
}
