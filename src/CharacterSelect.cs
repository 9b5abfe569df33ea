using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The character-select screen: one of its body windows is selected at a time, and continue saves
/// the chosen body for the hero and goes on to the main deck.
/// </summary>
public class CharacterSelect : MonoBehaviour
{
	[SerializeField]
	private List<CharacterSelectWindow> m_windows = new List<CharacterSelectWindow>();

	private CharacterSelectWindow m_selected;

	public void Select(CharacterSelectWindow a_window)
	{
		foreach (CharacterSelectWindow window in m_windows)
		{
			if (window != a_window && window.Selected)
			{
				window.Selected = false;
			}
		}
		a_window.Selected = true;
		m_selected = a_window;
	}

	/// <summary>
	/// The continue button: keeps the selected body and loads the main deck.
	/// </summary>
	public void OnContinue()
	{
		if (m_selected == null)
		{
			return;
		}
		PersistManager.PlayerData playerData = PersistManager.Instance().GetPlayerData();
		playerData.m_bodyTID = m_selected.GetNonUIBodyTID();
		playerData.m_chosenCharacter = true;
		PersistManager.Instance().SavePlayerData();
		LevelLoader.Instance.LoadLevel(GlobalRules.MAIN_DECK, true, true);
	}
}
