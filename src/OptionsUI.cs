using UnityEngine;
using UI.Confirmation;
using UI.Window;

/// <summary>
/// The pause menu; its window opens and closes while the object stays where the HUD finds it. While
/// it is open the battle is paused, and the back button closes it and resumes. The home button shows
/// only outside battle.
/// </summary>
public class OptionsUI : MonoBehaviour
{
	[SerializeField]
	private BaseWindow m_window;
	[SerializeField]
	private GameObject m_homeButton;
	[SerializeField]
	private OptOutUI m_optOutUI;
	[SerializeField]
	private OptInUI m_optInUI;

	public static OptionsUI Instance { get; private set; }

	public static bool IsOpen()
	{
		return Instance != null && Instance.m_window.Visible;
	}

	public void Init()
	{
		Instance = this;
		m_window.gameObject.SetActive(false);
	}

	public void Show(bool a_showHomeButton)
	{
		if (m_homeButton != null)
		{
			m_homeButton.SetActive(a_showHomeButton);
		}
		m_window.AnimateShow();
		HudController.instance.PushNavigationFlow(this, OnBack, OnNavigationReturn, CanUseBack);
	}

	/// <summary>
	/// Closes the window, resuming the battle when a_unpause.
	/// </summary>
	public void Hide(bool a_unpause, bool a_immediately)
	{
		HudController.instance.RemoveNavigationFlow(this);
		m_window.AnimateHide(a_immediately);
		if (a_unpause && TurnManager.sm_Instance != null)
		{
			TurnManager.sm_Instance.Pause = false;
		}
	}

	/// <summary>
	/// The privacy button: offers to opt out of the privacy policy.
	/// </summary>
	public void OnPrivacyButton()
	{
		m_optOutUI.Show(this);
	}

	/// <summary>
	/// After opting out, the policy must be agreed to again to go on playing.
	/// </summary>
	public void ShowPrivacyPolicyAgreement()
	{
		m_optInUI.Show();
	}

	private void OnBack()
	{
		Hide(true, false);
	}

	private void OnNavigationReturn(object a_returnedFrom)
	{
		m_window.AnimateShow(true);
	}

	private bool CanUseBack()
	{
		return true;
	}
}
