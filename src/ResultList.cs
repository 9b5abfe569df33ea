using System;

/// <summary>
/// The results that an event applies to its participant.
/// </summary>
[Serializable]
public class ResultList
{
	public SerializedList m_results = new SerializedList(typeof(Result));

	/// <summary>The result at a_index, or null when that entry is no Result.</summary>
	public Result GetResult(int a_index)
	{
		return m_results[a_index] as Result;
	}

	/// <summary>Runs, in order, each result whose conditions a_participant meets.</summary>
	public virtual void RunResults(EventParticipant a_participant)
	{
		foreach (Result result in m_results)
		{
			if (result != null && result.TestConditions(a_participant))
			{
				result.RunResult(a_participant);
			}
		}
	}
}
