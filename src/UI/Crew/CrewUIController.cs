using UI.Selection;
using UI.Window;
using UnityEngine;

namespace UI.Crew
{
	/// <summary>
	/// A crew screen: it opens the upgrade-ability window over itself, hiding its catalog banner
	/// while the window is up.
	/// </summary>
	public class CrewUIController : BaseWindow
	{
		[SerializeField] private GameObject m_catalogBanner;
		[SerializeField] private UpgradeSkillUI m_upgradeSkillUIPrefab;

		public void EnableCatalogBanner(bool a_enable)
		{
			if (m_catalogBanner != null)
			{
				m_catalogBanner.SetActive(a_enable);
			}
		}

		/// <summary>
		/// Opens the upgrade window for an ability of the character a card shows.
		/// </summary>
		public UpgradeSkillUI ShowUpgradeSkill(CharacterGridItem a_item, Ability a_ability, ActionOption a_option, UpgradeSkillUI.OnUpgradeSuccessDelegate a_onUpgradeSuccess)
		{
			if (a_item.CharacterInstance == null)
			{
				a_item.CharacterInstance = a_item.CloneCharacterInstance(false, false);
			}
			UpgradeSkillUI window = CreateUpgradeSkillUI();
			window.Show(a_item, a_ability, a_option, a_onUpgradeSuccess);
			return window;
		}

		/// <summary>
		/// Opens the upgrade window for an ability of a character.
		/// </summary>
		public UpgradeSkillUI ShowUpgradeSkill(Character a_character, Ability a_ability, ActionOption a_option, UpgradeSkillUI.OnUpgradeSuccessDelegate a_onUpgradeSuccess)
		{
			UpgradeSkillUI window = CreateUpgradeSkillUI();
			window.Show(a_character, a_ability, a_option, a_onUpgradeSuccess);
			return window;
		}

		private UpgradeSkillUI CreateUpgradeSkillUI()
		{
			UpgradeSkillUI window = (UpgradeSkillUI)Instantiate(m_upgradeSkillUIPrefab);
			window.transform.SetParent(transform, false);
			window.Init(this);
			return window;
		}
	}
}
