using System;

/// <summary>
/// One effect of the game's data (a reward, action points, ...), applied to the participant of an event.
/// </summary>
[Serializable]
[PropertyFlags(PropertyFlags.PF_SAVE)]
public abstract class Result
{
	/// <summary>What the participant must meet for the result to apply.</summary>
	public RequirementList m_conditions = new RequirementList();

	public bool TestConditions(EventParticipant a_participant)
	{
		return m_conditions.TestRequirement(a_participant);
	}

	/// <summary>Applies the result to a_participant; false when it could not.</summary>
	public abstract bool RunResult(EventParticipant a_participant);
}
