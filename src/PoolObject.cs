/*
 * Holds a link to another GameObject so pooled objects can be chained one after another. The link
 * is cleared when this object is destroyed.
 */
using UnityEngine;

/// <summary>
/// Pool object, used to allow objects to be pooled up for recuing later.
/// require by ObjectPool.cs
/// </summary>
public class PoolObject : MonoBehaviour 
{
	private	GameObject	m_next;

	/// <summary>
	/// Gets or sets the next object.
	/// </summary>
	/// <value>The next object.</value>
	public	GameObject	NextObject
	{
		get
		{
			return m_next;
		}
		set
		{
			m_next	= value;
		}
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	private void OnDestroy()
	{
		this.m_next	= null;
	}
}
