/*
 * Mission event with no data, always reporting its name as CompleteExplore.
 */
using UnityEngine;
using Platform.MissionSystem;

public class CompleteExploreEvent : IMissionEvent
{
    public CompleteExploreEvent()
    {
    }

    public string GetEventName()
    {
        return "CompleteExplore";
    }
}
