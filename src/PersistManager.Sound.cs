using UnityEngine;

public partial class PersistManager
{
	public partial class PlayerData
	{
		/// <summary>The player's sound volume, 0 to 1.</summary>
		public float m_soundVolume = 1.0f;
	}

	/// <summary>
	/// Puts the sound volume back to the player's saved one, which a new scene's audio may have changed.
	/// </summary>
	public void SetSoundValuesFromSavedData()
	{
		if (m_playerData != null)
		{
			AudioListener.volume = m_playerData.m_soundVolume;
		}
	}
}
