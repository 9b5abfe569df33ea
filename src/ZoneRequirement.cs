/*
 * Feeds the map UI's current zone ID into an integer ReqNumericT comparison, and marks the value
 * invalid with 0 when no TurnManager exists.
 */
using UnityEngine;

public class ZoneRequirement : ReqNumericT<int>
{
	[HideInInspector]
	public bool m_bPercent = true;
	
	public ZoneRequirement()
	{}
	
	override protected int GetNumericArgument(EventParticipant a_participant, ref bool a_valid)
	{
        if ( TurnManager.sm_Instance != null )
        {
            return TurnManager.sm_Instance.MapUI.ZoneID;
        }
        a_valid = false;
        return (0);
	}
}
