using UnityEngine;

/// <summary>
/// The merchant of the star map, whose stall shows once the player has rescued it.
/// </summary>
public class MerchantManager : MonoBehaviour
{
	[SerializeField]
	private GameObject m_merchantStall = null;

	public static MerchantManager Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void Init()
	{
		PersistManager.PlayerData playerData = PersistManager.Instance().GetPlayerData();
		if (m_merchantStall != null)
		{
			m_merchantStall.SetActive(playerData.m_merchantRescued);
		}
	}
}
