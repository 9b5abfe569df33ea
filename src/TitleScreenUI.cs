using UnityEngine;

/// <summary>
/// The title screen's part that other screens use: going back into the encounter map the player left.
/// </summary>
public class TitleScreenUI : MonoBehaviour
{
	/// <summary>Set when the patch screen found the device banned.</summary>
	public static bool sm_userBannedInSplash;

	/// <summary>Loads the battle scene, which goes on with the encounter map in progress; false when there is none.</summary>
	public static bool RestartInProgressEncounter()
	{
		PersistManager.PlayerData playerData = PersistManager.Instance().GetPlayerData();
		if (playerData == null || playerData.m_pEncounterMap == null || playerData.m_pEncounterMap.m_nEncounterMapID == 0)
		{
			return false;
		}
		LevelLoader.Instance.LoadLevel(GlobalRules.BATTLE, true, true);
		return true;
	}
}
