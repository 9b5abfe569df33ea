using System;

// No Particle FX, Just give Action Points
// Used for Combo Attacks bonus Rewards
[PropertyFlags (PropertyFlags.PF_SAVE)]
public class ActionPointResult : Result
{	
    // Number of AP on a S, M, and L Combo
    public DataPointRef m_fActionPointsPerTile = 1.0f;
    // Number of tiles matched before any bonus applys
    public int m_nMultiplierTile = 3;
    // Bonus that kicks in after m_nMultiplierTile
    // Precent 0-1
    public DataPointRef m_fMultiplierPerTile = 0.0f;
	
	public ActionPointResult()
	{
	}
	
	public override bool RunResult(EventParticipant a_participant)
	{
		ComboData pComboData = a_participant.GetDataByType<ComboData>();
        if (null == pComboData || null == pComboData.m_SelectedTiles)
        {
            return false;
        }

        UserData pUserData = a_participant.GetDataByType<UserData>();
        if (null == pUserData)
        {
            return false;
        }

        Character pCharacter = pUserData.m_pUser.GetComponent<Character>();
        if (null == pCharacter)
        {
            return false;
        }

        float fActionPoints = 0.0f;
		int nTileCount = 0;
		for(int i = 0; i < pComboData.m_SelectedTiles.Length; i ++)
		{
			nTileCount++;
			fActionPoints += m_fActionPointsPerTile;
			if(nTileCount > m_nMultiplierTile){
				fActionPoints += (m_fActionPointsPerTile * m_fMultiplierPerTile);
			}
		}
        pCharacter.AddActionPoints((int)fActionPoints);

        return (true);
	}
}
