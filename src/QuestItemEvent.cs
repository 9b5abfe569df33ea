/*
 * Mission event with no data, always reporting its name as QuestItem.
 */
using UnityEngine;
using Platform.MissionSystem;

public class QuestItemEvent : IMissionEvent
{

    public QuestItemEvent()
    {
    }

    public string GetEventName()
    {
        return "QuestItem";
    }
}
