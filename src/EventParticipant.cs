using System;
using System.Collections.Generic;

/// <summary>
/// The data of one event, handed to requirements and results: each asks for the data it needs by type.
/// </summary>
public class EventParticipant
{
	private List<EventData> m_data = new List<EventData>();

	public void AddData(EventData a_data)
	{
		m_data.Add(a_data);
	}

	/// <summary>The first data of type T that was added, or null when there is none.</summary>
	public T GetDataByType<T>() where T : EventData
	{
		foreach (EventData data in m_data)
		{
			T found = data as T;
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>As GetDataByType, for data the caller can't go without: throws when there is none.</summary>
	public T GetRequiredDataByType<T>() where T : EventData
	{
		T found = GetDataByType<T>();
		if (found == null)
		{
			throw new InvalidOperationException("EventParticipant holds no " + typeof(T).Name);
		}
		return found;
	}
}
