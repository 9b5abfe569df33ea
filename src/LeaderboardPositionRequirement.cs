/*
 * Checks the participant's leaderboard placement, taken from LeaderboardPositionData, against a
 * configured place, with AnyPlace accepting every placement.
 */
using Platform.Logging;

public class LeaderboardPositionRequirement : Requirement
{
    public LeaderboardPosition m_position = LeaderboardPosition.AnyPlace;

    /// <summary>
    /// Values 0 to 2 are the top three places in order; AnyPlace is 3 and matches regardless of the
    /// data's position.
    /// </summary>
    public enum LeaderboardPosition : int
    {
        FirstPlace = 0,
        SecondPlace = 1,
        ThirdPlace = 2,
        AnyPlace = 3,
    }

  	public LeaderboardPositionRequirement()
  	{
  	}

    /// <summary>
    /// Only participants carrying LeaderboardPositionData qualify for this requirement.
    /// </summary>
    public override bool ValidateRequirement(EventParticipant a_participant)
    {
        LeaderboardPositionData data = a_participant.GetDataByType<LeaderboardPositionData>();
        if (null == data)
        {
            return false;
        }

        return true;
    }
      
  	public override bool TestRequirement(EventParticipant a_participant)
  	{
        LeaderboardPositionData data = a_participant.GetDataByType<LeaderboardPositionData>();
        if (null == data)
        {
            return false;
        }

        switch (m_position)
        {
            case LeaderboardPosition.FirstPlace:
                
                if (data.m_position == 0)
                {
                    return true;
                }

                break;

            case LeaderboardPosition.SecondPlace:
                
                if (data.m_position == LeaderboardPosition.SecondPlace)
                {
                    return true;
                }

                break;

            case LeaderboardPosition.ThirdPlace:

                if (data.m_position == LeaderboardPosition.ThirdPlace)
                {
                    return true;
                }

                break;

            case LeaderboardPosition.AnyPlace:
                
                // AnyPlace succeeds without reading the position, but the data must still be
                // present because of the null check above.
                return true;

            // Reached only when m_position is outside the four named values, e.g. a cast int of 7;
            // it logs an error and falls through to false.
            default:
                Logger.LogError("LeaderboardPositionRequirement", "unspecified or unhandled position " + m_position);
                break;
        }

        return false;
  	}	
}
