/*
 * Holds the battle-side state for an encounter map: scene references set in the inspector,
 * spawn-point name tables, per-overlay fade arrays, turn and attack queues, and callback hooks
 * that other systems assign. Most members here are accessors over that state; the logic in this
 * part is leaving and retrying a map. The retry methods notify OnRetry, heal the hero and
 * companions, decide from the enemy list whether the encounter is already won, unpause and extend
 * any escape objective, then either end the encounter as a win or re-enable interaction. Both
 * retry methods then finish by checking for board moves and starting the next player turn. The
 * give-up methods cancel camera shake before handing the leave reason to EndMap.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class TurnManager : MonoBehaviour
{
	private const int FORCE_ATTACK_FX_TID = 1028346067;
	private const int MANUAL_TARGET_TID = 369552035;
	private const int PRIMARY_TARGET_INDICATOR_TID = 1649245911;
	private const float DRAG_CHECK_SHOULD_POPUP_TIME = 1.0f;
	private const float DRAG_CHECK_DISTANCE = 1.25f;
	private const string SPAWN_ENEMIES_MARKER = "SpawnEnemies";
	private const string END_MAP_RUNNABLE_NAME = "TurnManagerEndMap";
	private const int FURYBOT_PREFAB_ID = 1758573598;

	private const int DEFEAT_UI_TID = 1942762274;
	private const int VICTORY_REWARDS_TID = 972554478;
	private const int EXPERIENCE_UI_TID = 1902391504;
	private const int TIME_UP_UI_TID = 1013995409;
	private const int ENCOUNTER_WIN_TEXT_TID = 2066799631;
	private const int ENCOUNTER_LOSE_TEXT_TID = 1467713379;
	private const int ENCOUNTER_START_TEXT_TID = 1344337771;
	private const int OUT_OF_TIME_TEXT_TID = 358797676;
	private const int DEFEATED_TEXT_TID = 1290694553;
	private const int INVASION_DEFEATED_TEXT_TID = 1836501527;
	private const int WAVE_TEXT_TID = 1331999154;
	private const int MAP_END_TEXT_TID = 1194480824;
	private const int DRAG_INDICATOR_TID = 531239624;
	private const int ABILITTY_TEXT_TID = 402559735;
	public const int KO_INDICATOR_TID = 1802417012;
	private const string INTRO_ANIMATION_TRIGGER = "intro";
	private const string OUTTRO_ANIMATION_TRIGGER = "outtro";
	private const string CELEBRATION_ANIMATION_TRIGGER = "celebration";
	private const string RUN_ANIMATION_TRIGGER = "run";
	private const string STOP_RUN_ANIMATION_TRIGGER = "stop_run";
	private const int TUTORIAL_PRECACHE_OBJECTS_TID = 2119395069;
	private const float NORMAL_OVERLAY_FADE_TIME = 0.5f;
	private const float INVASION_OVERLAY_FADE_OUT_TIME = 0.01f;
	private const float BACKGROUND_SAVE_WAIT_TIME = 0.33f;

	/// <summary>
	/// Keyed by spawn-point name, each value listing other spawn-point names. Only twelve keys
	/// exist (SmallSpawn1 to SmallSpawn10, MediumSpawn1, MediumSpawn2), so a lookup for
	/// MediumSpawn3 to MediumSpawn5 or LargeSpawn1 throws KeyNotFoundException through the indexer
	/// and needs TryGetValue or ContainsKey. Some links run both ways (SmallSpawn3 lists
	/// SmallSpawn7 and SmallSpawn7 lists SmallSpawn3), but others run one way only, such as
	/// MediumSpawn1 to LargeSpawn1.
	/// </summary>
	public static readonly Dictionary<string, List<string>> sm_SpawnPointCoverList = new Dictionary<string, List<string>>{
		{
            "SmallSpawn1",
			new List<string>{
				"MediumSpawn1",
				"MediumSpawn5",
				"LargeSpawn1"
			}
		},
		{
            "SmallSpawn2",
			new List<string>{
				"MediumSpawn1",
				"MediumSpawn2",
				"MediumSpawn4",
				"MediumSpawn5",
				"LargeSpawn1"
			}
		},
		{
			"SmallSpawn3",
			new List<string>{
				"SmallSpawn7",
				"MediumSpawn2",
				"MediumSpawn4",
				"MediumSpawn5"
			}
		},
		{
			"SmallSpawn4",
			new List<string>{
				"SmallSpawn9",
				"MediumSpawn1",
				"MediumSpawn3",
				"MediumSpawn4",
				"LargeSpawn1"
			}
		},
		{
			"SmallSpawn5",
			new List<string>{
				"SmallSpawn10",
				"MediumSpawn3",
			}
		},
		{
			"SmallSpawn6",
			new List<string>{
				"SmallSpawn8",
				"MediumSpawn2",
				"MediumSpawn4"
			}
		},
		{
			"SmallSpawn7",
			new List<string>{
				"SmallSpawn3"
			}
		},
		{
			"SmallSpawn8",
			new List<string>{
				"SmallSpawn6"
			}
		},
		{
			"SmallSpawn9",
			new List<string>{
				"SmallSpawn4"
			}
		},
		{
			"SmallSpawn10",
			new List<string>{
				"SmallSpawn5"
			}
		},
		{
			"MediumSpawn1",
			new List<string>{
				"LargeSpawn1"
			}
		},
		{
			"MediumSpawn2",
			new List<string>{
				"LargeSpawn1"
			}
		}
	};

	public static TurnManager sm_Instance = null;

	/// <summary>
	/// Sizes m_FadeOverlays and the parallel fade-state arrays below, which share one index per
	/// overlay. m_FadeOverlays is serialized, so the inspector can change its length while the
	/// private arrays stay at this count; overlay indexes must stay below it.
	/// </summary>
	private static int FADE_OVERLAYS = 2;

	/// <summary>
	/// Read through EncounterState, whose setter calls ChangeEncounterState; assigning this field
	/// directly skips that method.
	/// </summary>
	private EncounterStateEnum m_encounterState;

	private BattleLeaveReason m_LeaveReason = BattleLeaveReason.INVALID;

	private BackpackUI m_backpackUI;

	private SmallFuryBotBehavior m_FuryBotObject;

	private BoardBehavior m_boardInstance;

	private GameObject m_pSelectedObject;

	[SerializeField]
	private GameObject m_ScreenTop;

	[SerializeField]
	private GameObject m_BattleGround;

	[SerializeField]
	private GameObject m_HeroSpawnPoint;

	[SerializeField]
	private GameObject m_FuryBotSpawnPoint;

	[SerializeField]
	private GameObject m_backpackObject;

	[SerializeField]
	private GameObject m_centerMostSpawnPoint;

	[SerializeField]
	private GameObject m_Board;

	[SerializeField]
	private MapUI m_MapUI;

	[SerializeField]
	private GameObject m_BattleMapSpawn;

	[SerializeField]
	[TemplateIDField(typeof(GameObject), "Failure UI", "Failure UI.")]
	private int m_FailureUITID;
	[TemplateIDField(typeof(GameObject), "Chain Bonus Prefab", "Chain Bonus Prefab.")]
	[SerializeField]
	private int m_ChainBonusTID;
	[SerializeField]
	private WaveIndicator m_waveIndicator;

	[SerializeField]
	private Transform m_screenTopAnchor;

	[SerializeField]
	private Transform m_screenBottomAnchor;

	[SerializeField]
	private SpecificSoundGroup m_soundTileDrop;

	[SerializeField]
	private SpecificSoundGroup m_enemySelectSound;

	[SerializeField]
	private SpecificSoundGroup m_inspectedCharacterSelectSound;

	// field for the character inspection UI
	[SerializeField]
	private UI.InspectionPanel.CharacterInspectionUI m_characterInspectionUI = null;

	/// <summary>
	/// Starts empty and is replaced only through the CharacterInspectionException property.
	/// </summary>
	private string m_characterInspectionException = string.Empty;

	[SerializeField]
	private float m_fCharacterInfoHoldTime = 1f;

	[SerializeField]
	private float m_fDragAbilityYOffset = 1f;

	[SerializeField]
	private SelectionColors m_pSelectionColors = new SelectionColors();

	[SerializeField]
	private int m_RetryGemsRequired = 2;

	[SerializeField]
	private LocalizationText m_LeaveMapConfirmText = new LocalizationText("Objective", "LeaveMapConfirm");

	/// <summary>
	/// Built with FADE_OVERLAYS entries so that its index lines up with m_bFadeActive,
	/// m_fFadeElapsedTime, m_fFadeTargetAlpha, m_fFadeStartAlpha and m_FadeCallback.
	/// </summary>
	[SerializeField]
	private Image[] m_FadeOverlays = new Image[FADE_OVERLAYS];

	[SerializeField]
	private GameObject m_screenTopDarkOverlay;

	private bool m_firstEncounter = true;

	/// <summary>
	/// Sixteen spawn-point names: all ten small spawns first, then MediumSpawn2, 4, 5, 1 and 3,
	/// then LargeSpawn1. Every name used in sm_SpawnPointCoverList appears here exactly once.
	/// </summary>
	private readonly string[] TARGETING_ORDER = new string[]
	{
		"SmallSpawn7",
		"SmallSpawn8",
		"SmallSpawn9",
		"SmallSpawn6",
		"SmallSpawn3",
		"SmallSpawn2",
		"SmallSpawn4",
		"SmallSpawn1",
		"SmallSpawn5",
		"SmallSpawn10",
		"MediumSpawn2",
		"MediumSpawn4",
		"MediumSpawn5",
		"MediumSpawn1",
		"MediumSpawn3",
		"LargeSpawn1"
	};

	private readonly int[] TUTORIAL_1_ASSETS = new int[]
	{
		1376360495,
		720045212,
		168049275,
		265221453,
		1123225112,
		1453806955,
		232063387,
		650491298,
		306167197,
		1810845129,
		416776969,
		381135368,
		1137405811,
		135183178,
		1456404761,
		1533102953,
		2120137068,
		5213792,
		408748308,
		395405010,
		317230878,
		1244257709,
	};

	/// <summary>
	/// Vector2.zero converts implicitly to a Vector3 with z = 0, so this starts at (0, 0, 0).
	/// </summary>
	private Vector3 m_DragStartPos = Vector2.zero;

	private bool m_WaitingForCompanionForceAttack = false;

	private bool m_disableInspectionHiding = false;

	private bool m_tutorialLockInspection = false;

	private Character m_currentlyInspectedCharacter;

	private float m_DragTimer;

	private bool m_DragTimerTest;

	/// <summary>
	/// Scratch list refilled by TurnManagerHelpers.GetFriendsAndHeroAsCharacterList in the retry
	/// methods; its contents belong to whichever call filled it last, so don't keep references to
	/// it across calls.
	/// </summary>
	private List<Character> m_tempCharList = new List<Character>();

	/// <summary>
	/// FIFO queues: entries come out in the order they were added.
	/// </summary>
	private Queue<CounterAttackInfo> m_counterAttackInfo = new Queue<CounterAttackInfo>();

	private Queue<ForceAttackInfo> m_forceAttackInfo = new Queue<ForceAttackInfo>();

	/// <summary>
	/// Keyed by GameObject, so a second Add for the same object throws ArgumentException; use the
	/// indexer or ContainsKey when an entry may already exist.
	/// </summary>
	private Dictionary< GameObject, GameObject > m_forceAttackFX = new Dictionary<GameObject, GameObject>();

	private bool m_Pause;

	private List<CompanionCharacter> m_FriendObjects = new List<CompanionCharacter>();

	private List<EnemyCharacter> m_EnemyObjects = new List<EnemyCharacter>();

	[SerializeField]
	private List<GameObject> m_FriendSpawnPoints = new List<GameObject>();

	[SerializeField]
	private List<GameObject> m_TreasureSpawnPoints = new List<GameObject>();

	private Queue<Character> m_ToTakeTurnQueue = new Queue<Character>();

	private Queue<Character> m_DidTakeTurnQueue = new Queue<Character>();

	private List<GameObject> m_ValidDragTargets = new List<GameObject>();

	private List<GameObject> m_InvalidDragTargets = new List<GameObject>();

	private bool[] m_bFadeActive = new bool[FADE_OVERLAYS];

	private float[] m_fFadeElapsedTime = new float[FADE_OVERLAYS];

	private float[] m_fFadeTargetAlpha = new float[FADE_OVERLAYS];

	private float[] m_fFadeStartAlpha = new float[FADE_OVERLAYS];

	private OnFadeDone[] m_FadeCallback = new OnFadeDone[FADE_OVERLAYS];

	private bool m_allowMobMovement = true;

	/// <summary>
	/// Starts at the same 0.5 seconds as NORMAL_OVERLAY_FADE_TIME.
	/// </summary>
	private float m_overlayFadeTime = 0.5f;

	private float m_MapWinSC;

	private float m_MapWinHC;

	private BattleMapStateManager m_battleMapStateManager;

	private GameObject m_AbilityTextCache;

	private GameObject m_DragCache;

	private GameObject m_MapEndCache;

	private GameObject m_EncounterLoseCache;

	private GameObject m_EncounterWinCache;

	private GameObject m_WaveTextCache;

	private GameObject m_EncounterStartCache;

	private GameObject m_outOfTimeCache;

	private GameObject m_defeatedCache;

	private GameObject m_invasionDefeatedCache;

	private GameObject m_PrimaryTargetIndCache;

	private GameObject m_ManualTargetCache;

	private GameObject m_TimeUpUICache;

	private GameObject m_ExperienceUICache;

	private GameObject m_VictoryRewardsCache;

	private GameObject m_DefeatUICache;

	private TimedDestroy m_currentManualTargetInstance;

	private CounterAttackInfo m_currCounteringInfo;

	private ForceAttackInfo m_currForceAttackInfo;

	private GameObject m_xpUIInstance;

	private InvasionResultsUI m_invasionResultsUIInstance;

	private bool m_heroAndCompanionAbilitiesCached = false;

	private PersistManager.PlayerData m_pPlayerData;

	private GameObject m_BackgroundObject;

	private BoardBehavior m_BoardBehavior;

	private Animator m_BoardAnimator;

	private GameObject m_EncounterMapObject;

	private EncounterMap.Map m_EncounterMap;

	private GameObject m_EncounterObject;

	private Encounter m_encounter;

	private int m_nEncounterWave;

	private HeroCharacter m_pHeroCharacter;

	private EnemyCharacter m_queuedEnemyTarget;

	public EnemyCharacter EnemyTarget { get; private set; }

	private Character m_TakingTurn;

	private GameObject m_DefeatedUI;

	private GameObject m_TimeUpUI;

	private bool m_bEnemiesSpawned;

	private bool m_bMapEnd;

	private bool m_bPlayerCanInteract;

	private bool m_bEndEncounter;

	private bool m_bEndEncounterOnTurnEnd;

	private int m_nEnemyDeathCount;

	private FuryBotBehavior m_largeFuryBotBehavior;

	private int m_MapTID;

	private bool m_bDragAction;

	private GameObject m_pDragUser;

	private ActionOption m_pDragAction;

	private GameObject m_pDragTarget;

	private Sprite m_pDragSprite;

	private GameObject m_pDragInstance;

	private ObjectXYShake[] m_CameraShakes;

	private Coroutine m_CheckEndEncounterCoroutine;

	private OnDragEnd m_DragEnd;

	private bool m_lockInspection;

	private float m_fSelectedHoldTimer;

	private Coroutine m_playerTurnStartCR;

	private Coroutine m_reshuffleCR;

	private Coroutine m_invasionEndMapCR;

	private InvasionBattlePointsUI m_invasionBattlePointsUI;

	private List<GameObject> m_pConsumableObjects = new List<GameObject>();

	private Dictionary<ComboBehavior.ComboRank, Result> m_pRankResults = new Dictionary<ComboBehavior.ComboRank, Result>();

	private bool m_furyEnabled = true;

	public MapUI MapUI
	{
		get
		{
			return m_MapUI;
		}
	}

	public bool EnablePrimaryTargetIndicator
	{
		get;
		set;
	}

	public GameObject EncounterMapObject
	{
		get
		{
			return m_EncounterMapObject;
		}
	}

	public Encounter Encounter
	{
		get
		{
			return m_encounter;
		}
	}

	public bool Pause
	{
		get
		{
			return m_Pause;
		}
		set
		{
			m_Pause = value;
		}
	}

	public float MapWinSC
	{
		get
		{
			return m_MapWinSC;
		}
	}

	public float MapWinHC
	{
		get
		{
			return m_MapWinHC;
		}
	}

	public bool DebugAlwaysDoShowExitAnimation
	{
		get;
		set;
	}

	public bool DebugAlwaysDoAddXPAnimation
	{
		get;
		set;
	}

	public GameObject BoardObject
	{
		get
		{
			return m_Board;
		}
	}


	/// <summary>
	/// Every delegate and Action hook below is null until something assigns it, so callers must
	/// null-check before invoking, as TryAgain does with OnRetry.
	/// </summary>
	public delegate void OnEncounterEndDelegate(BattleLeaveReason type
		, int nEncounterID, bool restart, bool bMapEnd);
	public OnEncounterEndDelegate OnEncounterEnd { get; set; }

	public delegate void OnEncounterEndWonDelegate(string sencounterName
		, int nEncounterID, bool bwithcap, int nwave);
	public OnEncounterEndWonDelegate OnEncounterEndWon { get; set; }

	public delegate void OnEncounterStartDelegate(string sencounterName, int nEncounterID);
	public OnEncounterStartDelegate OnEncounterStart { get; set; }

	public delegate void OnMapStartDelegate(int nMapID);
	public OnMapStartDelegate OnMapStart { get; set; }

	public delegate void OnMapEndDelegate(int nMapID);
	public OnMapEndDelegate OnMapEnd { get; set; }

	public delegate void OnSpawnDelegate(string sCharacterName, int nCharLevel);
	public OnSpawnDelegate OnSpawnCharacter { get; set; }

	public Action OnEncounterMapWon { get; set; }

	public Action<bool, bool> OnEncounterMapLost { get; set; }

	public Action OnBossFightStart { get; set; }

	public delegate void OnMapRetryDelegate(bool primary);
	public OnMapRetryDelegate OnRetry { get; set; }

	public delegate void OnPlayerTurnOver(int nEncounterID);
	public OnPlayerTurnOver OnPlayerTurnOverCB { get; set; }

	private CombatTextManager m_combatTextManager;

	[SerializeField]
	private float m_fadeToDungeonCelebrationDelay = 1.75f;

	public bool ChunksLoaded
	{
		get;
		set;
	}

	/// <summary>
	/// The getter reads the stored state, but the setter routes through ChangeEncounterState, so
	/// writes through this property run that method rather than only storing the value.
	/// </summary>
	public EncounterStateEnum EncounterState
	{
		get
		{
			return m_encounterState;
		}
		set
		{
			ChangeEncounterState(value);
		}
	}

	public GameObject BattleMapSpawn
	{
		get
		{
			return m_BattleMapSpawn;
		}
	}

	public string CharacterInspectionException
	{
		get
		{
			return m_characterInspectionException;
		}
		set
		{
			m_characterInspectionException = value;
		}
	}

	public bool DisableInspectionHiding
	{
		get
		{
			return m_disableInspectionHiding;
		}
		set
		{
			m_disableInspectionHiding = value;
		}
	}

	public bool TutorialLockInspection
	{
		get
		{
			return m_tutorialLockInspection;
		}
		set
		{
			m_tutorialLockInspection = value;
		}
	}

	public bool AllowMobMovement
	{
		get
		{
			return m_allowMobMovement;
		}
		set
		{
			m_allowMobMovement = value;
		}
	}

	public int EncounterWave
	{
		get
		{
			return m_nEncounterWave;
		}
	}

	/// <summary>
	/// Dereferences m_pHeroCharacter, so it throws when no hero is assigned; use
	/// HeroCharacterScript when a null check is needed.
	/// </summary>
	public GameObject HeroObject
	{
		get
		{
			return m_pHeroCharacter.gameObject;
		}
	}

	public HeroCharacter HeroCharacterScript
	{
		get
		{
			return m_pHeroCharacter;
		}
	}

	/// <summary>
	/// Returns the live list, not a copy; callers that add or remove enemies change the list this
	/// class checks for victory in the retry methods.
	/// </summary>
	public List<EnemyCharacter> EnemiesList
	{
		get
		{
			return m_EnemyObjects;
		}
	}

	/// <summary>
	/// Returns the live companion list, so changes made by callers show up in this class.
	/// </summary>
	public List<CompanionCharacter> CompanionsList
	{
		get
		{
			return m_FriendObjects;
		}
	}

	public FuryBotBehavior LargeFuryBot
	{
		get
		{
			return m_largeFuryBotBehavior;
		}
	}

	public SmallFuryBotBehavior FuryBotObject
	{
		get
		{
			return m_FuryBotObject;
		}
	}

	public BoardBehavior BoardBehaviorScript
	{
		get
		{
			return m_BoardBehavior;
		}
	}

	public bool IsTutorialMap
	{
		get
		{
			// Compares against the same literal that TryAgain uses to skip the gem charge, but
			// this checks m_MapTID while TryAgain reads the persisted player data's encounter map
			// ID.
			return m_MapTID == 70234328;
		}
	}

	/// <summary>
	/// IsFuryEnabled and FuryEnabled both read m_furyEnabled; only FuryEnabled can change it.
	/// </summary>
	public bool IsFuryEnabled
	{
		get
		{
			return m_furyEnabled;
		}
	}

	public bool FuryEnabled
	{
		get
		{
			return m_furyEnabled;
		}
		set
		{
			m_furyEnabled = value;
		}
	}

	public bool MapIsInvasion
	{
		get;
		set;
	}

	public GameObject ScreenTop
	{
		get { return m_ScreenTop; }
	}

	public bool XPChangeExists
	{
		get;
		set;
	}

	public GameObject CenterMostSpawnPoint
	{
		get
		{
			return m_centerMostSpawnPoint;
		}
	}

	public List<GameObject> TreasureSpawnPoints
	{
		get
		{
			return m_TreasureSpawnPoints;
		}
	}

	public Image[] FadeOverlays
	{
		get
		{
			return m_FadeOverlays;
		}
	}

	public float fDragAbilityYOffset
	{
		get
		{
			return m_fDragAbilityYOffset;
		}
	}

	public int RetryGemsRequired
	{
		get
		{
			return m_RetryGemsRequired;
		}
	}

	public bool KillAllEnemies
	{
		get;
		set;
	}

	/// <summary>
	/// Returns the shared dictionary itself, so entries that callers write are seen by every other
	/// reader.
	/// </summary>
	public Dictionary<ComboBehavior.ComboRank, Result> RankResults
	{
		get
		{
			return m_pRankResults;
		}
	}

	public List<GameObject> ConsumableObjects
	{
		get
		{
			return m_pConsumableObjects;
		}
	}

	public bool LockEnemySelection
	{
		get;
		set;
	}

	public int ActiveStealthFields
	{
		get;
		set;
	}

	public int SetInactiveAfterSaveId
	{
		get;
		set;
	}

	public int ForceXPGained
	{
		get;
		set;
	}

	private bool EndBackgroundSave
	{
		get;
		set;
	}

	public bool MapTimeIsUp
	{
		get;
		set;
	}

	public bool IsPrimaryTargetMap
	{
		get;
		private set;
	}

	public bool EndEncounterOnTurnEnd
	{
		get
		{
			return m_bEndEncounterOnTurnEnd;
		}
		set
		{
			m_bEndEncounterOnTurnEnd = value;
		}
	}

	public int ChainBonusTID
	{
		get
		{
			return m_ChainBonusTID;
		}
	}

	private void OnNavigationBack()
	{
	}

	private bool OnNavigationCanUseBack()
	{
		return false;
	}

	/// <summary>
	/// When navigation returns here, the top HUD is shown and the bottom HUD is hidden.
	/// </summary>
	private void OnNavigationReturn(object a_returnedFrom)
	{
		HudController.instance.ShowTop(true);
		HudController.instance.ShowBottom(false);
	}

	public void OnBuyUI(string a_category)
	{
		// The store opens only when a StoreUI exists and is hidden, so a second call while the
		// store is open does nothing. OnHideBuyUI is passed as the hide callback and undoes the
		// banner and currency-button changes made here.
		if (HudController.instance.StoreUI != null && HudController.instance.StoreUI.Hidden)
		{
			HudController.instance.ShowStore(a_category, false, new StoreUI.OnHideDelegate(OnHideBuyUI), true);
			CurrencyDisplayUI.Instance().ShowCurrencyButtons(true);
			HudController.instance.ShowEncounterMapBanner(false, MapUI.Map);
		}
	}

	private void OnHideBuyUI()
	{
		HudController.instance.ShowEncounterMapBanner(true, MapUI.Map);
		CurrencyDisplayUI.Instance().ShowCurrencyButtons(false);
	}

	private EncounterMap.Map EncounterMapInstance
	{
		get
		{
			return MapUI.Map;
		}
	}

	public GameObject BattleGround
	{
		get { return m_BattleGround; }
	}

	/// <summary>
	/// Spends one scanner and saves when the player has any. At zero, nothing is used and the store
	/// opens on the "Items" category instead.
	/// </summary>
	public void OnScannerConsumable()
	{
		if (m_pPlayerData.m_nScanners > 0)
		{
			m_pPlayerData.m_nScanners--;
			UpdateAndSavePlayerData(false);
		}
		else
		{
			OnBuyUI("Items");
		}
	}

	public void GiveUp(BattleLeaveReason a_giveupReason)
	{
		// Shake is cancelled before EndMap so that it doesn't keep running through the map-end
		// sequence; the same reason is passed as both the first and last argument.
		ShakeCameraCancel();
		EndMap(a_giveupReason, false, false, a_giveupReason);
	}

	public void GiveUpDungeonMap()
	{
		ShakeCameraCancel();
		EndMap(BattleLeaveReason.GIVEUP_DEFEATED, false, false, BattleLeaveReason.GIVEUP_DEFEATED);
	}

	public bool IsEncounterActive
	{
		get
		{
			return m_EncounterObject != null;
		}
	}

	public bool CanPlayerInteract
	{
		get
		{
			return m_bPlayerCanInteract;
		}
	}

	public EncounterMap.Map EncounterMapPrefab
	{
		get
		{
			return m_EncounterMap;
		}
	}

	public void TryAgainDungeonMap(bool a_watchedAd)
	{
		// Escape time is never extended here (0). The player is charged unless an ad was watched,
		// in which case the no-charge path runs.
		if(!a_watchedAd)
		{
			TryAgain(0,true);
		}
		else
		{
			TryAgainFromVideo(0);
		}
	}

	public void TryAgain(double a_escapeTimeInc = 0
							, bool a_chargePlayer = true)
	{
		// Cleared first so that the retry starts with the time-up flag unset.
		MapTimeIsUp = false;
		if (OnRetry != null)
		{
			// Listeners get whether the current encounter is a primary target, checked with a null
			// argument, before any healing or state change happens.
			OnRetry(IsCurrentEncounterPrimaryTarget(null));
		}
		// Heal friends
		TurnManagerHelpers.GetFriendsAndHeroAsCharacterList(ref m_tempCharList);
		foreach(Character character in m_tempCharList)
		{
			if (character == null)
			{
				continue;
			}

			// Null entries are skipped, so a destroyed or missing companion does not stop the rest
			// from being healed.
			character.HealMeFull();
		}

		// Victory means at least one enemy exists and none of them is alive; null entries count as
		// not alive. For example, [dead, null] gives victory, [dead, alive] does not, and an empty
		// list is never a victory.
		bool victory = true;
		if (m_EnemyObjects.Count > 0)
		{
			foreach (EnemyCharacter enemy in m_EnemyObjects)
			{
				if (enemy != null && enemy.IsAlive())
				{
					victory = false;
				}
			}
		}
		else
		{
			victory = false;
		}

		EncounterMap.Objectives.EscapeObjective object_is_escape_type =
			m_MapUI.Map.Objective as EncounterMap.Objectives.EscapeObjective;
		// Only an escape objective is touched: its timer is unpaused and a_escapeTimeInc is added,
		// so with the default 0 the timer just resumes.
		if(object_is_escape_type != null)
		{
			object_is_escape_type.TimePaused = false;
			object_is_escape_type.GiveTime(a_escapeTimeInc);
		}

		// A retry with no live enemies left ends the encounter as a win straight away; otherwise
		// the player gets control back.
		if (victory)
		{
			EndEncounter(BattleLeaveReason.WIN, false);
		}
		else
		{
			EnableInteraction();
		}

		// Subtract gems
		if ((a_chargePlayer)
			&& (PersistManager.Instance().GetPlayerData().m_pEncounterMap.m_nEncounterMapID
				!= 70234328))
		{
			// The local balance is clamped at zero rather than going negative: with 5 gems and 2
			// required it becomes 3, and with 1 gem it becomes 0.
			decimal gems = PersistManager.Instance().GetPlayerData().m_nHardCurrency;
			if (gems >= m_RetryGemsRequired)
			{
				gems -= m_RetryGemsRequired;
			}
			else
			{
				gems = 0;
			}

			// The purchase record is created for a quantity of 1 and then overridden with the
			// retry price, so the ledger entry carries the gem amount actually spent.
			Accounting.PurchaseInfo purchase_info = CatsCurrencyHelper.CreatePurchaseInfo(Accounting.Ledger.Reason.Purchase
																			 , CatsItemType.RetryLevel
																			 , 1
																			 , null
																			 , 0);
			// Need to override the amount paid
			purchase_info.quantity = m_RetryGemsRequired;
			// The wallet subtraction and the direct write to m_nHardCurrency both change the
			// persisted player balance; the direct write stores the clamped value worked out
			// above.
			Wallet.Instance().SpaceGems.Subtract(m_RetryGemsRequired, purchase_info);
			PersistManager.Instance().GetPlayerData().m_nHardCurrency = gems;
		}

		// These run on both paths, including right after EndEncounter on a win, so the board is
		// rechecked and a new player turn is requested either way.
		HandleCheckForValidBoardMoves();
		StartNextPlayerTurn();
	}

	// same as retry but without charging the player
	public void TryAgainFromVideo(double a_escapeTimeInc = 0)
	{
		// Same order of steps as TryAgain: reset the time-up flag, notify OnRetry, heal, check for
		// victory, adjust the escape objective, then the board check and next turn.
		MapTimeIsUp = false;
		if (OnRetry != null)
		{
			OnRetry(IsCurrentEncounterPrimaryTarget(null));
		}
		// Heal friends
		TurnManagerHelpers.GetFriendsAndHeroAsCharacterList(ref m_tempCharList);
		foreach (Character character in m_tempCharList)
		{
			if (character == null)
			{
				continue;
			}

			character.HealMeFull();
		}

		// Same rule as in TryAgain: at least one enemy must exist and none may be alive, with null
		// entries counted as not alive.
		bool victory = true;
		if (m_EnemyObjects.Count > 0)
		{
			foreach (EnemyCharacter enemy in m_EnemyObjects)
			{
				if (enemy != null && enemy.IsAlive())
				{
					victory = false;
				}
			}
		}
		else
		{
			victory = false;
		}

		EncounterMap.Objectives.EscapeObjective object_is_escape_type =
			m_MapUI.Map.Objective as EncounterMap.Objectives.EscapeObjective;
		if (object_is_escape_type != null)
		{
			object_is_escape_type.TimePaused = false;
			object_is_escape_type.GiveTime(a_escapeTimeInc);
		}

		if (victory)
		{
			EndEncounter(BattleLeaveReason.WIN, false);
		}
		else
		{
			EnableInteraction();
		}
		// With no charge step, the board check and next player turn come right after the
		// win-or-interact step.
		HandleCheckForValidBoardMoves();
		StartNextPlayerTurn();
	}
}
