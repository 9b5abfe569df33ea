/// <summary>
/// Closes the mission manager
/// </summary>
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class CloseMissionManagerResult : Result
{
    //Close
    public override bool RunResult(EventParticipant a_participant)
    {
		if(StarMapUI.Instance != null)
            StarMapUI.Instance.OnCloseQuestUI();
        return false;
    }
}
