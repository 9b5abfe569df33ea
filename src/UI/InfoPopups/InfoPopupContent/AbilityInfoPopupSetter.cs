using UnityEngine;

namespace UI.InfoPopups.InfoPopupContent
{
	/// <summary>
	/// The info popup content of an ability icon: the ability's name, and its description with the
	/// numbers of the character that uses it at the option's level.
	/// </summary>
	public class AbilityInfoPopupSetter : MonoBehaviour
	{
		private Ability m_abilityPrefab;

		public Character CharacterInstance { get; set; }

		public ActionOption ActionOptions { get; set; }

		public string TitleString { get; private set; }

		public string ContentString { get; private set; }

		public Ability AbilityPrefab
		{
			get { return m_abilityPrefab; }
			set
			{
				m_abilityPrefab = value;
				TitleString = value.m_sName.Text;
				ContentString = value.m_sDesc.GetStringWithFormat(value.GetMadLib(CharacterInstance));
			}
		}
	}
}
