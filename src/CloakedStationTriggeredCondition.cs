using System;
using UnityEngine;

[Serializable]
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class CloakedStationTriggeredCondition : PopupCondition
{
    public override bool IsSatisfied()
    {
        return m_NOT ^ (PersistManager.Instance().GetPlayerData().Beacons > 0);
    }
}
