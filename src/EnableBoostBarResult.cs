/*
 * A battle-scene result whose RunResult succeeds only while a TurnManager instance exists, and
 * returns false otherwise.
 */
using UnityEngine;

[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
class EnableBoostBarResult : Result
{
    public bool      m_enableBoostBar  = true;

    public override bool RunResult(EventParticipant a_participant)
    {
        if (TurnManager.sm_Instance == null)
        {
            return false;
        }
        else
        {
            return true;
        }
    }
}
