using System.Collections.Generic;

/// <summary>
/// The battleground spawn points that enemies' chosen spawn abilities have reserved.
/// </summary>
public class SpawnEnemyManager
{
	private Dictionary<string, Character> m_reserved = new Dictionary<string, Character>();

	public bool ContainsSpawnPoint(string a_spawnPointID)
	{
		return m_reserved.ContainsKey(a_spawnPointID);
	}

	public void AddAbilityOccupiedSpawnPoints(Character a_user, string a_spawnPointID)
	{
		m_reserved[a_spawnPointID] = a_user;
	}

	/// <summary>
	/// Frees and returns a spawn point that a_user reserved, or null.
	/// </summary>
	public string TakeSpawnPoint(Character a_user)
	{
		foreach (KeyValuePair<string, Character> entry in m_reserved)
		{
			if (entry.Value == a_user)
			{
				m_reserved.Remove(entry.Key);
				return entry.Key;
			}
		}
		return null;
	}
}
