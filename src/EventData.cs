/// <summary>
/// One piece of data that an event carries (the user, the selected tiles, the rewards, ...). An
/// EventParticipant holds them, and requirements and results read them back by type.
/// </summary>
public abstract class EventData
{
}
