using System;
using System.Collections.Generic;
using Platform.MissionSystem;
using UnityEngine;

/// <summary>
/// The star map's quest window (StarMapUI makes it from its prefab): the story mission panel, the
/// daily quest slots with their countdown and the bonus rewards. Hiding it destroys it.
/// </summary>
public class QuestUI : UI.Window.BaseWindow
{
	public static QuestUI Instance { get; private set; }

	public LocalizationText m_MainMissionLocalizationText = new LocalizationText();
	public LocalizationText m_CompleteButtonLocalizationText = new LocalizationText();
	public LocalizationText m_RewardTitleLocalizationText = new LocalizationText();

	/// <summary>Called once the player has claimed the story mission.</summary>
	public Action m_OnStoryMissionComplete;

	[SerializeField] private QuestDetailsUI m_questDetailsUI;
	[SerializeField] private QuestSlotUIManager m_questSlotUIManager;
	[SerializeField] private QuestArcTimeUI m_questArcTimeUI;

	/// <summary>Whether the loot window of claimed rewards is up.</summary>
	public bool RewardWindowOpen { get; private set; }

	public bool AnimatingCompleteButton { get; set; }

	public bool IsHiding { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		Instance = this;
		m_questArcTimeUI.m_onMissionExpired += OnMissionExpired;
	}

	private void OnDestroy()
	{
		m_questArcTimeUI.m_onMissionExpired -= OnMissionExpired;
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void Show()
	{
		IsHiding = false;
		AnimateShow();
		UpdateQuestUI(true);
	}

	public void Hide(bool a_immediately)
	{
		IsHiding = true;
		AnimateHide(a_immediately);
	}

	public override void OnHideComplete()
	{
		Destroy(gameObject);
	}

	/// <summary>Fills the story panel, the daily slots and the countdown of the first daily arc.</summary>
	public void UpdateQuestUI(bool a_open)
	{
		PersistManager.PlayerData playerData = PersistManager.Instance().GetPlayerData();
		m_questDetailsUI.UpdateQuestDetailsUI(playerData.MissionContainer.GetStoryMission(), a_open);
		m_questSlotUIManager.UpdateMissionSlotsUI();
		List<MissionArcProgress> dailyArcs = playerData.GetDailyMissionArcs();
		m_questArcTimeUI.InitQuestArcTimeUI(dailyArcs != null && dailyArcs.Count > 0 ? dailyArcs[0] : null);
	}

	/// <summary>Shows the rewards among a_results in a loot window over the quest window.</summary>
	public void LaunchRewardOverlay(SerializedList a_results, bool a_isFromStore, bool a_openContainers)
	{
		List<IRewardResult> rewards = new List<IRewardResult>();
		foreach (Result result in a_results)
		{
			IRewardResult reward = result as IRewardResult;
			if (reward != null)
			{
				rewards.Add(reward);
			}
		}
		RewardWindowOpen = true;
		LootWindowUI.CreateLootWindow(OnRewardWindowClosed, rewards, m_RewardTitleLocalizationText.Text, transform, a_isFromStore,
			Accounting.Ledger.Reason.Reward, null, 0, a_openContainers);
	}

	private void OnRewardWindowClosed()
	{
		RewardWindowOpen = false;
	}

	/// <summary>The daily arcs ran out while open: roll the new ones and show them.</summary>
	private void OnMissionExpired()
	{
		MissionManager.Instance.ValidateBonusMission(false);
		UpdateQuestUI(false);
	}
}
