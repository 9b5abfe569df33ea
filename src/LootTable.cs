using UnityEngine;

/// <summary>
/// A table of loot on a prefab, loaded by template ID: results picked by weight, or nothing by
/// the roller's chance of nothing.
/// </summary>
public class LootTable : MonoBehaviour
{
	/// <summary>
	/// What one roll of a loot table gave; events carry it in LootResultData.
	/// </summary>
	public class LootResult
	{
		public Result m_pResult;
		/// <summary>How many the result granted: what it names, unless it sets it when it runs.</summary>
		public int m_nQuanity;

		public LootResult(Result a_pResult)
		{
			m_pResult = a_pResult;
			IRewardResult reward = a_pResult as IRewardResult;
			m_nQuanity = reward == null ? 1 : reward.GetQuantity();
		}
	}

	[SerializeField]
	private RandomResultList m_loot = new RandomResultList();

	public RandomResultList Loot
	{
		get { return m_loot; }
	}

	/// <summary>
	/// Rolls nothing with a_nNothingChance percent, else runs one result picked by weight for
	/// a_participant. Null when nothing was rolled or the result could not run.
	/// </summary>
	public LootResult RollLoot(int a_nNothingChance, EventParticipant a_participant)
	{
		if (Random.Range(0, 100) < a_nNothingChance)
		{
			return null;
		}
		Result picked = m_loot.PickResult();
		if (picked == null || !picked.TestConditions(a_participant))
		{
			return null;
		}
		LootResult loot = new LootResult(picked);
		a_participant.AddData(new LootResultData(loot));
		return picked.RunResult(a_participant) ? loot : null;
	}

	/// <summary>Whether any result of the table is a T.</summary>
	public bool HasResult<T>() where T : Result
	{
		foreach (Result result in m_loot.m_results)
		{
			if (result is T)
			{
				return true;
			}
		}
		return false;
	}
}
