/*
 * Mission event with no data, always reporting its name as StardustCreated.
 */
using UnityEngine;
using Platform.MissionSystem;

public class StardustCreatedEvent : IMissionEvent
{
    public StardustCreatedEvent()
    {
    }

    public string GetEventName()
    {
        return "StardustCreated";
    }
}
