/*
 * True once the player data records at least one beacon, inverted by m_NOT. Without player data it
 * returns false whatever m_NOT holds.
 */
using System;
using UnityEngine;

[Serializable]
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class CloakedStationTriggeredCondition : PopupCondition
{
    public override bool IsSatisfied()
    {
        PersistManager.PlayerData playerData = PersistManager.Instance().GetPlayerData();
        if (playerData == null)
        {
            return false;
        }
        return m_NOT ^ (playerData.Beacons > 0);
    }
}
