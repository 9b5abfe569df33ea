/*
 * Keeps one invasion's window in step with its InvasionInstance. Init stores the invasion,
 * subscribes to its update and join events and draws once; each event then leads to Refresh, and
 * OnDestroy unsubscribes. Refresh rebuilds the enemy rows in place and sets which of the three
 * buttons show. Init has to run before any button is pressed, since every handler reads
 * m_invasion.
 */
using System.Collections.Generic;
using CatsData;
using UI.Window;
using UnityEngine;

/// <summary>
/// One invasion's window: a row for each enemy, and the buttons to join it, invite friends to it and
/// collect its reward once it is over.
/// </summary>
public class InvasionInfoUI : BaseWindow
{
	[SerializeField]
	private InvasionEnemyEntry m_enemyEntryPrefab;
	[SerializeField]
	private Transform m_enemyParent;
	[SerializeField]
	private GameObject m_joinButton;
	[SerializeField]
	private GameObject m_inviteButton;
	[SerializeField]
	private GameObject m_collectButton;

	/// <summary>
	/// Row i always shows mobs[i]; Refresh adds rows but never removes them, so rows past a shorter
	/// mob list keep their last data.
	/// </summary>
	private readonly List<InvasionEnemyEntry> m_enemies = new List<InvasionEnemyEntry>();
	private InvasionInstance m_invasion;

	public void Show()
	{
		AnimateShow();
	}

	public void Init(InvasionInstance a_invasion)
	{
		m_invasion = a_invasion;
		m_invasion.OnInvasionUpdated += OnInvasionChanged;
		m_invasion.OnInvasionJoin += OnInvasionChanged;
		Refresh();
	}

	/// <summary>
	/// Without this, later notifications from the invasion would still call Refresh on this
	/// destroyed window.
	/// </summary>
	private void OnDestroy()
	{
		if (m_invasion != null)
		{
			m_invasion.OnInvasionUpdated -= OnInvasionChanged;
			m_invasion.OnInvasionJoin -= OnInvasionChanged;
		}
	}

	private void OnInvasionChanged(InvasionInstance a_invasion)
	{
		Refresh();
	}

	private void Refresh()
	{
		// Before the service's first answer there is no state, so the rows and buttons stay as
		// they are.
		if (!m_invasion.HasInstanceData)
		{
			return;
		}
		List<InvasionMobBattleData> mobs = m_invasion.InstanceData.m_battleData.m_mobData;
		for (int i = 0; i < mobs.Count; ++i)
		{
			// Rows are reused by index. With 3 rows and 5 mobs, rows 0 to 2 are refreshed and rows
			// for mobs 3 and 4 are created.
			if (i < m_enemies.Count)
			{
				m_enemies[i].Refresh(mobs[i]);
				continue;
			}
			InvasionEnemyEntry entry = Instantiate(m_enemyEntryPrefab) as InvasionEnemyEntry;
			entry.transform.SetParent(m_enemyParent, false);
			// The last argument is true for rows 1, 3, 5 and so on.
			entry.Init(mobs[i], m_invasion.InstanceData.m_battleData.m_invasionTID, i % 2 == 1);
			m_enemies.Add(entry);
		}
		// Join and invite exclude each other while the invasion is open. Collect ignores open: it
		// shows whenever the invasion is finished, joined and not yet collected.
		bool open = !m_invasion.IsFinished && !m_invasion.IsExpired;
		UIUtils.SetActive(m_joinButton, open && !m_invasion.LocalUserHasJoined);
		UIUtils.SetActive(m_inviteButton, open && m_invasion.LocalUserHasJoined);
		UIUtils.SetActive(m_collectButton, m_invasion.HasUncollectedReward);
	}

	public void OnJoinButton()
	{
		// A request that is not sent gets this default failure message.
		if (!m_invasion.JoinInvasion(OnJoined))
		{
			UIUtils.CreateNotificationWindow(GlobalRules.Instance().InvasionGlobalData.Messages.JoinFailedDefaultText);
		}
	}

	private void OnJoined(InvasionInstance a_invasion, InvasionOperationStatus a_status)
	{
		InvasionMessages messages = GlobalRules.Instance().InvasionGlobalData.Messages;
		switch (a_status)
		{
			// Success needs no message: Send raises OnInvasionJoin before this callback, so the
			// window has already refreshed.
			case InvasionOperationStatus.IOS_SUCCESS: return;
			case InvasionOperationStatus.IOS_INVASION_DOES_NOT_EXIST: UIUtils.CreateNotificationWindow(messages.JoinFailedInvalidText); break;
			case InvasionOperationStatus.IOS_INVASION_HAS_COMPLETED: UIUtils.CreateNotificationWindow(messages.JoinFailedCompleteText); break;
			case InvasionOperationStatus.IOS_INVASION_FULL: UIUtils.CreateNotificationWindow(messages.JoinFailedFullText); break;
			case InvasionOperationStatus.IOS_MAX_ACTIVE_INVASIONS: UIUtils.CreateNotificationWindow(messages.JoinFailedMaxActiveText); break;
			default: UIUtils.CreateNotificationWindow(messages.JoinFailedDefaultText); break;
		}
	}

	public void OnInviteButton()
	{
		GlobalRules.Instance().InvasionGlobalData.CreateInvasionInviteUI(transform.parent, m_invasion);
	}

	public void OnCollectButton()
	{
		// This only changes local state; the OnInvasionUpdated it raises refreshes the window and
		// hides the collect button.
		m_invasion.CollectReward();
	}

	public void OnCloseButton()
	{
		AnimateHide();
	}

	public override void OnHideComplete()
	{
		Destroy(gameObject);
	}
}
