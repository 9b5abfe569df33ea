using System.Collections.Generic;
using Accounting;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The window that shows a set of rewards, one reveal spot each: known rewards show their card at
/// once, containers when the player opens them. Continue closes it, once all are open.
/// </summary>
public class LootWindowUI : MonoBehaviour
{
	public const int LOOT_WINDOW_TID = 1384602275;

	public delegate void OnLootWindowDestroyed();

	[SerializeField] private Text m_titleText;
	[SerializeField] private Transform m_revealParent;
	[SerializeField] private RevealHelper m_revealHelperPrefab;
	[SerializeField] private LootOpenUI m_lootOpenUI;

	private OnLootWindowDestroyed m_onDestroyed;
	private LootWindowInfo m_info;
	private List<RevealHelper> m_revealHelpers = new List<RevealHelper>();

	/// <summary>The open loot window; null when none is.</summary>
	public static LootWindowUI Instance { get; private set; }

	/// <summary>
	/// Opens a window of a_results under a_parent. Containers roll their loot for a_ledgerReason
	/// when opened; with a_openContainers they open at once.
	/// </summary>
	public static LootWindowUI CreateLootWindow(OnLootWindowDestroyed a_onDestroyed, List<IRewardResult> a_results, string a_title, Transform a_parent,
		bool a_isFromStore, Ledger.Reason a_ledgerReason, string a_transRefNum, int a_generatingTID, bool a_openContainers = false)
	{
		LootWindowUI window = Create(a_onDestroyed, a_title, a_parent, a_isFromStore,
			new LootWindowInfo(a_title, CreateRewards(a_results, a_generatingTID), a_ledgerReason, a_transRefNum, a_generatingTID));
		if (a_openContainers)
		{
			foreach (LootReward reward in window.m_info.LootRewards)
			{
				if (reward is LootContainer)
				{
					((LootContainer)reward).OnPointerClick(null);
				}
			}
		}
		return window;
	}

	/// <summary>As the other, for a_results followed by the rewards already made, a_rewards.</summary>
	public static LootWindowUI CreateLootWindow(OnLootWindowDestroyed a_onDestroyed, List<IRewardResult> a_results, List<LootReward> a_rewards, string a_title,
		Transform a_parent, bool a_isFromStore, Ledger.Reason a_ledgerReason)
	{
		List<LootReward> rewards = CreateRewards(a_results, 0);
		rewards.AddRange(a_rewards);
		return Create(a_onDestroyed, a_title, a_parent, a_isFromStore, new LootWindowInfo(a_title, rewards, a_ledgerReason, null, 0));
	}

	/// <summary>A container to open for each container result, a known card for each other reward.</summary>
	private static List<LootReward> CreateRewards(List<IRewardResult> a_results, int a_generatingTID)
	{
		List<LootReward> rewards = new List<LootReward>();
		foreach (IRewardResult result in a_results)
		{
			AddContainerResult container = result as AddContainerResult;
			if (container != null)
			{
				rewards.Add(((GameObject)Instantiate(container.GetPrefabFromTID())).GetComponent<LootContainer>());
			}
			else if (result != null && result.GetCardType() != LootReward.CARD_TYPE.NONE)
			{
				KnownLootReward known = KnownLootReward.CreateKnownLootReward();
				known.Init(result.GetLootData(a_generatingTID), result.GetCardType(), false);
				known.SetRewardResult(result, result.GetQuantity());
				rewards.Add(known);
			}
		}
		return rewards;
	}

	private static LootWindowUI Create(OnLootWindowDestroyed a_onDestroyed, string a_title, Transform a_parent, bool a_isFromStore, LootWindowInfo a_info)
	{
		GameObject windowObject = (GameObject)Instantiate(AssetCacher.Instance().CacheAsset(LOOT_WINDOW_TID));
		windowObject.transform.SetParent(a_parent, false);
		LootWindowUI window = windowObject.GetComponent<LootWindowUI>();
		Instance = window;
		GlobalRules.Instance().IsRewardFromStore = a_isFromStore;
		window.m_onDestroyed = a_onDestroyed;
		window.m_info = a_info;
		window.m_titleText.text = a_title;
		window.Show();
		return window;
	}

	private void Show()
	{
		foreach (LootReward reward in m_info.LootRewards)
		{
			RevealHelper helper = (RevealHelper)Instantiate(m_revealHelperPrefab, m_revealParent);
			m_revealHelpers.Add(helper);
			reward.transform.SetParent(helper.ContainerAnchor, false);
			if (reward is KnownLootReward)
			{
				reward.RollLoot(m_info.m_ledgerReason, m_info.m_transRefNum, m_info.m_generatingTID);
				RevealCardForIndex(m_revealHelpers.Count - 1);
			}
		}
		m_lootOpenUI.Show(m_info.LootRewards, OnHidden, 1.0f, this);
	}

	/// <summary>Reveals the card of the reward at a_index, rolling its loot when it has none yet.</summary>
	public void RevealCardForIndex(int a_index)
	{
		LootReward reward = m_info.LootRewards[a_index];
		reward.CreateCard(m_info.m_ledgerReason, m_info.m_transRefNum, m_info.m_generatingTID);
		if (reward.CardType != CardUtils.CardUsageType.None)
		{
			m_revealHelpers[a_index].ShowContainer(false);
			m_revealHelpers[a_index].ParentRevealedCard(reward.Card);
			m_revealHelpers[a_index].ShowCard();
		}
	}

	private void OnHidden()
	{
		GlobalRules.Instance().IsRewardFromStore = false;
		Destroy(gameObject);
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
		if (m_onDestroyed != null)
		{
			m_onDestroyed();
		}
	}
}
