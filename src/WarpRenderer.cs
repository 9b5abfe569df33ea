/*
 * Keeps one warp effect instance at a time on an attach point. Each spawn method first destroys
 * the current effect, then instantiates its own prefab under the attach point.
 */
using UnityEngine;

public class WarpRenderer : MonoBehaviour
{
	[SerializeField]
	protected GameObject m_attachPoint;
	[SerializeField]
	protected GameObject m_longWarpEffect;
	[SerializeField]
	protected GameObject m_shortWarpEffect;
	[SerializeField]
	protected GameObject m_reverseShortWarpEffect;

	private GameObject m_activeWarp;
	
	public void RemoveWarp()
	{
		// The field is not nulled after Destroy; the next spawn overwrites it.
		if( m_activeWarp != null )
		{
			Destroy( m_activeWarp );
		}
	}
	
	public void SpawnLongWarp()
	{
		RemoveWarp();
		m_activeWarp = Spawn( m_longWarpEffect, m_attachPoint );
	}
	
	public void SpawnShortWarp()
	{
		RemoveWarp();
		m_activeWarp = Spawn( m_shortWarpEffect, m_attachPoint );
	}
	
	public void SpawnReverseShortWarp()
	{
		RemoveWarp();
		m_activeWarp = Spawn( m_reverseShortWarpEffect, m_attachPoint );
	}
	
	/// <summary>
	/// The parameters shadow the fields of the same names. The spawn is moved to the first child of
	/// the attach point, which in a UI hierarchy draws it beneath its siblings.
	/// </summary>
	private GameObject Spawn( GameObject m_prefab, GameObject m_attachPoint  )
	{
		GameObject spawned = Instantiate( m_prefab ) as GameObject;
		if( m_attachPoint != null )
		{
			spawned.transform.SetParent( m_attachPoint.transform, false );
		}

		spawned.transform.SetAsFirstSibling();
		return spawned;
	}
}
