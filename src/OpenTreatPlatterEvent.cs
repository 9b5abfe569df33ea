/*
 * Mission event with no data, always reporting its name as OpenTreatPlatter.
 */
using UnityEngine;
using Platform.MissionSystem;

public class OpenTreatPlatterEvent : IMissionEvent
{
    public OpenTreatPlatterEvent()
    {
    }

    public string GetEventName()
    {
        return "OpenTreatPlatter";
    }
}
