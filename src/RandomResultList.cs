using System;
using System.Collections.Generic;

/// <summary>
/// A result list that runs one of its results, picked at random by weight.
/// </summary>
[Serializable]
public class RandomResultList : ResultList
{
	/// <summary>The weight of the result at the same index; a result with no entry weighs 1.</summary>
	public List<float> m_weights = new List<float>();

	/// <summary>One result picked by weight, or null when no result weighs anything.</summary>
	public Result PickResult()
	{
		float total = 0.0f;
		for (int i = 0; i < m_results.Count; ++i)
		{
			total += GetWeight(i);
		}
		float roll = UnityEngine.Random.value * total;
		Result picked = null;
		for (int i = 0; i < m_results.Count; ++i)
		{
			float weight = GetWeight(i);
			if (weight <= 0.0f)
			{
				continue;
			}
			picked = GetResult(i);
			if (roll < weight)
			{
				break;
			}
			roll -= weight;
		}
		return picked;
	}

	/// <summary>Runs one result picked by weight, when a_participant meets its conditions.</summary>
	public override void RunResults(EventParticipant a_participant)
	{
		Result picked = PickResult();
		if (picked != null && picked.TestConditions(a_participant))
		{
			picked.RunResult(a_participant);
		}
	}

	private float GetWeight(int a_index)
	{
		return a_index < m_weights.Count ? m_weights[a_index] : 1.0f;
	}
}
