/*
 * Mission event with no data, always reporting its name as CompanionDestroyed.
 */
using UnityEngine;
using Platform.MissionSystem;

public class CompanionDestroyedEvent : IMissionEvent
{
    public CompanionDestroyedEvent() { }

    public string GetEventName()
    {
        return "CompanionDestroyed";
    }
}
