using UnityEngine;

namespace UI.InfoPopups
{
	/// <summary>
	/// Holds the scene's info popup; the popup is up while its object is active.
	/// </summary>
	public class InfoPopupManager : MonoBehaviour
	{
		public static InfoPopupManager Instance { get; private set; }

		[SerializeField]
		private GameObject m_popup;

		private void Awake()
		{
			Instance = this;
		}

		private void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}

		public bool IsPopupActive()
		{
			return m_popup != null && m_popup.activeInHierarchy;
		}
	}
}
