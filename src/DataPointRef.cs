using System;
using System.Globalization;

/// <summary>
/// A tunable number in the game's data. It reads and converts as the float it holds.
/// </summary>
[Serializable]
public class DataPointRef
{
	public float m_Data;

	public DataPointRef()
	{
	}

	public DataPointRef(float a_data)
	{
		m_Data = a_data;
	}

	public static implicit operator DataPointRef(float a_data)
	{
		return new DataPointRef(a_data);
	}

	public static implicit operator float(DataPointRef a_ref)
	{
		return a_ref.m_Data;
	}

	public override string ToString()
	{
		return m_Data.ToString(CultureInfo.InvariantCulture);
	}
}
