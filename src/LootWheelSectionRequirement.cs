/// <summary>
/// Passes when the participant's LootWheelSectionData section equals m_section exactly;
/// participants without that data fail both validation and the test.
/// </summary>
public class LootWheelSectionRequirement : Requirement
{
    /// <summary>
    /// Defaults to 0, so a requirement left unset matches only section 0.
    /// </summary>
    public int m_section;
		
  	public LootWheelSectionRequirement()
  	{
  	}
		
  	public override bool ValidateRequirement(EventParticipant a_participant)
  	{
        LootWheelSectionData data = a_participant.GetDataByType<LootWheelSectionData>();
        if (null == data)
        {
            return false;
        }

        return true;
  	}
		
  	public override bool TestRequirement(EventParticipant a_participant)
  	{
        LootWheelSectionData data = a_participant.GetDataByType<LootWheelSectionData>();
        if (null == data)
        {
            return false;
        }

        return data.m_section == m_section;
  	}
}
