/*
 * Mission event with no data, always reporting its name as DefeatPrimaryTarget.
 */
using UnityEngine;
using Platform.MissionSystem;

public class DefeatPrimaryTargetEvent : IMissionEvent
{
    public DefeatPrimaryTargetEvent()
    {
    }

    public string GetEventName()
    {
        return "DefeatPrimaryTarget";
    }
}
