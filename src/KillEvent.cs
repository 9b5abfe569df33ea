/*
 * Mission event with no data, always reporting its name as Kill.
 */
using UnityEngine;
using Platform.MissionSystem;

public class KillEvent : IMissionEvent
{
    public KillEvent()
    {
    }

    public string GetEventName()
    {
        return "Kill";
    }
}
