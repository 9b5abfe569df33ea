using UnityEngine;
using System.Collections.Generic;

public static class TutorialCheckpoints
{
    // tutorial completion checkpoints
    public const int STARMAP_WELCOME_ID						= 630;   // done on first portal mission win
	public const int LAST_TUTORIAL_3_MAP_TUTORIAL_ID		= 350;	// done on map win, marks the last tutorial done on the third map tutorial (of 3 total)
	public const int STARMAP_POST_MAP_2_ID					= 645;	// done on starmap tutorial close, marks the completion of the 4th map tutorial (of 4 total)
	public const int MAIN_DECK_HATCH_ID						= 660;	// done on main deck hatch interaction tutorial
	public const int UPGRADE_ABILITIES_ID					= 670;	// done on upgrade abilities completion
	public const int MAIN_DECK_STARMAP_ID					= 680;	// done when returning to starmap
    public const int STARMAP_FINAL_ID                       = 690;

    private static readonly Dictionary<TUTORIAL_CHECKPOINT, int> m_tutorialCheckpoints = new Dictionary<TUTORIAL_CHECKPOINT, int>
    {
		{ TUTORIAL_CHECKPOINT.MAP_3_COMPLETE, LAST_TUTORIAL_3_MAP_TUTORIAL_ID },
        { TUTORIAL_CHECKPOINT.FLOW_TO_SCIENCE_BAY_COMPLETE, MAIN_DECK_HATCH_ID },
        { TUTORIAL_CHECKPOINT.UPGRADE_ABILITIES_COMPLETE, UPGRADE_ABILITIES_ID },
		{ TUTORIAL_CHECKPOINT.TUTORIAL_COMPLETE, STARMAP_FINAL_ID }
    };
		
	public static bool IsCheckpointComplete(TUTORIAL_CHECKPOINT a_checkpoint)
    {
        int tutorialVal = 0;
        if(m_tutorialCheckpoints.TryGetValue(a_checkpoint, out tutorialVal))
        {
            return PersistManager.Instance().GetPlayerData().TutorialSeen(tutorialVal) || PersistManager.Instance().GetPlayerData().m_markAllTutorialsSeen;
        }
        return false;
    }
	
	public static bool IsTutorialFinished()
    {
		const TUTORIAL_CHECKPOINT a_checkpoint = TUTORIAL_CHECKPOINT.TUTORIAL_COMPLETE;
		
		return IsCheckpointComplete(a_checkpoint);
    }
}
