using System.Collections.Generic;
using CatsData;
using UI.Window;
using UnityEngine;

/// <summary>
/// The list of the local player's invasions: one InvasionEventEntry a invasion the service lists,
/// each opening its info window under the list's parent.
/// </summary>
public class InvasionListUI : BaseWindow
{
	[SerializeField]
	private InvasionEventEntry m_entryPrefab;
	[SerializeField]
	private Transform m_entryParent;
	[SerializeField]
	private GameObject m_noInvasionsParent;

	private readonly List<InvasionEventEntry> m_entries = new List<InvasionEventEntry>();
	private Transform m_infoParent;

	public void Show(Transform a_infoParent)
	{
		m_infoParent = a_infoParent;
		AnimateShow();
		if (!InvasionManager.Instance.RefreshInvasions(OnInvasionsRefreshed))
		{
			UIUtils.CreateNotificationWindow(GlobalRules.Instance().InvasionGlobalData.Messages.GetFailedDefaultText);
			Refresh();
		}
	}

	private void OnInvasionsRefreshed(InvasionOperationStatus a_status)
	{
		if (a_status != InvasionOperationStatus.IOS_SUCCESS)
		{
			UIUtils.CreateNotificationWindow(GlobalRules.Instance().InvasionGlobalData.Messages.GetFailedDefaultText);
		}
		Refresh();
	}

	/// <summary>Makes an entry for each invasion that has none yet.</summary>
	private void Refresh()
	{
		if (this == null)
		{
			return;
		}
		foreach (InvasionInstance invasion in InvasionManager.Instance.Invasions)
		{
			if (!m_entries.Exists(e => e.Instance == invasion))
			{
				InvasionEventEntry entry = Instantiate(m_entryPrefab) as InvasionEventEntry;
				entry.transform.SetParent(m_entryParent, false);
				m_entries.Add(entry);
				invasion.OnInvasionUpdated += OnInvasionUpdated;
				entry.Init(invasion, m_infoParent);
			}
		}
		UIUtils.SetActive(m_noInvasionsParent, m_entries.Count == 0);
	}

	/// <summary>Redraws the entry of an invasion whose data has arrived.</summary>
	private void OnInvasionUpdated(InvasionInstance a_invasion)
	{
		m_entries.Find(e => e.Instance == a_invasion).Refresh();
	}

	private void OnDestroy()
	{
		m_entries.ForEach(e => e.Instance.OnInvasionUpdated -= OnInvasionUpdated);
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
