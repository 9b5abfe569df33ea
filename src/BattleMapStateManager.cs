using UnityEngine;

/// <summary>
/// Switches the battle scene between the encounter map and a battle: the map objects show while no
/// battle is on, the battle objects while one is.
/// </summary>
public class BattleMapStateManager
{
	private GameObject[] m_mapObjects;
	private GameObject[] m_battleObjects;

	public bool InBattle { get; private set; }

	public BattleMapStateManager(GameObject[] a_mapObjects, GameObject[] a_battleObjects)
	{
		m_mapObjects = a_mapObjects;
		m_battleObjects = a_battleObjects;
	}

	public void ShowBattle(bool a_battle)
	{
		InBattle = a_battle;
		foreach (GameObject mapObject in m_mapObjects)
		{
			if (mapObject != null)
			{
				mapObject.SetActive(!a_battle);
			}
		}
		foreach (GameObject battleObject in m_battleObjects)
		{
			if (battleObject != null)
			{
				battleObject.SetActive(a_battle);
			}
		}
	}
}
