using System;

public partial class IndexedValue<T>
{
	/// <summary>
	/// Orders by the wrapped value; a_obj may be another IndexedValue or a T, and anything else
	/// (null included) sorts first.
	/// </summary>
	public int CompareTo(object a_obj)
	{
		IndexedValue<T> other = a_obj as IndexedValue<T>;
		object value = other != null ? other.m_Value : a_obj;
		if (!(value is T))
		{
			return 1;
		}
		return m_Value == null ? -1 : m_Value.CompareTo(value);
	}
}
