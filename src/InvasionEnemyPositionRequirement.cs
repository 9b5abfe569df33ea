/*
 * Matches the enemy position carried in the participant's InvasionEnemyPositionData against a
 * configured position.
 */
using UnityEngine;

public class InvasionEnemyPositionRequirement : Requirement
{
	/// <summary>
	/// -1 matches every position; any other value must equal the data's m_position exactly.
	/// </summary>
	public int m_position = -1;
		
	public InvasionEnemyPositionRequirement()
	{
	}
		
	/// <summary>
	/// Only participants that carry InvasionEnemyPositionData qualify.
	/// </summary>
	public override bool ValidateRequirement(EventParticipant a_participant)
	{
		InvasionEnemyPositionData data = a_participant.GetDataByType<InvasionEnemyPositionData>();
		if(null == data){
			return false;
		}

		return true;
	}
		
	public override bool TestRequirement(EventParticipant a_participant)
	{
		InvasionEnemyPositionData data = a_participant.GetDataByType<InvasionEnemyPositionData>();
		if(null == data){
			return false;
		}

		if(m_position == -1){
			return true;
		}
		return m_position == data.m_position;
	}
}
