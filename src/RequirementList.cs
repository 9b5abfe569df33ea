using System;

/// <summary>
/// The requirements that an event's participant must all meet.
/// </summary>
[Serializable]
public class RequirementList
{
	public SerializedList m_requirements = new SerializedList(typeof(Requirement));

	public SerializedList GetRequirements()
	{
		return m_requirements;
	}

	/// <summary>Passes when every requirement can be tested on a_participant and passes; an empty list passes.</summary>
	public bool TestRequirement(EventParticipant a_participant)
	{
		foreach (Requirement requirement in m_requirements)
		{
			if (!requirement.ValidateRequirement(a_participant) || !requirement.TestRequirement(a_participant))
			{
				return false;
			}
		}
		return true;
	}
}
