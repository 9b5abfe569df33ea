/*
 * Contract for mission events, which expose only a name string.
 */
namespace Platform.MissionSystem
{
    public interface IMissionEvent
    {
        string GetEventName();
    }
}
