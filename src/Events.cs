/*
 * EventData payloads, each carrying at most one public field, that an EventParticipant can hold.
 * The requirements in this program fetch UserData and MapGameObjectData from a participant by
 * type. Every class has a parameterless constructor alongside the one that fills the field.
 * LootCompanionData carries no data, so its presence alone is the signal.
 */
using UnityEngine;

public class ComboData : EventData
{
	public GameObject[] m_SelectedTiles;
	public ComboData() {}
	public ComboData(GameObject[] a_SelectedTiles)
	{
		m_SelectedTiles = a_SelectedTiles;
	}
}

public class UserData : EventData
	{
		public GameObject m_pUser;
		public UserData() {}
		public UserData(GameObject a_pUser)
		{
			m_pUser = a_pUser;
		}
	}


public class AbilityData : EventData
{
	public Ability m_pAbility;
	public AbilityData() {}
	public AbilityData(Ability a_pAbility)
	{
		m_pAbility = a_pAbility;
	}
}


public class TargetData : EventData
{
	public GameObject[] m_pTargets;
	public TargetData() {}
	public TargetData(GameObject[] a_pTargets)
	{
		m_pTargets = a_pTargets;
	}

	/// <summary>
	/// Wraps a single target in a one-element array, so readers of m_pTargets handle one target and
	/// many targets the same way.
	/// </summary>
	public TargetData(GameObject a_pTarget)
	{
		m_pTargets = new GameObject[1];
		m_pTargets[0] = a_pTarget;
	}
}


public class MapData : EventData
{
	public EncounterMap.Map m_pMap;
	public MapData() {}
	public MapData(EncounterMap.Map a_pMap)
	{
		m_pMap = a_pMap;
	}
}


public class MapGameObjectData : EventData
{
   /// <summary>
   /// Holds the map's template ID. The encounter requirements treat 0 as missing and fail.
   /// </summary>
   public int m_mapTemplateId;
	public MapGameObjectData() {}
	public MapGameObjectData(int a_mapTemplateId)
	{
      m_mapTemplateId = a_mapTemplateId;
	}
}

public class LootResultData : EventData
{
	public LootTable.LootResult m_pResult;
	public LootResultData() {}
	public LootResultData(LootTable.LootResult a_pResult)
	{
		m_pResult = a_pResult;
	}
}

public class LootContainerData : EventData
{
	public LootContainer m_pResult;
	public LootContainerData() {}
	public LootContainerData(LootContainer a_pResult)
	{
		m_pResult = a_pResult;
	}
}

public class LeaderboardPositionData : EventData
{
	public LeaderboardPositionRequirement.LeaderboardPosition m_position;
	public LeaderboardPositionData() {}
	public LeaderboardPositionData(LeaderboardPositionRequirement.LeaderboardPosition a_position)
	{
		m_position = a_position;
	}
}

public class InvasionEnemyPositionData : EventData
{
	public int m_position;
	public InvasionEnemyPositionData() {}
	public InvasionEnemyPositionData(int a_position)
	{
		m_position = a_position;
	}
}

public class LootCompanionData : EventData
{
	public LootCompanionData() {}
}
