using System;

/// <summary>
/// One condition of the game's data, tested on the participant of an event.
/// </summary>
[Serializable]
[PropertyFlags(PropertyFlags.PF_SAVE)]
public abstract class Requirement
{
	/// <summary>Whether a_participant holds the data this requirement reads; one that can't be tested fails.</summary>
	public virtual bool ValidateRequirement(EventParticipant a_participant)
	{
		return true;
	}

	public abstract bool TestRequirement(EventParticipant a_participant);
}
