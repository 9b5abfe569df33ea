/*
 * Holds the designer-tuned invasion settings as a serializable template: limits, poll timings,
 * score and XP factors, map and loot template IDs, per-faction WarPlans data and localized texts,
 * each read through a getter. The Create methods share one pattern: load a prefab from AssetCacher
 * by its stored template ID, instantiate it, parent it to the given transform, then call Show and,
 * where data is needed, Init on its UI component. Nested types carry the faction data and MVP
 * reward records.
 */
using UnityEngine;
using System.Collections.ObjectModel;
using System.Collections.Generic;

[System.Serializable]
public class InvasionSettings : TemplateObject
{
    /// <summary>
    /// Three ways of picking an invasion MVP; the three MVP loot table IDs below carry matching
    /// tooltips for total score, best single score and final hit.
    /// </summary>
    public enum MVPType 
    {
        HighestTotalScore,
        BestSingleScore,
        FinalHit
    }

    /// <summary>
    /// Plain holder with one UserReward per MVP category; it has no Serializable attribute, and
    /// each reward is constructed up front so none of the three fields starts out null.
    /// </summary>
    public class InvasionMVPRewards
    {
        /// <summary>
        /// One player's MVP entry: the handle, that player's total points and the reward item.
        /// </summary>
        public class UserReward
        {
            public string               m_playerHandleID;
            public int                  m_playerTotalPoints;
            public CatsData.InvasionRewardItem       m_rewardItem;
        }

        public UserReward            m_totalScoreReward    = new UserReward(); 
        public UserReward            m_bestSingleScoreReward = new UserReward();
        public UserReward            m_finalHitReward      = new UserReward();
    }

    /// <summary>
    /// Per-faction data edited in the inspector; the fields are private, so code reads them only
    /// through the getters below.
    /// </summary>
    [System.Serializable]
    public class InvasionFactionData
    {
        [SerializeField]
        [Tooltip("Faction type for this data set")]
        private FactionType             m_faction;
        [SerializeField]
        [Tooltip("Icon to use for the WarPlans")]
        private Sprite                  m_warPlansIcon;        
        [SerializeField]
        [Tooltip("Text to show for the title of the WarPlans")]
        private LocalizationText        m_warPlansTitle;

        public FactionType Faction     { get { return m_faction; } }
        public Sprite WarPlansIcon     { get { return m_warPlansIcon; } }
        public LocalizationText WarPlansTitle     { get { return m_warPlansTitle; } }        
    }
    
    /// <summary>
    /// Limits are exposed as set; nothing here clamps them, so a 0 or negative value reaches
    /// callers unchanged.
    /// </summary>
    [SerializeField]
	[Header("Basic Settings")]
    private int m_maxNumInvasions = 5;

    [SerializeField]
    private int m_maxNumWarPlans = 1;

    /// <summary>
    /// Poll timings in seconds, passed straight through their getters; defaults are 300 (5
    /// minutes), 1800 (30 minutes), 60 for checks and a 10 second initial wait.
    /// </summary>
    [SerializeField]
    private float				m_pollTimeShortInSecs           = 300.0f;

    [SerializeField]
    private float				m_pollTimeLongInSecs			= 1800.0f;
    
    [SerializeField]
    private float				m_pollChecksInSecs				= 60.0f;

    [SerializeField]
    private float				m_pollingInitialWaitInSecs		= 10.0f;

	[SerializeField]
	private int					m_bonusPointsForKill			= 0;

    /// <summary>
    /// Holds template IDs of map prefabs, not the objects themselves; callers get a read-only view
    /// through AllInvasionMaps.
    /// </summary>
    [Header("Map Settings")]
    [TemplateIDField(typeof(GameObject), "All Invasion Maps Prefabs", "All Invasion Maps Prefabs")]
    [SerializeField]
    private List<int>		    m_allInvasionMaps			    = new List<int>();

	/// <summary>
	/// Float factors returned unchanged by their getters; defaults are 1.0 for points and 2.0 for
	/// XP.
	/// </summary>
	[SerializeField]
	private float				m_invasionPointModifier			= 1.0f;

    [SerializeField]
    private float				m_invasionXPModifier			= 2.0f;

    /// <summary>
    /// Loot table template IDs; the list may be empty and is exposed only as a read-only view.
    /// </summary>
    [Header("Loot Settings")]
    [TemplateIDField(typeof(LootTable), "Enemy Defeat Loot Table", "Loot to give based on the enemies defeated")]
    [SerializeField]
    private List<int>           m_enemyDefeatLootListTID        = new List<int>();

	/// <summary>
	/// Each MVP category has its own loot table ID; 0 stays when none is assigned.
	/// </summary>
	[TemplateIDField(typeof(LootTable), "MVP Total Score Loot Table", "Loot given to the MVP with the highest total score")]
    [SerializeField]
    private int					m_mvpTotalScoreLootTID			= 0;

	[TemplateIDField(typeof(LootTable), "MVP Best Score Loot Table", "Loot given to the MVP with the best single score")]
    [SerializeField]
    private int					m_mvpBestScoreLootTID			= 0;

	[TemplateIDField(typeof(LootTable), "MVP Final Hit Loot Table", "Loot given to the MVP who defeats the last enemy")]
    [SerializeField]
    private int					m_mvpFinalHitLootTID			= 0;		

	/// <summary>
	/// Searched by GetFactionData; if two entries share a faction, only the first is ever returned.
	/// </summary>
	[Header("Faction Settings")]
	[SerializeField]
	private List<InvasionFactionData>		m_factionData							= new List<InvasionFactionData>();	

    /// <summary>
    /// Template IDs of the four UI prefabs, each resolved through AssetCacher in its matching
    /// Create method.
    /// </summary>
    [Header("UI Settings")]
    [TemplateIDField(typeof(InvasionListUI), "Invasion List UI", "Invasion List UI.")]
    [SerializeField]
    private int     			m_invasionListUITID								= 0;

    [TemplateIDField(typeof(InvasionInfoUI), "Invasion Info UI", "Invasion Info UI.")]
    [SerializeField]
    private int     			m_invasionInfoUITID								= 0;

    [TemplateIDField(typeof(InvasionInviteUI), "Invasion Invite UI", "Invasion Invite UI.")]
    [SerializeField]
    private int     			m_invasionInviteUITID							= 0;

    [TemplateIDField(typeof(InvasionResultsUI), "Invasion Results UI", "Invasion Results UI.")]
    [SerializeField]
    private int     			m_invasionResultsUITID							= 0;

    [SerializeField]
    private LocalizationText    m_invasionEncounterName                         = null;

    [SerializeField]
    [Tooltip("Title to display in the loot window when collecting rewards")]
    private LocalizationText    m_lootWindowTitle                               = null;

    [SerializeField]
    private LocalizationText    m_warCryUsedText                                = null;

    [SerializeField]
    private LocalizationText    m_waitingForServerTimeText                      = null;

    /// <summary>
    /// Constructed at declaration so Messages does not start out null.
    /// </summary>
    [SerializeField]
    InvasionMessages            m_invasionMessages                              = new InvasionMessages();

    public int MaxNumInvasions                                  { get { return m_maxNumInvasions; } }
    public int MaxNumWarPlans                                   { get { return m_maxNumWarPlans; } }
    public float PollTimeShortInSecs                            { get { return m_pollTimeShortInSecs; } }
    public float PollTimeLongInSecs                             { get { return m_pollTimeLongInSecs; } }
    public float PollChecksInSecs                               { get { return m_pollChecksInSecs; } }
    public float PollingInitialWaitInSecs                       { get { return m_pollingInitialWaitInSecs; } }
	public int BonusPointsForKill								{ get { return m_bonusPointsForKill;} }
    /// <summary>
    /// AsReadOnly wraps the live list rather than copying it, so callers cannot add or remove IDs
    /// but do see later changes; a new wrapper is made on each read.
    /// </summary>
    public ReadOnlyCollection<int> AllInvasionMaps              { get { return m_allInvasionMaps.AsReadOnly(); } }
	public float InvasionPointModifier							{ get { return m_invasionPointModifier;} }
    public float InvasionXPModifier							    { get { return m_invasionXPModifier;} }
    public ReadOnlyCollection<int> EnemyDefeatLootListTID       { get { return m_enemyDefeatLootListTID.AsReadOnly(); } }
	public int MVPTotalScoreLootTID								{ get { return m_mvpTotalScoreLootTID;} }
	public int MVPBestScoreLootTID								{ get { return m_mvpBestScoreLootTID;} }
	public int MVPFinalHitLootTID								{ get { return m_mvpFinalHitLootTID;} }
    public LocalizationText InvasionEncounterName               { get { return m_invasionEncounterName; } }
    public LocalizationText LootWindowTitle                     { get { return m_lootWindowTitle; } }
    public LocalizationText WarCryUsedText                      { get { return m_warCryUsedText; } }
    public LocalizationText WaitingForServerTimeText            { get { return m_waitingForServerTimeText; } }
    public InvasionMessages Messages                            { get { return m_invasionMessages; } }

	/// <summary>
	/// Linear scan that skips null entries and returns the first whose Faction matches; returns
	/// null when the list is empty or has no match.
	/// </summary>
	public InvasionFactionData GetFactionData(FactionType a_faction)
	{
        InvasionFactionData data = null;

        foreach (InvasionFactionData dataIter in m_factionData)
        {
            if (dataIter != null && dataIter.Faction == a_faction)
            {
				data = dataIter;
                break;
            }
        }

	    return data;
	}

    /// <summary>
    /// Does nothing if AssetCacher yields no prefab; the instance is parented without keeping its
    /// world position, so the prefab's local layout applies, and Show also receives the parent.
    /// </summary>
    public void CreateInvasionListUI(Transform a_parent)
    {
        GameObject wood = AssetCacher.Instance().CacheAsset(m_invasionListUITID, 1, AssetCacher.FlushMethod.Remove);
        if (wood != null)
        {
            GameObject iUIToLoad = Instantiate(wood) as GameObject;
            if(iUIToLoad != null)
            {            
                iUIToLoad.transform.SetParent(a_parent, false);
                InvasionListUI iUI = iUIToLoad.GetComponent<InvasionListUI>();
                iUI.Show(a_parent);

                // Places the UI just after the HUD controller among siblings: with the HUD at
                // index 4 the list goes to 5, while the info and invite UIs use offsets 2 and 3.
                if(HudController.instance != null)
                {
                    iUIToLoad.transform.SetSiblingIndex(HudController.instance.transform.GetSiblingIndex() + 1);
                }          
            }
        }
    }

    /// <summary>
    /// Same load, instantiate and parent steps as the list UI, then Show followed by Init with the
    /// invasion; nothing is created if the prefab can't be loaded.
    /// </summary>
    public void CreateInvasionInfoUI(Transform a_parent, InvasionInstance a_invasion)
    {
        GameObject wood = AssetCacher.Instance().CacheAsset(m_invasionInfoUITID, 1, AssetCacher.FlushMethod.Remove);
        if (wood != null)
        {
            GameObject iUIToLoad = Instantiate(wood) as GameObject;
            if (iUIToLoad != null)
            {
                iUIToLoad.transform.SetParent(a_parent, false);
                InvasionInfoUI iUI = iUIToLoad.GetComponent<InvasionInfoUI>();
                iUI.Show();
                iUI.Init(a_invasion);

                if (HudController.instance != null)
                {
                    iUIToLoad.transform.SetSiblingIndex(HudController.instance.transform.GetSiblingIndex() + 2);
                }
            }
        }
    }

    /// <summary>
    /// Mirrors CreateInvasionInfoUI for the invite prefab, differing only in component type and a
    /// sibling offset of 3.
    /// </summary>
    public void CreateInvasionInviteUI(Transform a_parent, InvasionInstance a_invasion)
    {
        GameObject wood = AssetCacher.Instance().CacheAsset(m_invasionInviteUITID, 1, AssetCacher.FlushMethod.Remove);
        if (wood != null)
        {
            GameObject iUIToLoad = Instantiate(wood) as GameObject;
            if (iUIToLoad != null)
            {
                iUIToLoad.transform.SetParent(a_parent, false);
                InvasionInviteUI iUI = iUIToLoad.GetComponent<InvasionInviteUI>();
                iUI.Show();
                iUI.Init(a_invasion);

                if (HudController.instance != null)
                {
                    iUIToLoad.transform.SetSiblingIndex(HudController.instance.transform.GetSiblingIndex() + 3);
                }
            }
        }
    }       

    /// <summary>
    /// Unlike the other Create methods this returns the component and sets no sibling index; it
    /// returns null if the prefab or instance is missing, and also when the instance lacks
    /// InvasionResultsUI, in which case the object still stays under the parent.
    /// </summary>
    public InvasionResultsUI CreateInvasionResultsUI(Transform a_parent, int a_totalEnemyXP, float percentDamageDealt, List<Sprite> a_killingBlowHeads)
    {
        GameObject wood = AssetCacher.Instance().CacheAsset(m_invasionResultsUITID, 1, AssetCacher.FlushMethod.Remove);
        if (wood != null)
        {
            GameObject RUIToLoad = Instantiate(wood) as GameObject;
            if (RUIToLoad != null)
            {
                RUIToLoad.transform.SetParent(a_parent, false);
                InvasionResultsUI rUI = RUIToLoad.GetComponent<InvasionResultsUI>();
                if(rUI != null)
                {
                    rUI.Show();
                    rUI.Init(a_totalEnemyXP, percentDamageDealt, a_killingBlowHeads);
                }

                return rUI;
            }
        }      
        return null;
    }
}
