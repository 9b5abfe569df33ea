using UnityEngine;

/// <summary>
/// The scene's object pools; Instance is null in a scene without one.
/// </summary>
public class PoolManager : MonoBehaviour
{
	[SerializeField]
	private ObjectPool m_comboIndicatorPool;

	public static PoolManager Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	public ObjectPool GetComboIndiccatorObjectPoolManager()
	{
		return m_comboIndicatorPool;
	}
}
