using UnityEngine;

/// <summary>
/// Instances of one prefab kept for reuse: a deactivated instance is linked through its PoolObject
/// into the free list and handed out again before a new one is made.
/// </summary>
public class ObjectPool : MonoBehaviour
{
	[SerializeField]
	private GameObject m_prefab;

	private GameObject m_freeHead;

	public GameObject GetNextObject()
	{
		GameObject instance = m_freeHead;
		if (instance != null)
		{
			m_freeHead = instance.GetComponent<PoolObject>().NextObject;
		}
		else
		{
			instance = Instantiate(m_prefab) as GameObject;
			instance.AddComponent<PoolObject>();
		}
		instance.SetActive(true);
		return instance;
	}

	public void DeactivateObject(GameObject a_object)
	{
		a_object.SetActive(false);
		a_object.transform.SetParent(transform, false);
		a_object.GetComponent<PoolObject>().NextObject = m_freeHead;
		m_freeHead = a_object;
	}
}
