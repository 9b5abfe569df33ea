/*
 * Feeds the player's persisted absolute last zone ID into the integer ReqNumericT comparison, and
 * reports the value invalid until PersistManager and its player data exist.
 */
using UnityEngine;

public class LastZoneCompleteRequirement : ReqNumericT<int>
{
  [HideInInspector]
  public bool m_bPercent = false;

  public LastZoneCompleteRequirement()
  {}

  protected override int GetNumericArgument(EventParticipant a_participant, ref bool a_valid)
  {
    if( PersistManager.Instance() == null ||
        PersistManager.Instance().GetPlayerData() == null )
         {
           a_valid = false;
           return 0;
         }

    a_valid = true;
    return PersistManager.Instance().GetPlayerData().m_AbsoluteLastZoneId;
  }
}
