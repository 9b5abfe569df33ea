using System;

/// <summary>
/// A result that runs one result picked by weight from its list. PrerollLoot can pick it before the
/// run, so that the reward can be shown (and seeded) ahead.
/// </summary>
[Serializable]
[PropertyFlags(PropertyFlags.PF_SAVE)]
public class RandomResultListResult : Result
{
	public RandomResultList m_resultList = new RandomResultList();

	private Result m_pickedResult;

	/// <summary>The reward the next run grants, once PrerollLoot picked it; null before.</summary>
	public IRewardResult RewardResult
	{
		get { return m_pickedResult as IRewardResult; }
	}

	/// <summary>Picks the result of the next run, unless one is picked already and a_force is false.</summary>
	public void PrerollLoot(bool a_force)
	{
		if (a_force || m_pickedResult == null)
		{
			m_pickedResult = m_resultList.PickResult();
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
