/// <summary>
/// Points of the tutorial that other parts of the game wait for (TutorialCheckpoints).
/// </summary>
public enum TUTORIAL_CHECKPOINT
{
	MAP_3_COMPLETE,
	FLOW_TO_SCIENCE_BAY_COMPLETE,
	UPGRADE_ABILITIES_COMPLETE,
	TUTORIAL_COMPLETE,
}
