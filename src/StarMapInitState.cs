/// <summary>
/// How far the star map's intro has got: offers, story dialogs, the main mission and its rewards.
/// </summary>
public enum StarMapInitState
{
	INITIALIZING,
	DMHI_OFFER_SHOWING,
	STORY_DIALOGS_SHOWING,
	COMPLETE_MAIN_MISSION,
	COLLECTING_MISSION_REWARDS,
	FINISHED
}
