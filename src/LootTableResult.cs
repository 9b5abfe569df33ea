using System;
using UnityEngine;

/// <summary>
/// A result that runs one result of a loot table prefab, picked by weight. PrerollLoot can pick it
/// ahead, so that a seeded roll gives the same reward after a restart.
/// </summary>
[Serializable]
[PropertyFlags(PropertyFlags.PF_SAVE)]
public class LootTableResult : Result
{
	[TemplateIDField(typeof(GameObject), "Loot table", "Loot table prefab.")]
	public int m_lootTableTID;

	private Result m_pickedResult;

	/// <summary>Picks the result of the next run, unless one is picked already and a_force is false.</summary>
	public void PrerollLoot(bool a_force)
	{
		if (a_force || m_pickedResult == null)
		{
			GameObject prefab = AssetFactory.Instance().LoadAsset<GameObject>(m_lootTableTID);
			LootTable table = prefab != null ? prefab.GetComponent<LootTable>() : null;
			m_pickedResult = table != null ? table.Loot.PickResult() : null;
		}
	}

	/// <summary>Runs the picked result (picking one now when none is), and lets the next run pick again.</summary>
	public override bool RunResult(EventParticipant a_participant)
	{
		PrerollLoot(false);
		Result picked = m_pickedResult;
		m_pickedResult = null;
		return picked != null && picked.TestConditions(a_participant) && picked.RunResult(a_participant);
	}
}
