/*
 * A saved event result that queues the user's ability in a chosen slot. The ability scale grows
 * with the number of selected combo tiles.
 */
using UnityEngine;

[PropertyFlags(PropertyFlags.PF_SAVE)]
public class UseAbilitySlotResult : Result
{
	public AbilitySlot m_eAbilitySlot = AbilitySlot.BASIC;

	public DataPointRef m_fAbilityScale= 1.0f;
	public DataPointRef m_fAbilityScalePerTile = 0.0f;
	public int m_nMultiplierTile = 3;
	public DataPointRef m_fMultiplierPerTile = 0.0f;

	public override bool RunResult(EventParticipant a_participant)
	{
		// Without a user with a Character component the result fails and nothing is queued.
		UserData      l_userData    = a_participant.GetDataByType<UserData>();
		if (l_userData == null || l_userData.m_pUser == null)
		{
			return false;
		}

		Character     l_userChar    = l_userData.m_pUser.GetComponent<Character>();
		if (l_userChar == null)
		{
			return false;
		}

		float fAbilityScale = m_fAbilityScale;

		ComboData l_tileData = a_participant.GetDataByType<ComboData>();
		if (l_tileData != null)
		{
			// Example: base 1.0, 0.1 per tile, threshold 3 and 0.5 per extra tile, with 5 tiles,
			// gives 1.0 + 0.5 + 0.5 × 2 = 2.5. Tiles at or below the threshold add only the
			// per-tile part.
			fAbilityScale += m_fAbilityScalePerTile * l_tileData.m_SelectedTiles.Length;

			if (l_tileData.m_SelectedTiles.Length > m_nMultiplierTile)
			{
				fAbilityScale += m_fMultiplierPerTile * (l_tileData.m_SelectedTiles.Length - m_nMultiplierTile);
			}
		}

		l_userChar.QueueUseAbility(m_eAbilitySlot, fAbilityScale);
		return true;
	}
}
