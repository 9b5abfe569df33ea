using System;
using UnityEngine;

/// <summary>
/// One serialized object of T or of any subclass of T, which keeps its own class.
/// </summary>
[Serializable]
public class SerializedObject<T> where T : class
{
	[SerializeField]
	private T m_object;

	public object GetObject()
	{
		return m_object;
	}
}
