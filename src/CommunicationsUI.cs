/*
 * Screen script that registers with the HUD's navigation flow on Start and removes itself on
 * destroy, so HUD back presses reach OnBackButton. Its buttons open the mailbox under this
 * transform or the offer wall.
 */
using UnityEngine;

public class CommunicationsUI : MonoBehaviour
{
	public LocalizationText m_TapjoyErrorText;

	private void Start()
	{
		if (HudController.instance != null)
		{
			HudController.instance.PushNavigationFlow(this, OnBackButton, OnReturned, OnCanUseBack);
		}
	}

	private void OnDestroy()
	{
		if (HudController.instance != null)
		{
			HudController.instance.RemoveNavigationFlow(this, true);
		}
	}

	public void OnBackButton()
	{
		// Back closes an open mailbox first, and only when none is open does it load the main deck
		// level.
		if (MailboxUI.IsOpen())
		{
			MailboxUI.Instance.OnCloseButton();
		}
		else
		{
			LevelLoader.Instance.LoadLevel(GlobalRules.MAIN_DECK, true, true);
		}
	}

	public void OnReturned(object a_returnedFrom)
	{
	}

	public bool OnCanUseBack()
	{
		return true;
	}

	public void OnMail()
	{
		MailboxUI.OpenMailbox(base.transform);
	}

	public void OnOffer()
	{
		bool shown = MarketingManager.ShowOfferWall();
		if (!shown)
		{
			// A failed offer wall shows a notification with the error text.
			UIUtils.CreateNotificationWindow(this.m_TapjoyErrorText, null, null, true, true, false);
		}
	}
}
