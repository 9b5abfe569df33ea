/*
 * Keeps items as plain objects in one list, beside the assembly-qualified name of the type they
 * share, and exposes them through the non-generic IList. The type is stored as a string so it
 * serializes, and GetListType turns it back into a Type. Add and the indexer do not check items
 * against that type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A serialized list of objects of any subclass of its list type (results, requirements, actions,
/// conditions): each item keeps its own class.
/// </summary>
[Serializable]
public class SerializedList : IList
{
	[SerializeField]
	private string m_listType;

	[SerializeField]
	private List<object> m_list = new List<object>();

	public SerializedList()
	{
	}

	public SerializedList(Type a_listType)
	{
		SetListType(a_listType);
	}

	/// <summary>The type that every item is or derives from.</summary>
	public Type GetListType()
	{
		// Null both when no type was set and when the stored name no longer resolves, because
		// Type.GetType(string) returns null rather than throwing.
		return m_listType == null ? null : Type.GetType(m_listType);
	}

	public void SetListType(Type a_listType)
	{
		m_listType = a_listType == null ? null : a_listType.AssemblyQualifiedName;
	}

	public object this[int a_index]
	{
		get { return m_list[a_index]; }
		set { m_list[a_index] = value; }
	}

	public int Count
	{
		get { return m_list.Count; }
	}

	public bool IsFixedSize
	{
		get { return false; }
	}

	public bool IsReadOnly
	{
		get { return false; }
	}

	public bool IsSynchronized
	{
		get { return false; }
	}

	public object SyncRoot
	{
		get { return m_list; }
	}

	public int Add(object a_value)
	{
		m_list.Add(a_value);
		// IList.Add must return the new item's index, so adding to a list of 2 items returns 2.
		return m_list.Count - 1;
	}

	public void Clear()
	{
		m_list.Clear();
	}

	public bool Contains(object a_value)
	{
		return m_list.Contains(a_value);
	}

	public int IndexOf(object a_value)
	{
		return m_list.IndexOf(a_value);
	}

	public void Insert(int a_index, object a_value)
	{
		m_list.Insert(a_index, a_value);
	}

	public void Remove(object a_value)
	{
		m_list.Remove(a_value);
	}

	public void RemoveAt(int a_index)
	{
		m_list.RemoveAt(a_index);
	}

	public void CopyTo(Array a_array, int a_index)
	{
		((ICollection)m_list).CopyTo(a_array, a_index);
	}

	public IEnumerator GetEnumerator()
	{
		return m_list.GetEnumerator();
	}
}
