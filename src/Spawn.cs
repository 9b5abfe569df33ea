using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Brings a new enemy into the battle: on the spawn point its user reserved when it chose the
/// ability, else on the first free point of m_sSpawnPointIDs.
/// </summary>
[PropertyFlags(PropertyFlags.PF_SAVE)]
public class Spawn : AbilityAction
{
	[TemplateIDField(typeof(GameObject), "Mob", "Enemy prefab to spawn.")]
	public int m_nMobTID;
	public List<string> m_sSpawnPointIDs = new List<string>();

	public override void OnExecute(AbilityContext a_pContext)
	{
		TurnManager turnManager = TurnManager.sm_Instance;
		string spawnPointID = turnManager.Encounter != null ? turnManager.Encounter.SpawnEnemyManager.TakeSpawnPoint(a_pContext.m_pUserOfAbility) : null;
		if (spawnPointID == null)
		{
			spawnPointID = m_sSpawnPointIDs.Find(a_id =>
			{
				Transform point = GameObjectTools.FindChild(turnManager.BattleGround, a_id);
				return point != null && !TurnManagerHelpers.CheckSpawnPointOccupied(point, a_id);
			});
		}
		m_success = spawnPointID != null && turnManager.SpawnEnemy(m_nMobTID, spawnPointID) != null;
	}
}
