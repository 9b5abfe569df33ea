/*
 * Runs the end-of-map victory reward screen. It spawns loot containers listed in the encounter
 * map's m_lootCollected onto the TurnManager treasure spawn points and reveals each one as the
 * player opens it. It then offers soft- and hard-currency map-win bonuses as extra containers
 * before handing control back to TurnManager. m_Mode is a small state machine advanced by
 * OnContinue, while Update keeps spawning queued containers in Treasure mode and adds a tap-hint
 * hand after idle time. OnOpenLootContainer is the callback every spawned container reports to: it
 * removes the container's entry, credits bonuses and saves player data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UI;
using Platform.Utility;
using Platform.Logging;

public class VictoryRewardsUI : MonoBehaviour
{
    /// <summary>
    /// Cached in Start, which throws if it or its m_pEncounterMap is null, so later methods rely on
    /// both existing; SpawnLootContainer still checks them again.
    /// </summary>
    private PersistManager.PlayerData m_pPlayerData;
    /// <summary>
    /// Template ID of the container used for map-win currency bonuses; ShowMapWinBonus appends it
    /// to m_lootCollected as "TID:" plus this number so SpawnLootContainer can load it like any
    /// other entry.
    /// </summary>
    private const int COMPLETE_BONUS_CONTAINER_TID = 2122088987;
 #region fields
	/// <summary>
	/// Reference to the reward panel.
	/// </summary>
	[SerializeField]
	public GameObject m_RewardPanel;
	
	/// <summary>
	/// Reference to the loot container and the card(gives level and generation information).
	/// </summary>
    [SerializeField]
    GameObject m_TextFields;
	
    /// <summary>
    /// Reference to the continue button.
    /// </summary>
    [SerializeField]
    public Button m_ContinueButton;
	
	/// <summary>
	/// Reference to a description text.
	/// </summary>
	[SerializeField]
	public Text m_ItemAmountText;
	
    [SerializeField]
    public Text m_ItemNameText;
    /// <summary>
    /// How long does it take the reward or container to move to position.
    /// </summary>
    [Tooltip("How long does it take the reward or container to move to position.")]
    [SerializeField]
    public float m_fMoveDuration = 1.0f;

    [Tooltip("Time between spawning loot containers.")]
    [SerializeField]
    public float m_fSpawnLootContainerDelay = 0.5f;

    [SerializeField]
    public Vector3 m_RewardStartScale = new Vector3(0.5f, 0.5f, 1.0f);

    [SerializeField]
    public Vector3 m_LootContainerStartScale = new Vector3(0.5f, 0.5f, 1.0f);

    [SerializeField]
    public LocalizationText m_FailedToGiveEgg = new LocalizationText("WinUI", "FailedToGiveEgg");

    [SerializeField]
    private GameObject m_handPrefab;

    [SerializeField]
    private Vector2 m_handOffset;

    [SerializeField]
    private LocalizationText m_LevelCompleteBonusText;

    /// <summary>
    /// Idle seconds before the hint hand appears; Update adds one more second, so the default 5
    /// waits 6 seconds without an open popup.
    /// </summary>
    [SerializeField]
    private float m_waitTimeToSpawnHand = 5.0f;

    /// <summary>
    /// Delay DanceNoLoot waits before closing the screen when there is nothing to show.
    /// </summary>
    [SerializeField]
    private float m_noLootWaitTime = 2.0f;

    [SerializeField] private RevealHelper m_revealHelperPrefab;
    [SerializeField] private Transform m_revealHelperParent;
    /// <summary>
    /// Set when a container is revealed or a bonus is shown; HideRewardPanel only animates out and
    /// finishes while this is true.
    /// </summary>
    private bool m_bRewardsVisible = false;
    /// <summary>
    /// Number of spawned containers not yet opened: each spawn adds one and each open subtracts
    /// one. When it returns to zero the continue button is enabled, and the hint hand only appears
    /// while it is above zero.
    /// </summary>
    private int m_nLootContainersSpawned = 0;
    /// <summary>
    /// Position in m_lootCollected of the next entry to spawn. Opening a listed container removes
    /// its entry, so the index is stepped back by one to keep pointing at the same next entry.
    /// Example: list [A,B,C] with A and B spawned gives index 2; opening A leaves [B,C] and index
    /// 1, so the next spawn reads C.
    /// </summary>
    private int m_lootContainerIndex = 0;
    /// <summary>
    /// Seconds since the last spawn attempt; SpawnLootContainer resets it on entry, so in Treasure
    /// mode Update retries about every m_fSpawnLootContainerDelay seconds whether or not the
    /// attempt succeeded.
    /// </summary>
    private float m_fSpawnElapsedTime = 0f;
    /// <summary>
    /// Idle timer for the hint hand; reset on every spawn and open, and only advanced while no
    /// popup controller is active.
    /// </summary>
    private float m_noActionTimer = 0f;
    private bool m_handCreated = false;
    private GameObject m_handObject;
    private UI.Confirmation.ConfirmationUI m_failedEggUI;
    private RevealHelper m_revealHelper;
    bool m_seenFullCrewError;
    /// <summary>
    /// Set when the currency bonus container is spawned so that opening it credits the wallet
    /// through AddMapBonusReward; cleared once that runs.
    /// </summary>
    private bool m_mapBonus = false;
    /// <summary>
    /// Marks that the war plans container, spawned from a prefab rather than from m_lootCollected,
    /// is on screen. While set, opening does not step back m_lootContainerIndex, and the open marks
    /// the war plans as collected and forces a save.
    /// </summary>
    private bool m_warPlansLootContainer = false;
    #endregion
    /// <summary>
    /// Description given to the reveal helper for the next opened container; each spawn overwrites
    /// it, and null gives an empty description.
    /// </summary>
    private LocalizationText m_revealLocalizationText = null;
    /// <summary>
    /// Starts as WarPlans, the enum's first value; Start switches to Treasure unless a war plans
    /// container was spawned.
    /// </summary>
    private RewardUIMode m_Mode;
    [SerializeField] SpecificSoundGroup m_ContainerPopSound;

    /// <summary>
    /// States of the reward flow. The usual order is WarPlans (optional), Treasure, GiveSC, GiveHC;
    /// OnContinue moves between them, and ShowMapWinBonus skips a currency step whose amount is
    /// zero.
    /// </summary>
    public enum RewardUIMode
    {
        WarPlans,
        Treasure,
        GiveSC,
        GiveHC,
    }

	// Use this for initialization
	void Start ()
	{
		// Start throws at once when a required reference is missing, since the flow below uses
		// these references without further checks.
		if(m_RewardPanel == null)
		{
			throw new System.Exception("m_RewardPanel is null.");
		}

        if (m_ContinueButton == null)
		{
			throw new System.Exception("m_ContinueButton is null.");
		}

		if(m_ItemAmountText == null)
		{
			throw new System.Exception("m_ItemDescriptionText is null");
		}

		EventManager.NotifyEventAll(Events.EVENT_VICTORY_REWARD_UI_OPENED);

        // Currency buttons are shown but kept non-interactive; Update repeats the non-interactive
        // call every frame.
        if(CurrencyDisplayUI.Instance() != null)
        {	
			CurrencyDisplayUI.Instance().SetCurrencyButtonsInteractive(false);
			CurrencyDisplayUI.Instance().ShowCurrencyButtons(true);
		}

        m_ContinueButton.gameObject.SetActive(false);
        m_TextFields.SetActive(false);
			
		// Store off a cache to local variable for convinience.
		m_pPlayerData = PersistManager.Instance().GetPlayerData();
		
		if(m_pPlayerData == null)
		{
			throw new System.Exception ("Player persist data or player current encounter data is null!");
		}
		
		if(m_pPlayerData.m_pEncounterMap == null)
		{
			throw new System.Exception ("Persistent encounter map data is null.");
		}

        // CheckSpawnWarPlans may already have spawned the war plans container, which leaves m_Mode
        // at WarPlans so the regular treasure waits until Continue.
        if(!CheckSpawnWarPlans(m_pPlayerData.m_pEncounterMap))
        {
            m_Mode = RewardUIMode.Treasure;
        }

        // The reveal helper must exist before any container can be opened, since
        // OnOpenLootContainer and ShowMapWinBonus use it.
        m_revealHelper = Instantiate(m_revealHelperPrefab) as RevealHelper;
        m_revealHelper.transform.SetParent(m_revealHelperParent, false);
        if (m_Mode == RewardUIMode.Treasure)
        {
            SpawnLootContainer();
        }
        // Nothing was spawned here (no free spot, empty list, or failed load). If the map bonus
        // was already given, or there is no currency bonus, the screen closes after
        // m_noLootWaitTime; otherwise it goes straight to the soft or hard currency bonus.
        if (m_nLootContainersSpawned == 0)
        {

            if(ReceivedEndMapBonus())
            {
                StartCoroutine(DanceNoLoot());
            }
            else if ((int)TurnManager.sm_Instance.MapWinSC > 0)
            {
                m_Mode = RewardUIMode.GiveSC;
                StartCoroutine(ShowMapWinBonus(true, 0.1f));
            }
            else if ((int)TurnManager.sm_Instance.MapWinHC > 0)
            {
                m_Mode = RewardUIMode.GiveHC;
                StartCoroutine(ShowMapWinBonus(false, 0.1f));
            }
            else
            {
                StartCoroutine(DanceNoLoot());
            }
        }

        if (TurnManager.sm_Instance != null)
        {
            TurnManager.sm_Instance.EnableBoard(false);
        }
	}

    /// <summary>
    /// True when the encounter was completed before or the map-complete rewards were already
    /// granted; in both cases no currency bonus is offered and Continue simply closes the screen.
    /// </summary>
    private bool ReceivedEndMapBonus()
    {
        if (m_pPlayerData.HasCompletedEncounter(m_pPlayerData.m_pEncounterMap.m_nEncounterMapID))
        {
            return true;
        }
        if (m_pPlayerData.m_pEncounterMap.m_mapCompleteRewardsGiven)
        {
            return true;
        }
        return false;
    }

    IEnumerator DanceNoLoot()
    {
        yield return new WaitForSeconds(m_noLootWaitTime);
        OnDone();
    }

    /// <summary>
    /// Advances the m_Mode state machine when the continue button is pressed. Opening the
    /// hard-currency container sets m_mapCompleteRewardsGiven, so the Continue after it ends at
    /// OnDone through ReceivedEndMapBonus rather than in the GiveHC case.
    /// </summary>
    public void OnContinue()
    {
        m_ContinueButton.gameObject.SetActive(false);

        if (ReceivedEndMapBonus())
        {
            OnDone();
        }
        else
        {
            switch (m_Mode)
            {
                case RewardUIMode.Treasure:
                    {
                        m_Mode = RewardUIMode.GiveSC;
                        StartCoroutine(ShowMapWinBonus(true, 0.5f));
                    }
                    break;
                case RewardUIMode.GiveSC:
                    {
                        // From GiveSC, the hard-currency bonus is offered only if there is any;
                        // otherwise the screen closes.
                        if ((int)TurnManager.sm_Instance.MapWinHC > 0)
                        {
                            m_Mode = RewardUIMode.GiveHC;
                            StartCoroutine(ShowMapWinBonus(false, 0.5f));
                        }
                        else
                        {
                            OnDone();
                        }
                    }
                    break;
                case RewardUIMode.GiveHC:
                    {
                        HideRewardPanel();
                    }
                    break;
                case RewardUIMode.WarPlans:
                    {
                        // Leaving WarPlans: spawn the first regular container; if none can be
                        // spawned, go straight to the soft-currency bonus, otherwise Treasure mode
                        // lets Update spawn the rest.
                        if (!SpawnLootContainer())
                        {
                            m_Mode = RewardUIMode.GiveSC;
                            StartCoroutine(ShowMapWinBonus(true, 0.5f));
                        }
                        else
                        {
                            m_Mode = RewardUIMode.Treasure;
                        }
                    }
                    break;
            }
        }
    }

    void Update()
	{
        // Only time with no popup open counts as idle.
        if(UIPopupController.m_activeController == null)
        {
            m_noActionTimer += Time.deltaTime;
        }
        // The hand needs an unopened container on screen to point at; m_handCreated stays false if
        // CreateHand finds no occupied spawn point, so it retries every frame.
        if (m_noActionTimer >= m_waitTimeToSpawnHand + 1.0f && !m_handCreated && m_nLootContainersSpawned != 0)
        {
            CreateHand();
        }
        // Keeps filling free spawn points from m_lootCollected while in Treasure mode;
        // SpawnLootContainer returns false once the list is used up or every spot is taken.
        if (m_Mode == RewardUIMode.Treasure)
        {
            m_fSpawnElapsedTime += Time.deltaTime;
            if (m_fSpawnElapsedTime > m_fSpawnLootContainerDelay)
            {
                SpawnLootContainer();
            }
        }
        if (CurrencyDisplayUI.Instance() != null)
        {
            CurrencyDisplayUI.Instance().SetCurrencyButtonsInteractive(false);
        }
    }

	/// <summary>
	/// Open callback registered on every spawned container. It clears the hint, removes the
	/// container's entry from m_lootCollected, rolls or uses its preset contents, reveals its card,
	/// credits a pending map bonus, spawns the next container and saves player data.
	/// </summary>
	void OnOpenLootContainer(LootContainer a_pObject, bool a_error)
	{
        m_noActionTimer = 0f;
        m_handCreated = false;
        if (m_handObject != null)
        {
            Destroy(m_handObject);
        }

        // Opening the hard-currency bonus marks the map-complete rewards as given, which makes
        // ReceivedEndMapBonus true from here on.
        if(m_Mode == RewardUIMode.GiveHC)
        {
            m_pPlayerData.m_pEncounterMap.m_mapCompleteRewardsGiven = true;
        }

		LootContainer loot = a_pObject.GetComponent<LootContainer>();
		if(loot == null)
		{
			throw new System.Exception ("LootContainer component is missing.");
		}

        int tid = (int)loot.GetComponent<TemplateID>();
        string sLootContainerTID = tid.ToString();
        m_revealHelper.Clear();
        // The entry format matches what ShowMapWinBonus adds, "TID:" followed by the template ID.
        m_pPlayerData.m_pEncounterMap.m_lootCollected.Remove("TID:" + sLootContainerTID);
        if (!m_warPlansLootContainer)
        {
            m_lootContainerIndex--;
        }
        // Opened containers always give something. Containers with preset UserData, such as the
        // currency bonus carrying a CurrencyData, skip rolling.
        loot.SetNothingChance(0);
        if (loot.UserData == null)
        {
            loot.RollLoot(Accounting.Ledger.Reason.Reward);
        }

        if (m_revealLocalizationText != null)
        {
            m_revealHelper.Description = m_revealLocalizationText.Text;
        }
        else
        {
            m_revealHelper.Description = string.Empty;
        }

        // The previous flag is passed in and the negated result stored, so the value carries
        // across every container opened on this screen.
        m_seenFullCrewError = !loot.AutoHatchIfEgg(m_seenFullCrewError);

        if(loot.CardType != CardUtils.CardUsageType.None)
        {
            loot.CreateCard(Accounting.Ledger.Reason.Reward);
            m_revealHelper.ParentRevealedCard(loot.Card);
            m_revealHelper.ShowCard();
            m_revealHelper.StartRevealAnimation();
        }

        if (m_bRewardsVisible == false)
        {
            m_bRewardsVisible = true;
        }

        // Currency is credited only when the bonus container is opened, not when it is shown.
        if (m_mapBonus)
        {
            AddMapBonusReward();
            m_mapBonus = false;
        }

        // The count drops before the next spawn attempt, so if a new container appears the
        // continue button stays hidden.
        m_nLootContainersSpawned--;

        // Spawn next loot container if there is one, otherwise show the continue button
        SpawnLootContainer();
        if (m_nLootContainersSpawned == 0)
        {
            StartCoroutine(EnableContinueButtonCR(1.5f));
        }

        bool save = true;

        // Saving is switched off for this one map ID, but collecting war plans below turns it back
        // on.
        if(m_pPlayerData.m_pEncounterMap.m_nEncounterMapID == 70234328)
        {
            save = false;
        }

        if(m_warPlansLootContainer)
        {
            m_warPlansLootContainer = false;
            PersistManager.Instance().GetPlayerData().m_pEncounterMap.m_warPlansSpawnData.m_warPlansCollected = true;
            save = true;
        }

        PersistManager.Instance().SavePlayerData(save);
	}

    IEnumerator EnableContinueButtonCR(float a_waitTime)
    {
        yield return new WaitForSeconds(a_waitTime);
        m_ContinueButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Plays the panel's exit animation and calls OnDone after the delay it returns, or at once
    /// when there is none; does nothing if no reward is visible.
    /// </summary>
    private void HideRewardPanel()
    {
        if (m_bRewardsVisible == true)
        {
            m_bRewardsVisible = false;

            float delay = GameObjectTools.PlayTrigger(m_RewardPanel, "animate_up");
            if (delay > 0.0f)
            {
                Invoke("OnDone", delay);
            }
            else
            {
                OnDone();
            }
        }
    }

    /// <summary>
    /// Spawns the m_lootCollected entry at m_lootContainerIndex into a free spawn point and returns
    /// whether a container was created. A free point is one with no children; an override point is
    /// used only if free, with no fallback to the regular points. The override data, text and pop
    /// sound are used by the currency bonus.
    /// </summary>
    private bool SpawnLootContainer(object a_overrideData = null, LocalizationText a_overrideText = null, GameObject a_overrideSpawnPoint = null, bool a_popSound = false)
    {
        m_fSpawnElapsedTime = 0f;
        if (m_pPlayerData == null || m_pPlayerData.m_pEncounterMap == null)
        {
            return false;
        }

        // Loop over the points where we can spawn the loot containers
        GameObject objSpawnSpotAvailable = null;
        if (a_overrideSpawnPoint != null)
        {
            if (a_overrideSpawnPoint.transform.childCount == 0)
            {
                objSpawnSpotAvailable = a_overrideSpawnPoint;
            }
        }
        else
        {
            foreach (GameObject obj in TurnManager.sm_Instance.TreasureSpawnPoints)
            {
                if (obj.transform.childCount == 0)
                {
                    objSpawnSpotAvailable = obj;
                    break;
                }
            }
        }

        // Bail out if we didn't find a spawn spot
        if (objSpawnSpotAvailable == null)
        {
            return false;
        }

        // See if the loot collected count
        if (m_pPlayerData.m_pEncounterMap.m_lootCollected.Count == 0)
        {
            return false;
        }

        // Create the loot box.
        GameObject pLootContainerPrefab = null;

        // An index at or past the end means every listed entry has already been spawned.
        if (m_lootContainerIndex < m_pPlayerData.m_pEncounterMap.m_lootCollected.Count)
        {
            pLootContainerPrefab = AssetCacher.Instance().CacheAsset(m_pPlayerData.m_pEncounterMap.m_lootCollected[m_lootContainerIndex], 1, AssetCacher.FlushMethod.Remove);
            m_lootContainerIndex++;
        }

        if (pLootContainerPrefab == null)
		{
			return false;
		}


        GameObject pLootPrefabInstance = Instantiate(pLootContainerPrefab) as GameObject;
		pLootPrefabInstance.transform.SetParent(objSpawnSpotAvailable.transform, false);
        // Counted as soon as it is instantiated, before the component check below.
        m_nLootContainersSpawned++;

		// Get the component.
		LootContainer pLootContainer = pLootPrefabInstance.GetComponent<LootContainer>();
		
		if(pLootContainer == null)
		{
			throw new System.Exception ("LootContainer prefab is missing LootContainerItem component.");
		}
		
		// Setup container.
        if (a_overrideData != null)
        {
            // Without override data the container keeps whatever UserData it has, and
            // OnOpenLootContainer rolls loot only if that is null.
            pLootContainer.UserData = a_overrideData;
        }
        m_revealLocalizationText = a_overrideText;

        pLootContainer.m_OpenCallback = new LootContainer.OnContainerOpen(OnOpenLootContainer);

        MoveHelper pMoveHelper = pLootPrefabInstance.GetComponent<MoveHelper>();
        if (pMoveHelper == null)
        {
            pMoveHelper = pLootPrefabInstance.AddComponent<MoveHelper>();
        }
        // Flies from the HUD treasure widget to the spawn point while scaling from
        // m_LootContainerStartScale to the prefab's own scale, both over m_fMoveDuration.
        pMoveHelper.Move(HudController.instance.GetTreasureWidget().transform.position, pLootPrefabInstance.transform.position, m_fMoveDuration);

        // Setup the scale
        ScaleHelper pScaleHelper = pLootPrefabInstance.GetComponent<ScaleHelper>();
        if (pScaleHelper == null)
        {
            pScaleHelper = pLootPrefabInstance.AddComponent<ScaleHelper>();
        }
        pScaleHelper.Scale(m_LootContainerStartScale, pLootPrefabInstance.transform.localScale, m_fMoveDuration);

        m_noActionTimer = 0f;
        if (a_popSound && m_ContainerPopSound != null && m_ContainerPopSound.m_soundBank != PlatformAudioManager.SoundBank.kNone && !string.IsNullOrEmpty(m_ContainerPopSound.m_soundGroup))
        {
            m_ContainerPopSound.Play();
        }
        return true;
	}

    /// <summary>
    /// Same spawn steps as SpawnLootContainer but for a given prefab instead of an m_lootCollected
    /// entry: it always uses the first free treasure spawn point, clears the reveal text and plays
    /// the pop sound whenever one is configured. Used for the war plans container, so
    /// m_lootContainerIndex is not touched.
    /// </summary>
    private bool SpawnLootContainerPrefab(LootContainer a_prefab)
    {
        m_fSpawnElapsedTime = 0f;
        if (m_pPlayerData == null || m_pPlayerData.m_pEncounterMap == null)
        {
            return false;
        }

        // Loop over the points where we can spawn the loot containers
        GameObject objSpawnSpotAvailable = null;
        foreach (GameObject obj in TurnManager.sm_Instance.TreasureSpawnPoints)
        {
            if (obj.transform.childCount == 0)
            {
                objSpawnSpotAvailable = obj;
                break;
            }
        }

        // Bail out if we didn't find a spawn spot
        if (objSpawnSpotAvailable == null)
        {
            return false;
        }

        // Create the loot box.
        if (a_prefab == null)
        {
            return false;
        }

        GameObject pLootContainerPrefab = a_prefab.gameObject;


        GameObject pLootPrefabInstance = Instantiate(pLootContainerPrefab) as GameObject;
        pLootPrefabInstance.transform.SetParent(objSpawnSpotAvailable.transform, false);
        m_nLootContainersSpawned++;

        // Get the component.
        LootContainer pLootContainer = pLootPrefabInstance.GetComponent<LootContainer>();

        if (pLootContainer == null)
        {
            throw new System.Exception("LootContainer prefab is missing LootContainerItem component.");
        }

        // Setup container.
        m_revealLocalizationText = null;

        pLootContainer.m_OpenCallback = new LootContainer.OnContainerOpen(OnOpenLootContainer);

        MoveHelper pMoveHelper = pLootPrefabInstance.GetComponent<MoveHelper>();
        if (pMoveHelper == null)
        {
            pMoveHelper = pLootPrefabInstance.AddComponent<MoveHelper>();
        }
        pMoveHelper.Move(HudController.instance.GetTreasureWidget().transform.position, pLootPrefabInstance.transform.position, m_fMoveDuration);

        // Setup the scale
        ScaleHelper pScaleHelper = pLootPrefabInstance.GetComponent<ScaleHelper>();
        if (pScaleHelper == null)
        {
            pScaleHelper = pLootPrefabInstance.AddComponent<ScaleHelper>();
        }
        pScaleHelper.Scale(m_LootContainerStartScale, pLootPrefabInstance.transform.localScale, m_fMoveDuration);

        m_noActionTimer = 0f;
        if (m_ContainerPopSound != null && m_ContainerPopSound.m_soundBank != PlatformAudioManager.SoundBank.kNone && !string.IsNullOrEmpty(m_ContainerPopSound.m_soundGroup))
        {
            m_ContainerPopSound.Play();
        }
        return true;
    }

    /// <summary>
    /// Places the tap-hint hand on an occupied spawn point. The loop runs from the last point down
    /// and overwrites parent each time, so the lowest-index occupied point wins; the centre point,
    /// where the currency bonus spawns, is only a fallback.
    /// </summary>
    void CreateHand()
    {
        
        
        if (m_handPrefab != null)
        {
            Transform parent = null;
            for (int i = TurnManager.sm_Instance.TreasureSpawnPoints.Count - 1; i >= 0; i--)
            {
                GameObject obj = TurnManager.sm_Instance.TreasureSpawnPoints[i];

                if (obj.transform.childCount > 0)
                {
                    parent = obj.transform;
                }
            }

            if(parent == null && TurnManager.sm_Instance.CenterMostSpawnPoint.transform.childCount > 0)
            {
                parent = TurnManager.sm_Instance.CenterMostSpawnPoint.transform;
            }
            

            if (parent != null)
            {
                m_handCreated = true;
                m_handObject = Instantiate(m_handPrefab) as GameObject;
                m_handObject.transform.SetParent(parent.transform, false);
                m_handObject.transform.localPosition= new Vector2(m_handObject.transform.localPosition.x + m_handOffset.x, m_handObject.transform.localPosition.y + m_handOffset.y);
                GameObjectTools.GetComponentInChildren<Animator>(m_handObject).SetTrigger("tap");
            }
        }
    }

    /// <summary>
    /// Hands control back to TurnManager to award XP and destroys this screen immediately; the
    /// lines after the destroy use only TurnManager, not this object's fields.
    /// </summary>
    private void OnDone()
    {
        TurnManager.sm_Instance.SetXPBattleState();
        TurnManager.sm_Instance.ReturnFromVictoryScreenAndAwardXP();
        DestroyImmediate(gameObject);
        TurnManager.sm_Instance.FadeOverlays[1].transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Writes to the first Text found under a_pParent and returns it, or returns null without
    /// writing when there is none.
    /// </summary>
    static Text SetText(Transform a_pParent, string a_sText)
    {
        Text pText = GameObjectTools.GetComponentInChildren<Text>(a_pParent);
        if (pText == null)
        {
            return null;
        }

        pText.text = a_sText;
        return pText;
    }

    /// <summary>
    /// Shows one currency bonus after a_waitTime: soft currency when a_softCurrency is true, else
    /// hard. A zero or negative amount calls OnContinue so the state machine moves on at once; for
    /// example GiveSC with no soft currency goes on to GiveHC or OnDone.
    /// </summary>
    private IEnumerator ShowMapWinBonus(bool a_softCurrency, float a_waitTime)
    {
        m_revealHelper.Clear();
        yield return new WaitForSeconds(a_waitTime);
        m_ContinueButton.gameObject.SetActive(false);

        int amt = 0;
        if (a_softCurrency)
        {
            amt = (int)TurnManager.sm_Instance.MapWinSC;
        }
        else
        {
            amt = (int)TurnManager.sm_Instance.MapWinHC;
        }

        if(amt <= 0)
        {
            OnContinue();
            yield break;
        }

        CurrencyData currencyData = GetCurrencyData(amt, a_softCurrency);
        // Appends the bonus entry so SpawnLootContainer can load it. The CurrencyData becomes its
        // UserData, so no loot is rolled for it, and it spawns at the centre spawn point with the
        // pop sound.
        m_pPlayerData.m_pEncounterMap.m_lootCollected.Add("TID:" + COMPLETE_BONUS_CONTAINER_TID);
        SpawnLootContainer(currencyData, m_LevelCompleteBonusText, TurnManager.sm_Instance.CenterMostSpawnPoint, true);
        m_mapBonus = true;
        m_bRewardsVisible = true;
        m_revealHelper.Description = m_LevelCompleteBonusText.Text;
    }

    /// <summary>
    /// Credits the wallet for the current mode's bonus, only when the amount is positive and the
    /// wallet is ready, and appends the reward to the map analytics data when that exists.
    /// </summary>
    private void AddMapBonusReward()
    {
        if (m_Mode == RewardUIMode.GiveSC && TurnManager.sm_Instance.MapWinSC > 0 && Wallet.Instance().IsReady)
        {
            Accounting.Ledger.Reason reason = Accounting.Ledger.Reason.Reward;

            Accounting.PurchaseInfo info = CatsCurrencyHelper.CreatePurchaseInfo(reason);
            info.gameDetails = "EndMapWinSC";

            Wallet.Instance().SpaceBucks.Add((int)TurnManager.sm_Instance.MapWinSC, info);

            RewardData rewardData = new RewardData();
            AddSCResult result = new AddSCResult();
            rewardData.AddReward(result, (int)TurnManager.sm_Instance.MapWinSC);

            if (SpaceCatsAnalytics.Instance != null && !SpaceCatsAnalytics.Instance.IsMapAggregateDataNull())
            {
                SpaceCatsAnalytics.Instance.MapAggregateData.AppendRewardInfo(rewardData);
            }
        }

        if (m_Mode == RewardUIMode.GiveHC && TurnManager.sm_Instance.MapWinHC > 0 && Wallet.Instance().IsReady)
        {
            Accounting.Ledger.Reason reason = Accounting.Ledger.Reason.Reward;

            Accounting.PurchaseInfo info = CatsCurrencyHelper.CreatePurchaseInfo(reason);
            info.gameDetails = "EndMapWinHC";

            // Hard currency is scaled by the gem boost modifier and rounded up; for example 10
            // with a modifier of 1.25 gives ceil(12.5) = 13.
            int award = Mathf.CeilToInt((int)TurnManager.sm_Instance.MapWinHC * GlobalRules.Instance().m_salvageSettings.GetPlayerGemBoostUpgrade().UpgradeModifier);

            Wallet.Instance().SpaceGems.Add(award, info);

            RewardData rewardData = new RewardData();
            AddHCResult result = new AddHCResult();
            rewardData.AddReward(result, (int)TurnManager.sm_Instance.MapWinHC);

            if (SpaceCatsAnalytics.Instance != null && !SpaceCatsAnalytics.Instance.IsMapAggregateDataNull())
            {
                SpaceCatsAnalytics.Instance.MapAggregateData.AppendRewardInfo(rewardData);
            }
        }
    }
    /// <summary>
    /// Bundles the amount, icon and wallet currency; passed as the bonus container's UserData.
    /// </summary>
    private CurrencyData GetCurrencyData(int a_amt, bool a_softCurrency)
    {
        if (a_softCurrency)
        {
            return new CurrencyData(a_amt, GlobalRules.Instance().m_SoftCurrencyIcon, Wallet.Instance().SpaceBucks);
        }

        return new CurrencyData(a_amt, GlobalRules.Instance().m_HardCurrencyIcon, Wallet.Instance().SpaceGems);
    }

    /// <summary>
    /// Spawns the war plans container only on a primary target map whose war plans were rolled and
    /// spawned but not yet collected. Returns true whenever those conditions hold, even if no spawn
    /// point was free.
    /// </summary>
    private bool CheckSpawnWarPlans(PersistManager.EncounterMap a_encounterMapData)
    {
        bool spawnedWarPlans = false;

        if(TurnManager.sm_Instance.IsPrimaryTargetMap && a_encounterMapData.m_warPlansSpawnData.m_chanceToSpawnWarPlans && a_encounterMapData.m_warPlansSpawnData.m_warPlansSpawned && !a_encounterMapData.m_warPlansSpawnData.m_warPlansCollected)
        {
            LootContainer warPlans = MonoSingleton<WarPlansSpawnRNG>.Instance.GetWarPlansLootContainer(true);
            m_warPlansLootContainer = true;
            SpawnLootContainerPrefab(warPlans);
            spawnedWarPlans = true;
        }

        return spawnedWarPlans;
    }
}
