/*
 * Repeat schedules; NEVER is zero and the default, and DAILY is the only other value.
 */
namespace Platform.MissionSystem
{
    public enum RepeatType
    {
        NEVER,
        DAILY,
    }
}
