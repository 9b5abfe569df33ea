using UnityEngine;
using System.Collections.Generic;
using Platform.Logging;

public class SpawnRequirement : Requirement
{
	// The number of slots that need to be available for this requirement to be met.
	public int m_freeSlotsRequired = 1;
	
	// When the user has companions evolved, sometimes we want the new companion to come in and spawn
	// in an empty spot rather than replacing an existing companion. Most times will just leave this list empty
	// as it would allow spawning into any empty spot.
	public List<string> m_sSpawnPointIDs;

	public SpawnRequirement()
	{
        m_sSpawnPointIDs = new List<string>();
	}
	
	public override bool ValidateRequirement(EventParticipant a_participant)
	{
		return true;
	}
	
	public override bool TestRequirement(EventParticipant a_participant)
	{
		if (TurnManager.sm_Instance == null)
		{
			return false;
		}
		
		GameObject pBattleGround = TurnManager.sm_Instance.BattleGround;
		if (pBattleGround == null)
		{
			return false;
		}

        List<string> _additional_open_spawnpoints = new List<string>();

        if (null != TurnManager.sm_Instance)
        {
            var pAbilityData = a_participant.GetDataByType<AbilityData>();
            if (null != pAbilityData)
            {
                Ability _pAbility = pAbilityData.m_pAbility;
                if (_pAbility.UseIntelligentSpawning)
                {
                    Encounter pEncounter = TurnManager.sm_Instance.Encounter;
                    foreach (string sMonsterSpawnPointID in m_sSpawnPointIDs)
                    {
                        Transform pMonsterSpawnPoint = GameObjectTools.FindChild(TurnManager.sm_Instance.BattleGround, sMonsterSpawnPointID);
                        if (pMonsterSpawnPoint == null)
                        {
                            Platform.Logging.Logger.LogWarning("TurnManager", string.Format("Failed to find spawn point {0}.", sMonsterSpawnPointID));
                        }
                        else
                        {
                            bool bSpawnPointOccupied = TurnManagerHelpers.CheckSpawnPointOccupied(pMonsterSpawnPoint, sMonsterSpawnPointID);
                            if (!pEncounter.SpawnEnemyManager.ContainsSpawnPoint(sMonsterSpawnPointID) && !bSpawnPointOccupied)
                            {
                                _additional_open_spawnpoints.Add(sMonsterSpawnPointID);
                            }
                        }
                    }
                }
            }
        }

		int nFreeSlots = 0;
		foreach (string sCurrSpawnPoint in _additional_open_spawnpoints)
		{
			// Check that the given spawn point is available for use.
			Transform pSpawnPoint = GameObjectTools.FindChild(pBattleGround, sCurrSpawnPoint);
			if(pSpawnPoint == null)
			{
				Platform.Logging.Logger.LogWarning("SpawnRequirement", "No spawn point found with the ID: " + sCurrSpawnPoint);
				continue;
			}
			
			bool bSlotOccupied = false;
			if(pSpawnPoint.transform.childCount > 0){
				Transform child = pSpawnPoint.GetChild(0);
				if(child != null && child.gameObject != null){
					// If the child is alive, then that slot is not available.
					Character childPiece =  child.gameObject.GetComponent<Character>();
					bSlotOccupied = (childPiece != null && childPiece.IsAlive());
				}
			}
			
			if(!bSlotOccupied){
				nFreeSlots ++;
			}
		}
	
		return (nFreeSlots >= m_freeSlotsRequired);
	}
}
