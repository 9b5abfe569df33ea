using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A button of a roll-out dock: remembers that it was clicked until the dock asks, and shows an
/// alert object when something behind it needs the player.
/// </summary>
public class RolloutButton : MonoBehaviour, IPointerClickHandler
{
	[SerializeField]
	private GameObject m_alert;

	private bool m_wasClicked;

	public void OnPointerClick(PointerEventData a_eventData)
	{
		m_wasClicked = true;
	}

	/// <summary>
	/// True once after the button was clicked.
	/// </summary>
	public bool WasClicked()
	{
		bool wasClicked = m_wasClicked;
		m_wasClicked = false;
		return wasClicked;
	}

	public bool IsAlertActive()
	{
		return m_alert != null && m_alert.activeSelf;
	}
}
