/*
 * Serializable pairing of a character type with attacker icon and flag sprites.
 */
using UnityEngine;

public class CharacterInfoDisplaySettings : ScriptableObject
{
	[System.Serializable]
	public class CharacterInfoDisplay
	{
		public CharacterType m_characterType;
		public Sprite m_attackerIcon;
		public Sprite m_attackerFlagImage;
	}
}
