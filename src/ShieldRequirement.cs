/// <summary>
/// Supplies the ReqNumeric comparison with the user Character's shield. When m_bPercent is set,
/// this is current shield as a percentage of the SHIELD attribute; otherwise it is the missing
/// shield, meaning the attribute minus current shield. The value is invalid when there is no user
/// or Character.
/// </summary>
public class ShieldRequirement : ReqNumeric
{
	public bool m_bPercent = true;
	
	public ShieldRequirement()
	{
	}

    override protected float GetNumericArgument(EventParticipant a_participant, ref bool a_valid)
    {
        UserData pUserData = a_participant.GetDataByType<UserData>();
        if (null != pUserData && null != pUserData.m_pUser)
        {
            Character pCharacter = pUserData.m_pUser.GetComponent<Character>();
            if (null != pCharacter)
            {
                a_valid = true;
                if (m_bPercent == true)    
                {
                    float fMaxShield = pCharacter.GetAttribute(AttributeType.SHIELD, true);
                    // A zero or negative maximum yields 0 instead of dividing; e.g. a maximum of 0
                    // gives 0 whatever the current shield is.
                    if (fMaxShield <= 0.0f)
                    {
                        return 0.0f;
                    }
                    return (pCharacter.CurrentShield / fMaxShield) * 100.0f;
                }
                else
                {
                    // For example, a maximum shield of 50 with a current shield of 20 gives 30.
                    return (pCharacter.GetAttribute(AttributeType.SHIELD, true) - pCharacter.CurrentShield);
                }
            }
        }

        a_valid = false;
        return (0);
    }
}
