using UnityEngine;

namespace EncounterMap.Popups
{
	/// <summary>
	/// The name and description a popup shows for the prefab it sits on.
	/// </summary>
	public class PopupDisplayData : MonoBehaviour
	{
		[SerializeField]
		private LocalizationText m_displayName = null;
		[SerializeField]
		private LocalizationText m_description = null;

		public LocalizationText DisplayName { get { return m_displayName; } }
		public LocalizationText Desciption { get { return m_description; } }
	}
}
