/*
 * Mission event with no data, always reporting its name as RescueCat.
 */
using UnityEngine;
using Platform.MissionSystem;

public class RescueCatEvent : IMissionEvent
{

    public RescueCatEvent()
    {
    }

    public string GetEventName()
    {
        return "RescueCat";
    }
}
