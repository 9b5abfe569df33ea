/*
 * Mission event with no data, always reporting its name as OpenTreasureChest.
 */
using UnityEngine;
using Platform.MissionSystem;

public class OpenTreasureChestEvent : IMissionEvent
{
    public OpenTreasureChestEvent()
    {
    }

    public string GetEventName()
    {
        return "OpenTreasureChest";
    }
}
