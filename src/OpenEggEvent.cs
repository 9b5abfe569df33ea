/*
 * Mission event with no data, always reporting its name as OpenEgg.
 */
using UnityEngine;
using Platform.MissionSystem;

public class OpenEggEvent : IMissionEvent
{
    public OpenEggEvent()
    {
    }

    public string GetEventName()
    {
        return "OpenEgg";
    }
}
