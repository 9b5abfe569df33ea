using System;
using System.Collections.Generic;

/// <summary>
/// The table of a stream's indexed values: each distinct value gets an index the first time it is
/// written, so that repeats are written as the index alone.
/// </summary>
public class IndexedDictionary : BinaryBuffer.IDictionary
{
	private readonly Dictionary<KeyValuePair<Type, object>, uint> m_indices = new Dictionary<KeyValuePair<Type, object>, uint>();
	private readonly Dictionary<uint, object> m_values = new Dictionary<uint, object>();

	/// <summary>
	/// The index of a_value, given a new one if the value wasn't seen; true when it is new.
	/// </summary>
	public bool GetIndex<T>(T a_value, out uint a_index)
	{
		KeyValuePair<Type, object> key = new KeyValuePair<Type, object>(typeof(T), a_value);
		if (m_indices.TryGetValue(key, out a_index))
		{
			return false;
		}
		a_index = (uint)m_values.Count;
		m_indices[key] = a_index;
		m_values[a_index] = a_value;
		return true;
	}

	/// <summary>
	/// The value at a_index, in a_value; false when the index isn't set.
	/// </summary>
	public bool GetValue<T>(uint a_index, ref T a_value)
	{
		object value;
		if (!m_values.TryGetValue(a_index, out value) || !(value is T))
		{
			return false;
		}
		a_value = (T)value;
		return true;
	}

	/// <summary>
	/// Sets the value at a_index, as read from a stream; false when the index holds another value.
	/// </summary>
	public bool SetValue<T>(uint a_index, T a_value)
	{
		object value;
		if (m_values.TryGetValue(a_index, out value))
		{
			return Equals(value, a_value);
		}
		m_values[a_index] = a_value;
		m_indices[new KeyValuePair<Type, object>(typeof(T), a_value)] = a_index;
		return true;
	}
}
