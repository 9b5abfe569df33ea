/*
 * Inspector view of persisted state. Start stores the PersistManager and registers OnPersistReady,
 * which copies the player data into a serialized field once persistence is ready.
 */
using UnityEngine;

public class PersistDebugView : MonoBehaviour
{
	[SerializeField]
	PersistManager.PlayerData m_playerData;
	[SerializeField]
	PersistManager m_persistManager;
	
	public void Start()
	{
		m_persistManager = PersistManager.Instance();
		PersistManager.Instance().AddOnPersistReadyDelegate(OnPersistReady);
	}
	
	public void OnPersistReady()
	{
		m_playerData = PersistManager.Instance().GetPlayerData();
	}
}
