/*
 * Singleton that holds a queue of reward results and shows them in a loot window. It calls back
 * the caller once the window reports being destroyed, or at once when nothing is queued.
 */
using UnityEngine;
using System.Collections.Generic;

public class RewardManager : MonoBehaviour
{
	private GameObject m_rewardObject = null;
	private List<IRewardResult> m_Rewards = new List<IRewardResult>();
	private OnRewardDialogDestoyed m_OnRewardDialogDestroyedCB = null;

	public bool RewardQueued
	{
		get {return m_Rewards.Count > 0;}
	}

	public delegate void OnRewardDialogDestoyed();

	public static RewardManager Instance()
	{
		return Singleton<RewardManager>.Instance();
	}

	public void DisplayRewardDialog( OnRewardDialogDestoyed a_onDialogDestroyed, bool a_isFromStore, Accounting.Ledger.Reason a_ledgerReason, string a_transRefNum, int a_generatingTID )
	{
		// The callback is stored for RewardDialogDestroyed, and the queue is cleared right after
		// the window is created, so RewardQueued turns false.
		if (m_Rewards.Count > 0)
		{
			m_OnRewardDialogDestroyedCB = a_onDialogDestroyed;
			LootWindowUI.CreateLootWindow( RewardDialogDestroyed, m_Rewards, GlobalRules.Instance().m_mainMissionTitle.Text, StarMapUI.Instance.transform.parent, a_isFromStore, a_ledgerReason, a_transRefNum, a_generatingTID, false );
			ClearRewards();
		}
		else if (a_onDialogDestroyed != null)
		{
			a_onDialogDestroyed();
		}
	}

	public void ClearRewards()
	{
		m_Rewards.Clear();
	}

	/// <summary>
	/// Each call replaces the queue instead of appending to it. An element that is not an
	/// IRewardResult is added as null, because of the `as` cast.
	/// </summary>
	public void QueueReward( SerializedList a_results )
	{
		m_Rewards.Clear();
		if (a_results.Count > 0)
		{
			foreach( Result l_result in a_results )
			{
				IRewardResult l_reward = l_result as IRewardResult;
				m_Rewards.Add(l_reward);
			}
		}
	}

	public void RewardDialogDestroyed()
	{
		CurrencyDisplayUI l_currencyDisplay = CurrencyDisplayUI.Instance();
		if (l_currencyDisplay != null )
		{
			l_currencyDisplay.ReleaseAllDeltas();
		}
		Destroy(m_rewardObject);
		m_rewardObject = null;
		if( m_OnRewardDialogDestroyedCB != null )
		{
			m_OnRewardDialogDestroyedCB.Invoke();
		}
	}
}
