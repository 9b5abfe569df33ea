/*
 * Shows the player's teleporter count for one invasion and a countdown to the next teleporter, and
 * lets the player spend one war cry to extend the invasion. Initialize stores the invasion and
 * subscribes to its join, session, teleporter and update events, each of which redraws the count
 * through Refresh, while Update redraws the timer every frame. Spending goes through a
 * confirmation window to ExtendInvasion, and the wallet is charged only after the response reports
 * success.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class InvasionTeleporterView : MonoBehaviour
{
	private const string WAIT_FOR_CATALOG_RUNNABLE_NAME = "InvasionTeleporterView::WaitForCatalog";
	public const string SUBSYSTEM = "InvasionTeleporterView";
	
    [Tooltip("Text field for the amount of teleporters (CUR/MAX)")]
    [SerializeField] private LocalizedText m_amountText;
	[SerializeField][Tooltip("Text field for the remaining time left for the next teleporter to be added")] private Text m_timerText;
	[SerializeField] private Button m_teleporterPurchaseButton;
	/// <summary>
	/// Null until Initialize gets a non-null invasion; every handler and the per-frame update
	/// return early while it is null.
	/// </summary>
	private InvasionInstance m_invasion;

	/// <summary>
	/// A null invasion is ignored, so the view stays blank and subscribes to nothing.
	/// </summary>
	public void Initialize(InvasionInstance invasion) {
		if (invasion == null) {
			return;
		}
		m_invasion = invasion;
		Runnable.Run(WaitForCatalogCR(), WAIT_FOR_CATALOG_RUNNABLE_NAME);
		RegisterEvents();
		Refresh();
	}

	private IEnumerator WaitForCatalogCR() {
		SetTeleportPurchaseEnabled(false);
		while (!Platform.Utility.MonoSingleton<MarketingManager>.Instance.CatalogIsLoaded()) {
			yield return null;
		}

		SetTeleportPurchaseEnabled(true);
	}

	private void SetTeleportPurchaseEnabled(bool enabled) {
		if (m_teleporterPurchaseButton != null) {
			m_teleporterPurchaseButton.interactable = enabled;
		}
	}

	private void OnDestroy() {
		Runnable.Stop(WAIT_FOR_CATALOG_RUNNABLE_NAME);
		UnregisterEvents();
	}

	private void RegisterEvents() {
		if (m_invasion == null) {
			return;
		}
		m_invasion.OnInvasionJoin += HandleInvasionUpdated;
		m_invasion.OnInvasionSession += HandleInvasionSession;
		m_invasion.OnInvasionTeleporter += HandleInvasionUpdated;
		m_invasion.OnInvasionUpdated += HandleInvasionUpdated;
	}

	private void UnregisterEvents() {
		if (m_invasion == null) {
			return;
		}
		m_invasion.OnInvasionJoin -= HandleInvasionUpdated;
		m_invasion.OnInvasionSession -= HandleInvasionSession;
		m_invasion.OnInvasionTeleporter -= HandleInvasionUpdated;
		m_invasion.OnInvasionUpdated -= HandleInvasionUpdated;
	}
	
	/// <summary>
	/// Fills the CUR and MAX arguments of the amount text and re-renders it, so a participant with
	/// 3 of 5 teleporters gets CUR 3 and MAX 5.
	/// </summary>
	private void Refresh() {
		if (m_invasion == null) {
			return;
		}

		if (m_amountText != null) {
			if (m_invasion.MyParticipantData != null) {
				m_amountText.m_madLibs.AddArg("CUR", m_invasion.TeleporterCount);
				m_amountText.m_madLibs.AddArg("MAX", m_invasion.TeleporterMax);
				m_amountText.RefreshText();
			} else {
                // This is for having the invasion boards loaded but this
                // player has not joined.  In this case, we don't want to
                // display 0 teleporters, so we just display the maximum
                // teleporters.
				m_amountText.m_madLibs.AddArg("CUR", m_invasion.TeleporterMax);
				m_amountText.m_madLibs.AddArg("MAX", m_invasion.TeleporterMax);
				m_amountText.RefreshText();
			}
		}
	}

	private void Update() {
		if (m_invasion == null) {
			return;
		}

		// The timer label is hidden whenever TeleporterTimer is zero or below, and is reformatted
		// from seconds on every frame it shows.
		if (m_timerText != null) {
			float timeRemaining = m_invasion.TeleporterTimer;
			UIUtils.SetActive(m_timerText, timeRemaining > 0.0f);
			if (timeRemaining > 0.0f) {
				m_timerText.text = UIUtils.GenerateTimeTextForSeconds(timeRemaining);
			}
		}
	}

	private void HandleInvasionUpdated(InvasionInstance invasion) {
		Refresh();
	}

	private void HandleInvasionSession(InvasionInstance invasion, CatsData.InvasionSessionBattleData battleData) {
		Refresh();
	}

	/// <summary>
	/// Nothing happens unless the local user has joined an unfinished invasion with no uncollected
	/// reward and no pending responses. With a ready wallet and no war cries left, the store opens
	/// on its Items page instead, and only if it is currently hidden; if the wallet is not ready,
	/// the balance check is skipped and the confirmation appears.
	/// </summary>
	public void HandleUseWarCry() {
		if (m_invasion == null 
            || !m_invasion.LocalUserHasJoined 
            || m_invasion.HasUncollectedReward
            || m_invasion.IsFinished 
            || m_invasion.IsPendingResponses)
        {
			return;
		}

		Wallet wallet = Wallet.Instance();
		if (wallet.IsReady && wallet.WarCry.Balance <= 0) {
			if (HudController.instance.StoreUI != null && HudController.instance.StoreUI.Hidden) {
				HudController.instance.ShowStore("Items", false, null, true);
			}
			return;
		}
		UIUtils.CreateNotificationWindow(GlobalRules.Instance().InvasionGlobalData.Messages.ExtendPurchaseText, HandleUserWantsToUseWarCry, null, false, true, false);
	}
	
	private void HandleUserWantsToUseWarCry() {
		// The button is disabled before sending, so it cannot start a second extend until the
		// response handler re-enables it.
		SetTeleportPurchaseEnabled(false);
		if (!m_invasion.ExtendInvasion(HandleInvasionExtendResponse)) {
			UIUtils.CreateNotificationWindow(GlobalRules.Instance().InvasionGlobalData.Messages.ExtendFailedDefaultText, null);
		}
	}
	
	/// <summary>
	/// Success refreshes the count and then takes one war cry from the wallet, recorded as a
	/// consume tagged with the invasion ID; the two known failure statuses get their own messages
	/// and any other status gets the default one.
	/// </summary>
	private void HandleInvasionExtendResponse(InvasionInstance invasion, CatsData.InvasionOperationStatus status) {
		SetTeleportPurchaseEnabled(true);
		LocalizationText text = null;
		switch (status) {
		case CatsData.InvasionOperationStatus.IOS_SUCCESS:
			Refresh();

			// Remove war cries from wallet
			Accounting.PurchaseInfo purchaseInfo = CatsCurrencyHelper.CreatePurchaseInfo(Accounting.Ledger.Reason.Consume);
			purchaseInfo.gameDetails = invasion.InvasionRef.m_invasionID.ToString();

			Wallet.Instance().WarCry.Subtract(1, purchaseInfo);
			break;
		case CatsData.InvasionOperationStatus.IOS_INVASION_DOES_NOT_EXIST:
			text = GlobalRules.Instance().InvasionGlobalData.Messages.ExtendFailedInvalidText;
			break;
		case CatsData.InvasionOperationStatus.IOS_INVASION_HAS_COMPLETED:
			text = GlobalRules.Instance().InvasionGlobalData.Messages.ExtendFailedCompleteText;
			break;
		default:
			text = GlobalRules.Instance().InvasionGlobalData.Messages.ExtendFailedDefaultText;
			break;
		}

		if (text != null) {
			UIUtils.CreateNotificationWindow(text, null);
		}
	}
}
