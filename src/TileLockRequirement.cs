/*
 * Supplies ReqNumeric with 0 and marks the value invalid on every call.
 */
using UnityEngine;
using localization;

public class TileLockRequirement : ReqNumeric
{
	public TileLockRequirement()
	{
	}

    protected override float GetNumericArgument( EventParticipant a_participant, ref bool a_valid)
    {
        a_valid = false;
        return (0);
    }
}
