/*
 * Drives the star map screen as a singleton MonoBehaviour. Awake publishes the instance and
 * prepares the crew catalog. Start registers back navigation with the HUD and then runs Init,
 * which reads saved player data to set up the map, recenter the scroll view and spawn decoration.
 * The quest, launch and crew catalog panels are built from cached prefabs under their spawn points
 * the first time they are needed, and are reused after that. The back button closes one open panel
 * per press before leaving for the main deck, and the invasion flow pings the server and checks
 * the player handle before it opens the invasion list.
 */
using AnimationUtil;
using BriviRa.CatsSecureData;
using Platform;
using Platform.CrossPromo;
using Platform.Facebooking;
using Platform.Logging;
using Platform.Party;
using Platform.Utility;
using Platform.Web;
using System;
using System.Collections;
using System.Collections.Generic;
using TransformExtensions;
using UI.Confirmation;
using UI.Crew;
using UnityEngine;
using UnityEngine.UI;

public class StarMapUI : MonoBehaviour, IStartup
{
    /// <summary>
    /// Asset id that SpawnDebris passes to AssetCacher to load the debris prefab.
    /// </summary>
    private const int DEBRIS_TID = 495783439;

    /// <summary>
    /// Both IsInitialized methods report m_initialized, which Init sets only as its last step, so
    /// callers see false until Init has finished.
    /// </summary>
    bool IStartup.IsInitialized()
    {
        return m_initialized;
    }

    public bool IsInitialized()
    {
        return m_initialized;
    }

    /// <summary>
    /// Asset ids handed to AssetCacher.CacheAsset when the matching panel is first instantiated.
    /// </summary>
    public const int QUEST_UI_PREFAB_ID = 320996858;
    public const int LAUNCH_UI_PREFAB_ID = 1991248401;
    public const int CREW_CATALOG_UI_PREFAB_ID = 1761915271;
    public const int TRADER_MANAGER_PREFAB_ID = 609683994;
    #region Consts and Public
    /// <summary>
    /// While true, the node overload of OnOpenLaunchUI opens only for the node whose map id equals
    /// m_unlockMapID, or when forced. Both fields are set together by LockPlanetSelection.
    /// </summary>
    private bool m_lockPlanetSelection = false;
    public bool ArePlanetsLocked { get { return m_lockPlanetSelection; } }
    private int m_unlockMapID;

    /// <summary>
    /// Assigned in Awake and cleared in OnDestroy only if it still points at this object, so
    /// destroying an older star map does not wipe a newer one's instance.
    /// </summary>
    private static StarMapUI m_instance = null;
    public static StarMapUI Instance
    {
	    get
	    {
		    return StarMapUI.m_instance;
	    }

	    set
		{
		    StarMapUI.m_instance = value;
	    }
    }

    /// <summary>
    /// Parents for the panels created on demand. If a spawn point is null, the matching
    /// MakeInstance method returns null without creating anything.
    /// </summary>
    [SerializeField]
    private GameObject m_pLaunchUISpawnPoint = null;

    [SerializeField]
    private GameObject m_pQuestUISpawnPoint = null;

    [SerializeField]
    private GameObject m_pSelectGridUISpawnPoint = null;

    [SerializeField]
    private MissionNotificationUI m_pMissionNotificationUI = null;

    [SerializeField]
    private GameObject m_pInputBlocker = null;

    [SerializeField]
    private GameObject m_testMapObject = null;

    [SerializeField]
    private GameObject m_starMapContentObject = null;
    public GameObject StarMapContentObject { get { return m_starMapContentObject; } }

    /// <summary>
    /// Searched by RecenterOnLastEncounterCR for the zone whose m_nZoneID matches the last
    /// completed zone.
    /// </summary>
    [SerializeField]
    private EncounterMapZone[] m_zones = null;

    [SerializeField]
    private RolloutButtonUI m_buttonDock = null;
    public RolloutButtonUI ButtonDock { get { return m_buttonDock; } }

    [SerializeField]
    private SpecificSoundGroup m_planetPointerDownSound = null;
    public SpecificSoundGroup PlanetPointerDownSound { get { return m_planetPointerDownSound; } }

    [SerializeField]
    private SpecificSoundGroup m_planetClickSound = null;
    public SpecificSoundGroup PlanetClickSound { get { return m_planetClickSound; } }

    [SerializeField]
    private SpecificSoundGroup m_planetClickDisabledSound = null;
    public SpecificSoundGroup PlanetClickDisabledSound { get { return m_planetClickDisabledSound; } }

    [SerializeField]
    private float m_dragDistanceToOpenPlanet = 5f;
    public float DragDistanceToOpenPlanet { get { return m_dragDistanceToOpenPlanet; } }

    /// <summary>
    /// OnCanUseBack requires its InitState to be FINISHED. Start passes this object to its Init.
    /// </summary>
    [SerializeField]
    private StarMapInitStateManager m_initState = null;
    #endregion

    #region Private variables
    /// <summary>
    /// Inspector-assigned catalog. Awake calls Init on it without a null check, so it must be
    /// assigned. OnOpenSelectionGridUI prefers it over the static instance.
    /// </summary>
    [SerializeField]
    private UI.Crew.CrewCatalogUI m_catalogInstance = null;

    /// <summary>
    /// Holds the panel from the last MakeInstanceQuestUI call. Unity's overloaded == treats a
    /// destroyed object as null, so IsQuestUIOpen turns false once the panel's GameObject is
    /// destroyed.
    /// </summary>
    private QuestUI m_questUI = null;

    [SerializeField]
    private GameObject m_DebrisSpawnPoint = null;

    /// <summary>
    /// Parent for cross-promo art. When it is null, Init skips the promo check entirely.
    /// </summary>
    [SerializeField]
    private GameObject m_crossPromoAnchor = null;
    #endregion

    /// <summary>
    /// Invoked with the node GameObject's name, only after the launch panel is shown for a map node
    /// and not for an invasion.
    /// </summary>
    public delegate void OnLaunchUIDelegate(string a_mapName);

    public OnLaunchUIDelegate OnLaunchUI { get; set; }

    public bool IsQuestUIOpen
    {
        get { return m_questUI != null; }
    }

    /// <summary>
    /// Scrolls vertically so the node sits near the middle of the view. Example: content height
    /// 2000 and node centre y -600 give 400. A viewport height of 800 then subtracts 400, giving 0.
    /// Dividing 0 by 2000 gives a normalized position of 0, which is the bottom in Unity's
    /// ScrollRect.
    /// </summary>
    public void OnSetActiveNode(EncounterMapNode a_pNode, bool a_showVisibility)
    {
        ScrollRect sr = GetComponentInChildren<ScrollRect>();
        if (sr != null)
        {
            // This one encounter map gets a fixed scroll position instead of the computed one.
            if (a_pNode.m_iEncounterMap == 928694357)
            {
                sr.verticalNormalizedPosition = 0.0318f;
            }
            else
            {
                RectTransform nodeRect = (RectTransform)a_pNode.transform;
                Rect rect = nodeRect.RectRelativeTo(sr.content);
                float targetY = rect.center.y + sr.content.sizeDelta.y / 2;
                // Abs turns the offset into a positive distance whatever its sign.
                targetY = Mathf.Abs(targetY);
				
			    RectTransform scrollRectTransform = sr.transform as RectTransform;
				targetY -= scrollRectTransform.sizeDelta.y / 2;
				
                sr.verticalNormalizedPosition = Mathf.Clamp(targetY / sr.content.sizeDelta.y, 0f, 1f);
            }
        }

        // The visibility manager may not exist. Unlocks are played only when the caller asks, as
        // the recenter coroutine does.
        if (a_showVisibility && StarMapVisibilityManager.Instance != null)
        {
            // Show any unlocks from this node.
            StarMapVisibilityManager.Instance.Show(a_pNode);
        }
    }

    private QuestUI GetInstancedQuestUI()
    {
        return m_questUI;
    }

    /// <summary>
    /// Instantiates under the quest spawn point with worldPositionStays false, so the panel adopts
    /// the parent's local layout. m_questUI is overwritten with the result even when creation
    /// fails, leaving it null.
    /// </summary>
    private QuestUI MakeInstanceQuestUI()
    {
        QuestUI questUI = null;
        if (m_pQuestUISpawnPoint != null)
        {
            GameObject goPrefab = AssetCacher.Instance().CacheAsset(QUEST_UI_PREFAB_ID, 1, AssetCacher.FlushMethod.Remove);
            if (goPrefab != null)
            {
                GameObject go = UnityEngine.Object.Instantiate(goPrefab) as GameObject;
                if (go != null)
                {
                    go.transform.SetParent(m_pQuestUISpawnPoint.transform, false);

                    questUI = go.GetComponent<QuestUI>();
                }
            }
            else
            {
                Logger.LogError("StarMapUI", "QuestUIPrefab not found");
            }
        }

        m_questUI = questUI;
        return questUI;
    }

    /// <summary>
    /// GetComponentInChildren also checks the spawn point itself and, by default, only active
    /// objects, so an inactive launch panel is not returned. No field caches the panel; it is found
    /// again from the hierarchy on each call.
    /// </summary>
    public LaunchUI GetInstancedLaunchUI()
    {
        LaunchUI launchUI = null;
        if (m_pLaunchUISpawnPoint != null)
        {
            launchUI = m_pLaunchUISpawnPoint.GetComponentInChildren<LaunchUI>();
        }

        return launchUI;
    }

    /// <summary>
    /// Parents with world position kept, then resets scale and local position explicitly. It gives
    /// the panel back-references to this UI and the shared input blocker.
    /// </summary>
    private LaunchUI MakeInstanceLaunchUI()
    {
        LaunchUI launchUI = null;
        if (m_pLaunchUISpawnPoint != null)
        {
            GameObject goPrefab = AssetCacher.Instance().CacheAsset(LAUNCH_UI_PREFAB_ID, 1, AssetCacher.FlushMethod.Remove);
            if (goPrefab != null)
            {
                GameObject go = UnityEngine.Object.Instantiate(goPrefab) as GameObject;
                if (go != null)
                {
                    go.transform.SetParent(m_pLaunchUISpawnPoint.transform);
                    go.transform.localScale = Vector3.one;
                    go.transform.localPosition = Vector2.zero;

                    launchUI = go.GetComponent<LaunchUI>();
                    if (launchUI != null)
                    {
                        launchUI.m_pStarMapUI = this;
                        launchUI.m_inputBlocker = m_pInputBlocker;
                    }
                }
            }
            else
            {
                Logger.LogError("StarMapUI", "LaunchUIPrefab not found");
            }
        }

        return launchUI;
    }

    /// <summary>
    /// Same build pattern as the launch panel, but it resets anchoredPosition so the grid sits on
    /// its parent's anchor. The archive is turned off for this use.
    /// </summary>
    private CrewCatalogUI MakeInstanceSelectionGridUI()
    {
        CrewCatalogUI selectionGrid = null;
        if (m_pSelectGridUISpawnPoint != null)
        {
            GameObject goPrefab = AssetCacher.Instance().CacheAsset(CREW_CATALOG_UI_PREFAB_ID, 1, AssetCacher.FlushMethod.Remove);
            if (goPrefab != null)
            {
                GameObject go = UnityEngine.Object.Instantiate(goPrefab) as GameObject;
                if (go != null)
                {
                    go.transform.SetParent(m_pSelectGridUISpawnPoint.transform);
                    go.transform.localScale = Vector3.one;
                    go.transform.position = Vector3.zero;

                    RectTransform rect = go.GetComponent<RectTransform>();
                    if (rect != null)
                    {
                        rect.anchoredPosition = Vector2.zero;
                    }

                    selectionGrid = go.GetComponent<CrewCatalogUI>();
                    selectionGrid.EnableArchive(false);
                }
            }
            else
            {
                Logger.LogError("StarMapUI", "SelectGridUI not found");
            }
        }

        return selectionGrid;
    }

    /// <summary>
    /// Reuses the live quest panel if there is one and creates it only otherwise.
    /// </summary>
    public void OnOpenQuestUI()
    {
        QuestUI questUI = GetInstancedQuestUI();
        if (questUI == null)
        {
            questUI = MakeInstanceQuestUI();
        }

        if (questUI != null)
        {
            questUI.Show();
        }
    }

    public void OnCloseAndReopenQuestUI()
    {
        // close and immediately reopen to get a fresh QuestUI (assume this is really only done after tutorial when isHiding isn't a thing)
        QuestUI questUI = GetInstancedQuestUI();
        if (questUI != null)
        {
            // Hides the old panel with true, while OnCloseQuestUI passes false.
            // MakeInstanceQuestUI then replaces the m_questUI reference either way.
            questUI.Hide(true);
        }

        questUI = MakeInstanceQuestUI();
        if (questUI != null)
        {
            questUI.Show();
        }
    }

    /// <summary>
    /// Refuses to hide while a reward window is open, the complete button is animating, or a hide
    /// is already running. Returns true only when no live panel exists, so after starting a hide it
    /// still returns false and OnBackButtonClicked stops there.
    /// </summary>
    public bool OnCloseQuestUI()
    {
        QuestUI questUI = GetInstancedQuestUI();
        if (questUI != null && !questUI.RewardWindowOpen && !questUI.AnimatingCompleteButton && !questUI.IsHiding)
        {
            questUI.Hide(false);

            // Once the quest panel closes, pending mission notifications are cleared and the
            // notification text and dock alerts are refreshed to match.
            MissionNotificationManager.Instance().ClearAllNotifications();
            m_pMissionNotificationUI.RefreshMissionCompleteText();
            m_buttonDock.UpdateAlerts();
        }

        return questUI == null;
    }

    /// <summary>
    /// Builds a throwaway node GameObject with the given costs and map id, then forces the launch
    /// panel open past any planet lock.
    /// </summary>
    public void OnOpenLaunchUI_DEBUGONLY(int a_mapTid, int a_fuelCost, int a_beaconCost)
    {
        GameObject node = new GameObject();
        node.name = "OpenLaunchUI DEBUG NODE";
        EncounterMapNode nodeData = node.AddComponent<EncounterMapNode>();
        nodeData.m_iEncounterMap = a_mapTid;
        nodeData.m_nFuelCost = a_fuelCost;
        nodeData.BeaconCost = a_beaconCost;
        nodeData.m_EncounterMapSector = new LocalizationText("EncounterMap", "Sector_Test");
        nodeData.m_EncounterMapName = new LocalizationText("EncounterMap", "Name");
        OnOpenLaunchUI(nodeData, true);
    }

    public void OnOpenLaunchUI(EncounterMapNode a_pNode, bool a_forceOpen)
    {
        // Opens when selection is unlocked, when the node is the single unlocked map, or when
        // forced.
        if (!m_lockPlanetSelection || a_pNode.m_iEncounterMap == m_unlockMapID || a_forceOpen)
        {
            LaunchUI launchUI = GetInstancedLaunchUI();
            if (launchUI == null)
            {
                launchUI = MakeInstanceLaunchUI();
            }

            if (launchUI != null)
            {
                launchUI.ShowUI(a_pNode);
                if (OnLaunchUI != null) 
                    OnLaunchUI(a_pNode.gameObject.name);
            }
        }
    }

    /// <summary>
    /// The invasion overload ignores m_unlockMapID and does not raise OnLaunchUI.
    /// </summary>
    public void OnOpenLaunchUI(InvasionInstance a_invasionInstance, bool a_forceOpen)
    {
        if (!m_lockPlanetSelection || a_forceOpen)
        {
            LaunchUI launchUI = GetInstancedLaunchUI();
            if (launchUI == null)
            {
                launchUI = MakeInstanceLaunchUI();
            }

            if (launchUI != null)
            {
                launchUI.ShowUI(a_invasionInstance);
            }
        }
    }

    /// <summary>
    /// Same return rule as OnCloseQuestUI: true only when no launch panel was found.
    /// </summary>
    private bool OnCloseLaunchUI()
    {
        LaunchUI launchUI = GetInstancedLaunchUI();
        if (launchUI != null && !launchUI.IsHiding)
        {
            launchUI.HideUI();
        }

        return launchUI == null;
    }

    /// <summary>
    /// Lookup order is the inspector field, then the static Instance, then a new instance from the
    /// prefab. The GameObject is activated before ShowUI is called.
    /// </summary>
    public void OnOpenSelectionGridUI()
    {
        UI.Crew.CrewCatalogUI selectionGrid = m_catalogInstance;
        if (selectionGrid == null)
        {
            selectionGrid = UI.Crew.CrewCatalogUI.Instance;
        }

        if (selectionGrid == null)
        {
            selectionGrid = MakeInstanceSelectionGridUI();
        }

        if (selectionGrid != null)
        {
            if (!selectionGrid.gameObject.activeInHierarchy)
            {
                selectionGrid.gameObject.SetActive(true);
            }
            selectionGrid.ShowUI(true);
        }
    }

    public void OnCloseSelectionGridUI()
    {
        // Closes through the static Instance only, not through m_catalogInstance.
        UI.Crew.CrewCatalogUI selectionGrid = UI.Crew.CrewCatalogUI.Instance;
        if (selectionGrid != null)
        {
            selectionGrid.HideUI(true, true);
        }
    }

    public void OnReturned(object a_returnedFrom)
    {
    }

    private void OnDestroy()
    {
        // Detaches Init from the marketing manager's notification so it is not called on this
        // destroyed object.
        if (MonoSingleton<MarketingManager>.Instance != null)
        {
            MonoSingleton<MarketingManager>.Instance.InterstitialWatcherNotification -= Init;
        }

        if (m_instance == this)
        {
            m_instance = null;
        }
    }

    /// <summary>
    /// Write-only flag set through LockBackButton; while true, OnCanUseBack returns false.
    /// </summary>
    private bool m_lockedBackButton;
    public bool LockBackButton
    {
        set { m_lockedBackButton = value; }
    }
    public bool OnCanUseBack()
    {
        // Back is allowed only when no loot window exists, back is not locked, and initialisation
        // has finished.
        return LootWindowUI.Instance == null && !m_lockedBackButton && m_initState.InitState == StarMapInitState.FINISHED;
    }

    /// <summary>
    /// Closes the quest panel first, then the launch panel, then leaves for the main deck. Because
    /// each close returns false when a panel was present, one press closes at most one panel.
    /// </summary>
    public void OnBackButtonClicked()
    {
        if (!OnCloseQuestUI())
        {
            return;
        }

        if (!OnCloseLaunchUI())
        {
            return;
        }

        OnMainDeck();
    }

    public void OnMainDeck()
    {
        LevelLoader.Instance.LoadLevel(GlobalRules.MAIN_DECK, true, true);
    }

    /// <summary>
    /// false calls Disable and true calls Show. ReEnableButtonDock uses the separate Enable call.
    /// </summary>
    public void EnableButtonDock(bool a_enable)
    {
        if (m_buttonDock != null)
        {
            if (!a_enable)
            {
                m_buttonDock.Disable();
            }
            else
            {
                m_buttonDock.Show();
            }
        }
    }

    public void ReEnableButtonDock()
    {
        if (m_buttonDock != null)
        {
            m_buttonDock.Enable();
        }
    }

    public void EnableTestMap(bool a_enable)
    {
        if (m_testMapObject != null)
        {
            m_testMapObject.SetActive(a_enable);
        }
    }

    /// <summary>
    /// Passing false releases the lock. The map id is stored whatever the lock value.
    /// </summary>
    public void LockPlanetSelection(bool a_lock, int a_mapID)
    {
        m_lockPlanetSelection = a_lock;
        m_unlockMapID = a_mapID;
    }

    private bool m_initialized = false;
    /// <summary>
    /// Runs before any Start, so other objects can rely on Instance in their own Start.
    /// </summary>
    void Awake()
    {
        StarMapUI.Instance = this;
        m_catalogInstance.Init(null, true);
    }

    /// <summary>
    /// Starts the scroll at the bottom and disables the currency buttons until Init re-enables
    /// them. It then registers the back handlers with the HUD and initialises the state manager
    /// before calling Init.
    /// </summary>
    void Start()
    {
        ScrollRect sr = GetComponentInChildren<ScrollRect>();
        if (sr != null)
        {
            sr.verticalNormalizedPosition = 0;
        }
        CurrencyDisplayUI.Instance().SetCurrencyButtonsInteractive(false);
        MissionManager.Instance.ValidateBonusMission(false);
        MissionManager.Instance.CheckForNewZoneRewards();
        HudController.instance.PushNavigationFlow(this, OnBackButtonClicked, OnReturned, OnCanUseBack);

        m_initState.Init(this);

        // Only send notifications if we're in a fully finished state.
        if (MonoSingleton<MarketingManager>.Instance != null
            && TutorialCheckpoints.IsTutorialFinished())
        {
            MonoSingleton<MarketingManager>.Instance.SendFyberStarMapLoadedEvent();
        }

        Init();

        // If an invasion is already active on entry, the invasion flow starts right away.
        if (InvasionManager.Instance.ActiveInvasionInstance != null)
        {
            OnInvasionButton();
        }
    }

    /// <summary>
    /// When player data is not loaded, the test map and button dock keep their scene defaults.
    /// Recentering needs either the all-tutorials-seen flag or the tutorial-complete checkpoint.
    /// Debris is skipped on low-memory devices.
    /// </summary>
    private void Init()
    {
        Logger.LogStatus("StarMapUI", "showing notifications");
        ShowNotifications();
        
        Logger.LogStatus("StarMapUI", "Getting player data");
        PersistManager.PlayerData playerData = null;
        if (PersistManager.Instance() != null && PersistManager.Instance().IsLoaded)
        {
            playerData = PersistManager.Instance().GetPlayerData();
        }

        Logger.LogStatus("StarMapUI", "disable or enable test map");
        // Make test map visible / invisible
        if (playerData != null)
        {
            EnableTestMap(playerData.m_enableTestMap);
        }

        Logger.LogStatus("StarMapUI", "enable button dock");
        // Enable / disable the button dock.
        if (playerData != null)
        {
            EnableButtonDock(playerData.m_enableButtonDock);
        }

        Logger.LogStatus("StarMapUI", "recenter on last encounter");
        // Pan ScrollRect to previous encounter once the tutorials are done.
        if ((playerData != null && playerData.m_markAllTutorialsSeen) ||
            TutorialCheckpoints.IsCheckpointComplete(TUTORIAL_CHECKPOINT.TUTORIAL_COMPLETE))
        {
            RecenterOnLastEncounter();
        }

        if (GlobalMethods.IsLowMemDevice() == false)
        {
            SpawnDebris();
        }

        // Restores the currency buttons that Start made non-interactive.
        CurrencyDisplayUI.Instance().SetCurrencyButtonsInteractive(true);

        if (m_crossPromoAnchor != null)
        {
            Logger.LogStatus("StarMapUI", "Checking for cross promos");
            string activePromo = PromoManager.Instance.GetActivePromo();
            if (!string.IsNullOrEmpty(activePromo))
            {
                PromoManager.Instance.GetMainArt(activePromo, m_crossPromoAnchor.transform, null, 0f);
            }
        }

        Logger.LogStatus("StarMapUI", "done with init");
        // Set last, so IsInitialized stays false while any step above is still running.
        m_initialized = true;
    }

    /// <summary>
    /// Points every ParallaxRect in the debris prefab, inactive ones included, at the star map
    /// content RectTransform. That target is null if no content object is assigned. The instance is
    /// then parented under the spawn point without keeping world position.
    /// </summary>
    private void SpawnDebris()
    {
        Logger.LogStatus("StarMapUI", "creating debris");
        if (m_DebrisSpawnPoint != null)
        {
            GameObject goPrefab = AssetCacher.Instance().CacheAsset(DEBRIS_TID, 1, AssetCacher.FlushMethod.Remove);
            if (goPrefab != null)
            {
                GameObject go = UnityEngine.Object.Instantiate(goPrefab) as GameObject;
                if (go != null)
                {
                    var rects = go.GetComponentsInChildren<ParallaxRect>(true);
                    if (rects != null && rects.Length > 0)
                    {
                        RectTransform parent = null;
                        if (m_starMapContentObject != null)
                        {
                            parent = m_starMapContentObject.GetComponent<RectTransform>();
                        }

                        foreach (var pr in rects)
                        {
                            pr.m_pTargetRect = parent;
                        }
                    }

                    go.transform.SetParent(m_DebrisSpawnPoint.transform, false);
                }
            }
        }

    }

    private void ShowNotifications()
    {
        if (m_pMissionNotificationUI != null)
        {
            m_pMissionNotificationUI.UpdateNotifications();
        }
    }

    #region Centering methods
    private void RecenterOnLastEncounter()
    {
        StartCoroutine(RecenterOnLastEncounterCR());
    }

    /// <summary>
    /// After a one-frame wait, it takes the first zone matching the saved zone id and, within it,
    /// the first node, inactive ones included, matching the saved encounter id. If either lookup
    /// fails, nothing moves.
    /// </summary>
    private IEnumerator RecenterOnLastEncounterCR()
    {
        yield return null; // delay for a frame
        PersistManager.PlayerData playerData = PersistManager.Instance().GetPlayerData();

        int lastZone = playerData.m_lastCompletedEncounterZone;
        int encounterId = playerData.m_lastCompletedEncounterId;

        EncounterMapZone lastZonePlayed = null;
        if (m_zones != null)
        {
            for (int currItem = 0;
                 currItem < m_zones.Length && lastZonePlayed == null;
                 currItem++)
            {
                if (m_zones[currItem] != null && m_zones[currItem].m_nZoneID == lastZone)
                {
                    lastZonePlayed = m_zones[currItem];
                }
            }
        }

        if (lastZonePlayed != null)
        {
            EncounterMapNode[] nodes = lastZonePlayed.GetComponentsInChildren<EncounterMapNode>(true);
            if (nodes != null)
            {
                EncounterMapNode recenterOnNode = null;
                for (int currNode = 0;
                     currNode < nodes.Length && recenterOnNode == null;
                     currNode++)
                {
                    if (nodes[currNode] != null && nodes[currNode].m_iEncounterMap == encounterId)
                    {
                        recenterOnNode = nodes[currNode];
                    }
                }

                if (recenterOnNode != null)
                {
                    OnSetActiveNode(recenterOnNode, true);
                }
            }
        }
    }
    #endregion

    #region Invasions
    /// <summary>
    /// On a successful ping with player data present, it asks for the player handle and continues
    /// in PlayerHandleDownloaded. A missing manager or missing data ends the flow silently.
    /// </summary>
    public void OnInvasionButton()
    {
	    // Ping the server first. 
		GameUtils.PingServer((bool success) =>
		{
			if (success)
			{
		        PersistManager.PlayerData playerData;

		        if (!PersistManager.HasInstance)
		        {
		            return;
		        }

		        playerData = PersistManager.Instance().GetPlayerData();
		        if (playerData == null)
		        {
		            return;
		        }

		        PlayerHandleSetupUI.EnsurePlayerHandleDownloaded(PlayerHandleDownloaded);
			}
			else
			{
				// There was an error, should make sure to cancel everything in case of dropconnections before errors appear to player.
				InvasionManager.Instance.ActiveInvasionInstance = null;
			}
		}, true, "InvasionButton::OnInvasionButton");
    }

    /// <summary>
    /// With a handle, it builds the invasion list under the launch spawn point. Without one, it
    /// opens the handle setup UI, unless the query failed with a server error, in which case only a
    /// notification window is shown.
    /// </summary>
    private void PlayerHandleDownloaded(bool a_hasHandle, PlayerHandleSetupUI.PlayerHandleQueryResult a_queryResult)
    {
        if (a_hasHandle)
        {
            GlobalRules.Instance().InvasionGlobalData.CreateInvasionListUI(m_pLaunchUISpawnPoint.transform);
        }
        else
        {
            if (a_queryResult != PlayerHandleSetupUI.PlayerHandleQueryResult.ServerErrorOccured)
            {
                PlayerHandleSetupUI.DisplayPlayerHandleSetupUI(transform.root, false);
            }
            else
            {
                UIUtils.CreateNotificationWindow(
                    MonoSingleton<FriendManager>.Instance.ServerHandleQueryFailed, null, null, true, true, false);
            }
        }
    }

    /// <summary>
    /// Takes the result of an invasion creation. Any status other than success is logged and stops;
    /// on success it force-opens the launch panel for the local user's invasion.
    /// </summary>
    private void OpenInvasionLaunchUI(InvasionInstance a_instance, CatsData.InvasionOperationStatus a_status)
    {
        if (a_status != CatsData.InvasionOperationStatus.IOS_SUCCESS)
        {
            Logger.LogError("StarMapUI", "CreateInvasion returned status " + a_status);
            return;
        }

        OnOpenLaunchUI(InvasionManager.Instance.GetInvasionForLocalUser(), true);
    }

    #endregion
}

/// <summary>
/// Serializable record of a content GameObject with its Image, its direct children's Images, and
/// view and loaded flags that this class only stores.
/// </summary>
[Serializable]
public class ContentObject
{
    [SerializeField]
    private GameObject m_contentGameObject;
    /// <summary>
    /// Iterating a Transform visits direct children only. ChildImages stays null when no child has
    /// an Image, and a_object must not be null.
    /// </summary>
    public ContentObject(GameObject a_object, bool a_inView)
    {
        m_contentGameObject = a_object;
        m_inView = a_inView;
        ImageComp = m_contentGameObject.GetComponent<Image>();
        foreach (Transform t in m_contentGameObject.transform)
        {
            Image child = t.gameObject.GetComponent<Image>(); 
            if (child != null)
            {
                if (ChildImages == null)
                    ChildImages = new List<Image>();

                ChildImages.Add(child);
            }
        }
    }
    public Image ImageComp { get; set; }
    public List<Image> ChildImages { get; set; }
    public GameObject ContentGameObject { get { return m_contentGameObject; } }
    [SerializeField]
    private bool m_inView;
    public bool IsInView { get { return m_inView; } set { m_inView = value; } }
    [SerializeField]
    private bool m_loaded;
    public bool IsLoaded { get { return m_loaded; } 
                           set { m_loaded = value; }
                         }

    /// <summary>
    /// Unloads the sprite textures of the object's own Image and each child Image through
    /// Resources.UnloadAsset. IsLoaded is left unchanged.
    /// </summary>
    public void UnloadTextures()
    {
        if (ImageComp != null)
        {
            Resources.UnloadAsset(ImageComp.sprite.texture);
        }

        if (ChildImages != null)
        {
            for (int z = 0; z < ChildImages.Count; z++)
            {
                Resources.UnloadAsset(ChildImages[z].sprite.texture);
            }
        }
    }
}
