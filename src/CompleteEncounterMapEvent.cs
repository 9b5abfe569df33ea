/*
 * Mission event with no data, always reporting its name as CompleteEncounterMap.
 */
using UnityEngine;
using Platform.MissionSystem;

public class CompleteEncounterMapEvent : IMissionEvent
{
    public CompleteEncounterMapEvent()
    {
    }

    public string GetEventName()
    {
        return "CompleteEncounterMap";
    }
}
