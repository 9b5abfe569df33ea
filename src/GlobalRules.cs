/*
 * Keeps game-wide tuning values, asset IDs, localized texts and icons on one scene-persistent
 * component, reached through the static Instance(). The first Instance() call runs LoadRules,
 * which takes a GlobalRules already in the scene or builds one from the GlobalScripts prefab and
 * keeps it alive across scene loads. Several properties load their asset by numeric ID through
 * AssetCacher or AssetFactory on first access and keep the resulting component, trying again on
 * later calls while the load yields null. The constructor and Update start the TimerWheel
 * singleton and tick it every frame, and Start adds to the shared precache ID list, with more IDs
 * on devices that are not low-memory. A static helper turns mob class and size coefficients into a
 * difficulty tier, and two methods map the current difficulty level to reward multipliers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UI;

using Platform.TimeUtility;
using UI.Confirmation;
using UnityEngine;

public class GlobalRules : MonoBehaviour
{
    /// <summary>
    /// Asset IDs that Start adds to m_PrecacheList only when GlobalMethods.IsLowMemDevice() returns
    /// false.
    /// </summary>
    public const int STATUS_BAR_PREFAB_ID = 1488930208;
    public const int STATUS_EFFECT_PREFAB_ID = 407901124;
    public const int SELECTION_INDICATOR_PREFAB_ID = 1481395485;
    public const int SCROLLING_TEXT_PREFAB_ID = 257572291;
    public const int SCROLL_CRITICAL_TEXT_PREFAB_ID = 1596250847;
    public const int SCROLLING_TEXT_ICON_PREFAB_ID = 406061138;
    public const int ABILITY_FAILED_PREFAB_ID = 532608206;
    public const int BATTLE_TARGET_PREFAB_ID = 1649245911;
    public const int MANUAL_TARGET_PREFAB_ID = 369552035;
    public const int MAP_TARGET_PREFAB_ID = 408748308;
    public const int COMPANION_CARD_PREFAB_ID = 1376360495;
    public const int SNACK_CARD_PREFAB_ID = 1818378002;
    public const int QUEST_CARD_PREFAB_ID = 226812637;
    public const int CURRENCY_CARD_PREFAB_ID = 720045212;
    public const int CREWPOD_CARD_PREFAB_ID = 1396404897;
    public const int HERO_CARD_PREFAB_ID = 832078699;
    public const int BLANK_CARD_PREFAB_ID = 615398743;
    public const int COMPANION_META_DATA_PREFAB_ID = 101659992;
    public const int CHAR_STAT_DISPLAY_DATA_PREFAB_ID = 1238882818;
    public const int CHAR_RARITY_DISPLAY_DATA_PREFAB_ID = 425907913;
    public const int SNACK_PREF_DISPLAY_DATA_PREFAB_ID = 1092403845;

    public const string STORE_CATEGORY_PREMIUM = "Gems";
    public const string STORE_CATEGORY_PAW_COINS = "Paw Coin";
    public const string STORE_CATEGORY_SPACEBUCKS = "Space Bucks";
    public const string STORE_CATEGORY_CREW = "Crew";
    public const string STORE_CATEGORY_CONSUMABLES = "Items";
    /// <summary>
    /// Has the same value as STORE_CATEGORY_CONSUMABLES, so the two categories compare equal as
    /// strings.
    /// </summary>
    public const string STORE_CATEGORY_FUEL = "Items";
    public const string STORE_CATEGORY_SOCIAL = "Social Currency";
    public const string STORE_CATEGORY_FEATURED = "Featured";

    [LeaderboardID]
    public const string LEVEL_LEADERBOARD_ID = "Level";

    // True to override the default device memory with one of low memory.
    public bool m_simulateLowMemDevice = false;
    
    // Default material to set the level to.
    public Material m_defaultTileMaterial;

    /// <summary>
    /// Cast to int, this value indexes m_MapSCDifficultyCoeffTable and m_MapHCDifficultyCoeffTable
    /// in the multiplier getters, so each of its values needs a slot in both arrays.
    /// </summary>
    public DifficultyLevel m_eDifficultyLevel;
    
    public static readonly string SCIENCE_BAY = "ScienceBay";
    public static readonly string STAR_MAP = "StarMap";
    public static readonly string COMMUNICATIONS = "Communications";
    public static readonly string MAIN_DECK = "MainDeck";
    public static readonly string BATTLE = "Battle";
    public static readonly string CREDITS = "Credits";
    public static readonly string CHARACTER_SELECT = "CharacterSelect";
    public static readonly string CINEMATIC = "IntroCinematic";
    public static readonly string TITLE = "Title";
    public static readonly string PATCHING = "Splash";
    public static readonly string BUNDLE_ID = "com.SelnoDex.Cats";

    /// <summary>
    /// Same value as CONFIRM_UI_TID; the m_ConfirmUI getter loads the confirmation UI through this
    /// instance field.
    /// </summary>
    public readonly int m_confirmationUiTid = 1651544418;

    private ConfirmationUI m_confirmationUIComponent;

    // Tuning Variables
    public int m_outOfFuelDMHITriggerThresholdAmount = 10;
    public int m_nMaxAbilityUpgrade = 4;                                    //max ability upgrade for players abilities
    [Tooltip("Range of the scanner in rooms.")]
    public int m_nScannerRange = 3;                                         //The range of the scanner in rooms
    [Tooltip("The increased critical hit chance a character has when using an energy attack on a target with no energy shield. Applies globally to all heros, companions, and enemies")]
    public float m_fNoShieldCritBuff = 0.2f;                                //The increased critical hit chance a character has when using an energy attack on a target with no energy shield
    public float m_mediumDifficultyTreasureMod = 1.0f;
    public float m_hardDifficultyTreasureMod = 1.0f;
    public int m_PoisonCloudTurnToPlayerTurnRatio = 1; //How many turns until a player turn for the poison cloud effect

    //Character Animation Controller Overrides
    private CharacterAnimationCacheData m_characterAnimationCacheDataComponent;
    private CharacterAnimationUICacheData m_characterAnimationUICacheDataComponent;
    public int CharacterAnimationCacheDataTid = 1209328999;
    public int CharacterAnimationUICacheDataTid = 1103331974;

    /// <summary>
    /// Lazily loads the confirmation UI through AssetCacher and keeps the component. Unity's
    /// overloaded null check also treats a destroyed component as null, so a destroyed UI is loaded
    /// again. If the cache returns no object, the getter returns null and tries again on the next
    /// access.
    /// </summary>
    public ConfirmationUI m_ConfirmUI
    {
        get
        {
            if (m_confirmationUIComponent != null)
            {
                return m_confirmationUIComponent;
            }
            // Passes a count of 1 and FlushMethod.Remove to AssetCacher; the getter keeps only the
            // ConfirmationUI component of the object it gets back.
            GameObject obj = AssetCacher.Instance().CacheAsset(m_confirmationUiTid, 1, AssetCacher.FlushMethod.Remove);
            if (obj != null)
            {
                m_confirmationUIComponent = obj.GetComponent<ConfirmationUI>();
            }
            return m_confirmationUIComponent;
        }
    }

    public UnityEngine.GameObject m_shieldDamageFXPrefab 
    {
        get {
            return null;
        }
    }
    
    /// <summary>
    /// Loads and keeps the battle animation cache component by CharacterAnimationCacheDataTid, the
    /// same way m_ConfirmUI does. The public controller getters read through this property, so the
    /// first one called triggers the load.
    /// </summary>
    private CharacterAnimationCacheData m_characterAnimationCacheData
    {
        get
        {
            if (m_characterAnimationCacheDataComponent != null)
            {
                return m_characterAnimationCacheDataComponent;
            }
            GameObject obj = AssetCacher.Instance().CacheAsset(CharacterAnimationCacheDataTid, 1, AssetCacher.FlushMethod.Remove);
            if (obj != null)
            {
                m_characterAnimationCacheDataComponent = obj.GetComponent<CharacterAnimationCacheData>();
            }
            return m_characterAnimationCacheDataComponent;
        }
    }
    
    /// <summary>
    /// The UI counterpart of m_characterAnimationCacheData, loaded by
    /// CharacterAnimationUICacheDataTid and kept after the first successful load.
    /// </summary>
    private CharacterAnimationUICacheData m_characterAnimationUICacheData
    {
        get
        {
            if (m_characterAnimationUICacheDataComponent != null)
            {
                return m_characterAnimationUICacheDataComponent;
            }
            GameObject obj = AssetCacher.Instance().CacheAsset(CharacterAnimationUICacheDataTid, 1, AssetCacher.FlushMethod.Remove);
            if (obj != null)
            {
                m_characterAnimationUICacheDataComponent = obj.GetComponent<CharacterAnimationUICacheData>();
            }
            return m_characterAnimationUICacheDataComponent;
        }
    }
    
    /// <summary>
    /// Reads the property twice. The first read loads and keeps the component, and the second
    /// returns the kept one. If the load fails, null is returned and the next access tries the load
    /// again.
    /// </summary>
    public RuntimeAnimatorController m_companionBattleController
    {
        get
        {
            if (m_characterAnimationCacheData != null)
            {
                return m_characterAnimationCacheData.m_companionBattleController;
            }
            return null;
        }
    }

    public RuntimeAnimatorController m_companionUIController
    {
        get
        {
            if (m_characterAnimationUICacheData != null)
            {
                return m_characterAnimationUICacheData.m_companionUIController;
            }
            return null;
        }
    }

    public RuntimeAnimatorController m_spacecatBattleController
    {
        get
        {
            if (m_characterAnimationCacheData != null)
            {
                return m_characterAnimationCacheData.m_spacecatBattleController;
            }
            return null;
        }
    }

    public RuntimeAnimatorController m_spacecatUIController
    {
        get
        {
            if (m_characterAnimationUICacheData != null)
            {
                return m_characterAnimationUICacheData.m_spacecatUIController;
            }
            return null;
        }
    }

    public RuntimeAnimatorController m_femaleSpacecatBattleController
    {
        get
        {
            
            if (m_characterAnimationCacheData != null)
            {
                return m_characterAnimationCacheData.m_femaleSpacecatBattleController;
            }
            return null;
        }
    }

    public RuntimeAnimatorController m_femaleSpacecatUIController
    {
        get
        {
            if (m_characterAnimationUICacheData != null)
            {
                return m_characterAnimationUICacheData.m_femaleSpacecatUIController;
            }
            return null;
        }
    }

    /// <summary>
    /// Despite its name, it reads m_enemyController from the battle cache data, not the UI cache
    /// data, so calling it loads the CharacterAnimationCacheDataTid asset.
    /// </summary>
    public RuntimeAnimatorController m_enemyUIController
    {
        get
        {
            if (m_characterAnimationCacheData != null)
            {
                return m_characterAnimationCacheData.m_enemyController;
            }
            return null;
        }
    }
    
    /// <summary>
    /// Localized titles built from a table name and a key; m_SpaceBuckText and the fields below it
    /// follow the same pattern.
    /// </summary>
    public SalvageSettings m_salvageSettings;
    public LocalizationText m_mainMissionTitle = new LocalizationText("LootWindow", "MainMission");
    public LocalizationText m_dailyMissionTitle = new LocalizationText("LootWindow", "DailyMission");
    public LocalizationText m_bonusCompletionTitle = new LocalizationText("LootWindow", "BonusCompletion");
    public LocalizationText m_dailyRewardsTitle = new LocalizationText("LootWindow", "DailyRewards");
    public LocalizationText m_storeTitle = new LocalizationText("LootWindow", "Store");
    public LocalizationText m_mailboxTitle = new LocalizationText("LootWindow", "Mailbox");
    public LocalizationText m_vendingMachineTitle = new LocalizationText("LootWindow", "VendingMachine");

    public LocalizationText m_SpaceBuckText = new LocalizationText("SpaceCats", "SoftCurrency");
    public LocalizationText m_SpaceGemText = new LocalizationText("SpaceCats", "HardCurrency");
    public LocalizationText m_PawCoinsText = new LocalizationText("SpaceCats", "PawCoinsCurrency");
    public LocalizationText m_WarCryText = new LocalizationText("SpaceCats", "WarCryCurrency");
    public LocalizationText m_SocialText = new LocalizationText("SpaceCats", "SocialCurrency");
    public LocalizationText m_HealthVialText = new LocalizationText("SpaceCats", "HealthVials");
    public LocalizationText m_RocketBootsText = new LocalizationText("SpaceCats", "RocketBoots");
    public LocalizationText m_FuelText = new LocalizationText("SpaceCats", "Fuel");

    public int m_fuelAmountToAdd = 1;
    public float m_fuelTimerSeconds = 30f;
    public int m_fuelRechargeSoftCap = 100;

    [Tooltip("Alpha value of stealth ed/hidden characters.")]
    public float m_fStealthAlpha = 0.5f;
    [Tooltip("How many seconds do we take to fade in/out alpha.")]
    public float m_fStealthAlphaTime = 0.5f;

    public Sprite m_SoftCurrencyIcon;
    public Sprite m_SoftCurrencyIconLarger;
    public Sprite m_HardCurrencyIcon;
    public Sprite m_HardCurrencyIconLarger;
    public Sprite m_SocialCurrencyIconSmaller;
    public Sprite m_SocialCurrencyIcon;
    public Sprite m_HealthVialCurrencyIcon;   
    public Sprite m_RocketBootsCurrencyIcon;
    public Sprite m_FuelCurrencyIcon;
    public Sprite m_XPIcon;
    public Sprite m_FuelIcon;
    public Sprite m_PawCoinsIcon;
    public Sprite m_WarCryIcon;

    /// <summary>
    /// Further asset IDs that Start adds to the precache list only on devices that are not
    /// low-memory. INVASION_SETTINGS_TID is not among them; it is loaded on demand by
    /// InvasionGlobalData.
    /// </summary>
    public const int ENEMY_HOPPER_TID = 395405010;
    public const int LOADING_SCREEN_TID = 1932477737;
    public const int SPACE_CAT_TID = 1160461781;
    public const int FURY_BOT_TID = 1758573598;
    public const int MAP_CLEAR_TEXT_TID = 1194480824;
    public const int UIBAR_TID = 1323931109;
    public const int MATCH_COUNTER_TID = 1487728481;
    public const int KUDOS_TEXT_TID = 362086745;
    public const int COMMON_REVEAL_CARD_TID = 168049275;
    public const int DEFAULT_MOB_TID = 135183178;
    public const int PLAYER_MAP_ICON_TID = 210007409;
    public const int PLANET_HOUSING_TID = 196011808;
    public const int LAUNCH_UI_TID = 1991248401;
    public const int DEFAULT_ENCOUNTER_DATA_TID = 1148918032;
    public const int CONFIRM_UI_TID = 1651544418;
    public const int RARE_LOOT_CONTAINER_SHINE_TID = 1719548474;
    public const int ABILITY_DISPLAY_GRID_ITEM_TID = 1382224648;
    public const int EXIT_MAP_ITEM_TID = 530866376;
    public const int ATTACK_TYPE_DATA_TID = 1615728728;
    public const int DAMAGE_TYPE_INDICATOR_TID = 2065487115;
    private const int INVASION_SETTINGS_TID = 2145602273;

    /// <summary>
    /// readonly fixes only the list reference. The contents stay mutable, and Start appends to this
    /// static list, which the whole process shares.
    /// </summary>
    public static readonly List<int> m_PrecacheList = new List<int>
    {
        1142991803, 1497924183, 1064764558, 2029156894, 799233340,
        128063695, 1286414068, 1517368667, 38468838, 126686145,
        1156114725, 1814605778, 1175093286, 1165464597, 498914809,
        745429765, 1279012177, 784751733, 1768070848, 1586372963,
        150056384, 1952974731, 1080280980, 1096789707, 1089027658,
        1018689834, 827060890, 2102573327, 57183754, 1703610226,
        55064212, 1126632314, 772942280, 2038283795, 1246821039,
        2100361567, 1821516579, 1841495400, 1133206993, 348925219,
        303627223, 1663649135, 100314946, 822326788, 748143813,
        109474841, 993213311, 852732520, 486963869, 2025309158,
        1702199527, 1846595458, 1208333507, 158095416, 817537873,
        1968642533, 2023887998, 2001331195, 91500333, 676105613
    };

    /// <summary>
    /// The single instance handed out by Instance(). It stays null until LoadRules succeeds.
    /// </summary>
    protected static GlobalRules sm_Instance = null;
    
    /// <summary>
    /// Returns the shared GlobalRules and runs LoadRules on the first call. LoadRules throws
    /// instead of returning null, so a failed setup shows up as an exception here.
    /// </summary>
    public static GlobalRules Instance()
    {
        if (sm_Instance == null)
        {
            LoadRules();
        }
        return sm_Instance;
    }

    /// <summary>
    /// Checks for the instance without triggering LoadRules, unlike Instance().
    /// </summary>
    public static bool HasInstance
    {
        get
        {
            return sm_Instance != null;
        }
    }
    
    [System.Serializable]
    public class ClassCoefficent
    {
        [SerializeField]
        public CharacterType m_charType;

        [SerializeField]
        public float m_coeff;
    }

    [System.Serializable]
    public class SizeCoeff
    {
        [SerializeField]
        public CharacterSize m_charSize;

        [SerializeField]
        public float m_coeff;
    }

    /// <summary>
    /// Returns the serialized array itself, not a copy, so writes by a caller change the thresholds
    /// that DoMobDifficultyCalculation uses.
    /// </summary>
    public float[] DifficultyTable
    {
        get { return m_DifficultyTable; }
    }

    public LocalizationText LevelUpText 
    {
        get { return m_levelUpText;}
    }
    
    public float TimeBetweenFloatingTexts;
    public LocalizationText FloatTextDamageText;
    public LocalizationText FloatTextHealthText;
    public LocalizationText FloatTextShieldText;
    public LocalizationText FloatTextExperienceText;
    public LocalizationText FloatTextLevelText;
    public LocalizationText FloatTextMissText;
    public LocalizationText FloatTextCriticalText;
    public LocalizationText FloatTextFailText;
    public LocalizationText BlankText;
    public LocalizationText InviteFriendsMessage;
    public LocalizationText AlphacatName;
    public Color m_darkenButtonColor;
    public float m_StardustRarityCoeff;
    public float m_StardustLevelCoeff;

    public Color FloatTextDamageColor = Color.red;
    public Color FloatTextHealthColor = Color.green;
    public Color FloatTextShieldColor = Color.blue;
    public Color FloatTextExperienceColor = Color.cyan;
    public Color FloatTextLevelColor = Color.white;
    public Color AbilityFailTextColor = Color.white;

    /// <summary>
    /// The array sizes here are only the defaults for a new component; values serialized from the
    /// inspector replace these arrays.
    /// </summary>
    public ClassCoefficent[] m_DifficultyClassCoefficent = new ClassCoefficent[13];
    public float m_DifficultyWaveCoefficent = 1.0f;
    public float m_DifficultyNumEnemiesCoefficent = 1.0f;
    public SizeCoeff[] m_DifficultySizeCoefficent = new SizeCoeff[4];
    /// <summary>
    /// Thresholds that a mob group's summed coefficient is compared against. An empty array makes
    /// DoMobDifficultyCalculation return 0.
    /// </summary>
    [SerializeField] private float[] m_DifficultyTable = new float[3];
    /// <summary>
    /// Indexed by the int value of m_eDifficultyLevel. A null entry gives a multiplier of 1.0, but
    /// the array must still be long enough for that index.
    /// </summary>
    public DataPointRef[] m_MapSCDifficultyCoeffTable = new DataPointRef[3];
    public DataPointRef[] m_MapHCDifficultyCoeffTable = new DataPointRef[3];
    
    [SerializeField] public int m_MaxStardustRequired = 100;
    public DataPointRef[] m_RarityToStardustLookupTable = new DataPointRef[6];
    public DataPointRef[] m_EvolutionHealthModifierVals = new DataPointRef[5];
    public DataPointRef[] m_EvolutionShieldModifierVals = new DataPointRef[5];
    public DataPointRef[] m_EvolutionPowerModifierVals = new DataPointRef[5];
    
    public float m_InfoPopupDelayTimeSeconds = 0.25f;
    public float m_CurrencyLerpTimeSeconds = 0.5f;

    public int m_AdFuelReward = 5;
    
    public float m_NextTurnStartWaitTime = 0.15f;

    [SerializeField] public LocalizationText m_messageNoDailyNews = new LocalizationText();
    [SerializeField] public LocalizationText m_messageDailyNewsError = new LocalizationText();
    
    [Header("Tapjoy Settings")]
    [SerializeField, Tooltip("Message displayed when no Tapjoy Video Ads are available for viewing.")] 
    public LocalizationText m_messageNoVideosToViewText = new LocalizationText();
    [SerializeField, Tooltip("Message displayed when Tapjoy Offer Wall fails to display.")]
    public LocalizationText m_messageOfferWallFailedText = new LocalizationText();
    [SerializeField, Tooltip("Message displayed when pings fails")]
    public LocalizationText m_messageNoConnection = new LocalizationText();

    [Header("Interstitial Settings"), SerializeField, Tooltip("Message displayed when an interstitial purchase has failed.")]
    public LocalizationText m_messagePurchaseFailedText = new LocalizationText();
    [SerializeField, Tooltip("Message displayed when an interstitial purchase is pending.")]
    public LocalizationText m_messagePurchasePendingText = new LocalizationText();
    [SerializeField, Tooltip("Message displayed when an interstitial purchase is successful.")]
    public LocalizationText m_messagePurchaseSuccessText = new LocalizationText();
    
    [SerializeField] public GameObject m_UnusedStringReferencer;
    
    [SerializeField] private EncounterMapPrefabData m_EncounterMapPrefabData;
    
    public LocalizationText m_rateTheGameText;

    [SerializeField] public LocalizationText m_tutorialOfflineError;
    [SerializeField] public LocalizationText m_tutorialCGSOfflineError;
    [SerializeField] private LocalizationText m_levelUpText;
    [SerializeField] private bool m_skipIntroCinematic;   

    public float m_DefaultCharLevelUpBurstTime = 2f;
    public float m_DefaultCharLevelUpTextTime = 2f;
    
    /// <summary>
    /// Companion IDs, exposed only as a read-only view through CompanionTIDList.
    /// </summary>
    [SerializeField]
    private List<string> m_Companions = new List<string>(60);

    #region Currency Caps

    public int m_socialCap = 100;
    #endregion
    /// <summary>
    /// AsReadOnly wraps the same list, so callers cannot add or remove entries but still see later
    /// changes to m_Companions.
    /// </summary>
    public ReadOnlyCollection<string> CompanionTIDList
    {
        get
        {
            return m_Companions.AsReadOnly();
        }
    }

    public bool SkipIntroCinematic
    {
        get
        {
            return m_skipIntroCinematic;
        }
    }

    public EncounterMapPrefabData EncounterMapPrefabIDTable
    {
        get
        {
            return m_EncounterMapPrefabData;
        }
    }

    /// <summary>
    /// The setter of VendingData replaces the whole array; the five-slot array is only the starting
    /// value.
    /// </summary>
    private VendingMachineWindow.VendingMachineSoftPersistData[] m_vendingData = new VendingMachineWindow.VendingMachineSoftPersistData[5];

    public VendingMachineWindow.VendingMachineSoftPersistData[] VendingData
    {
        get { return m_vendingData; }
        set { m_vendingData = value; }
    }

    public bool IsRewardFromStore { get; set; }
    
    private AttackTypeMappingData m_attackTypeMappingData;
    /// <summary>
    /// Loads AttackTypeMappingData from AssetFactory on first access and keeps it. Unlike the
    /// AssetCacher-based getters, it goes straight through AssetFactory.LoadAsset.
    /// </summary>
    public AttackTypeMappingData AttackTypeMap
    {
        get
        {
            if (m_attackTypeMappingData == null)
            {
                m_attackTypeMappingData = AssetFactory.Instance().LoadAsset<AttackTypeMappingData>(ATTACK_TYPE_DATA_TID);
            }
            return m_attackTypeMappingData;
        }
    }

    private InvasionSettings m_invasionSettings;

    /// <summary>
    /// Lazily loads InvasionSettings by the private INVASION_SETTINGS_TID and keeps the result. A
    /// null load is attempted again on the next access.
    /// </summary>
    public InvasionSettings InvasionGlobalData
    {
        get
        {
            if (m_invasionSettings == null)
            {
                m_invasionSettings = AssetFactory.Instance().LoadAsset<InvasionSettings>(INVASION_SETTINGS_TID);
            }
            return m_invasionSettings;
        }
    }

    /// <summary>
    /// Creates and starts the TimerWheel singleton only if none exists yet, so later GlobalRules
    /// constructions do not start it again. Update depends on this because it ticks that same
    /// instance.
    /// </summary>
    public GlobalRules()
    {
        if (!Singleton<TimerWheel>.HasInstance)
        {
            Singleton<TimerWheel>.Instance();
            Singleton<TimerWheel>.Instance().Start(false);
        }
    }

    #region Unity Callbacks

    /// <summary>
    /// Always adds the battle animation cache ID to the shared precache list, then adds the prefab
    /// and TID constants only when the device is not treated as low-memory. Because the list is
    /// static, every Start call appends to it.
    /// </summary>
    void Start()
    {
        m_PrecacheList.Add(CharacterAnimationCacheDataTid);
        if (!GlobalMethods.IsLowMemDevice())
        {
            m_PrecacheList.Add(STATUS_BAR_PREFAB_ID);
            m_PrecacheList.Add(STATUS_EFFECT_PREFAB_ID);
            m_PrecacheList.Add(SELECTION_INDICATOR_PREFAB_ID);
            m_PrecacheList.Add(SCROLLING_TEXT_PREFAB_ID);
            m_PrecacheList.Add(SCROLL_CRITICAL_TEXT_PREFAB_ID);
            m_PrecacheList.Add(SCROLLING_TEXT_ICON_PREFAB_ID);
            m_PrecacheList.Add(ABILITY_FAILED_PREFAB_ID);
            m_PrecacheList.Add(BATTLE_TARGET_PREFAB_ID);
            m_PrecacheList.Add(MANUAL_TARGET_PREFAB_ID);
            m_PrecacheList.Add(MAP_TARGET_PREFAB_ID);
            m_PrecacheList.Add(COMPANION_CARD_PREFAB_ID);
            m_PrecacheList.Add(SNACK_CARD_PREFAB_ID);
            m_PrecacheList.Add(QUEST_CARD_PREFAB_ID);
            m_PrecacheList.Add(CURRENCY_CARD_PREFAB_ID);
            m_PrecacheList.Add(CREWPOD_CARD_PREFAB_ID);
            m_PrecacheList.Add(HERO_CARD_PREFAB_ID);
            m_PrecacheList.Add(BLANK_CARD_PREFAB_ID);
            m_PrecacheList.Add(COMPANION_META_DATA_PREFAB_ID);
            m_PrecacheList.Add(CHAR_STAT_DISPLAY_DATA_PREFAB_ID);
            m_PrecacheList.Add(CHAR_RARITY_DISPLAY_DATA_PREFAB_ID);
            m_PrecacheList.Add(SNACK_PREF_DISPLAY_DATA_PREFAB_ID);
            m_PrecacheList.Add(ENEMY_HOPPER_TID);
            m_PrecacheList.Add(LOADING_SCREEN_TID);
            m_PrecacheList.Add(SPACE_CAT_TID);
            m_PrecacheList.Add(FURY_BOT_TID);
            m_PrecacheList.Add(MAP_CLEAR_TEXT_TID);
            m_PrecacheList.Add(UIBAR_TID);
            m_PrecacheList.Add(MATCH_COUNTER_TID);
            m_PrecacheList.Add(KUDOS_TEXT_TID);
            m_PrecacheList.Add(COMMON_REVEAL_CARD_TID);
            m_PrecacheList.Add(DEFAULT_MOB_TID);
            m_PrecacheList.Add(PLAYER_MAP_ICON_TID);
            m_PrecacheList.Add(PLANET_HOUSING_TID);
            m_PrecacheList.Add(LAUNCH_UI_TID);
            m_PrecacheList.Add(DEFAULT_ENCOUNTER_DATA_TID);
            m_PrecacheList.Add(CONFIRM_UI_TID);
            m_PrecacheList.Add(RARE_LOOT_CONTAINER_SHINE_TID);
            m_PrecacheList.Add(ABILITY_DISPLAY_GRID_ITEM_TID);
            m_PrecacheList.Add(EXIT_MAP_ITEM_TID);
            m_PrecacheList.Add(DAMAGE_TYPE_INDICATOR_TID);
        }
    }
    
    // Called when a level is loaded
    void OnLevelWasLoaded(int level)
    {
    }

    void OnApplicationQuit()
    {
        // Destroys the whole global object, not just this component, at application quit.
        DestroyImmediate(this.gameObject);
    }
    
    // Update is called once per frame
    void Update()
    {
        // Drives every TimerWheel timer from this object's per-frame update, so timers advance
        // only while this component is active.
        Singleton<TimerWheel>.Instance().Update();


    }

	
    /// <summary>
    /// Loads all the rules that are setup for the project.
    /// </summary>
    private static void LoadRules()
    {
        if (AssetFactory.Instance() == null)
        {
            AssetFactory.Instance();
            AssetFactory.Instance();
            AssetFactory.Instance();
            AssetFactory.Instance();
            throw new Exception("Asset factory is null");
        }

        // An instance found here is used as it is; the DontDestroyOnLoadRecursive call below runs
        // only on the branch that looks up "_GlobalScripts".
        sm_Instance = FindObjectOfType<GlobalRules>();

        if (sm_Instance == null)
        {
            GameObject go = GameObject.Find("_GlobalScripts");

            if (go == null)
            {
                GameObject goPrefab = AssetFactory.Instance().LoadAsset<GameObject>("GlobalScripts.prefab");

                if (goPrefab == null)
                {
                    throw new Exception("Failed to find GlobalScripts prefab.");
                }

                // Renaming the clone lets GameObject.Find("_GlobalScripts") pick up this same
                // object on a later lookup, and DontSave keeps it from being written into a scene.
                go = Instantiate(goPrefab) as GameObject;
                go.name = "_GlobalScripts";
                go.hideFlags = HideFlags.DontSave;
                go.transform.SetAsLastSibling();
            }

            // Searches go and its children, so the component does not have to sit on the root
            // object.
            sm_Instance = GameObjectTools.GetComponentInChildren<GlobalRules>(go);

            if (sm_Instance == null)
            {
                throw new Exception("GlobalRules component is missing.");
            }

            GameObjectTools.DontDestroyOnLoadRecursive(go); // Sets the Global Scripts object so it doesn't get destroyed when switching scenes.
        }
    }

    /// <summary>
    /// Sums, over all mobs, the matching class coefficient times the matching size coefficient,
    /// then counts how many DifficultyTable thresholds that sum strictly exceeds. For example, with
    /// thresholds {1.0, 2.5, 4.0}, a mob at 1.5 × 1.0 plus one at 1.0 × 2.0 sums to 3.5, which
    /// beats 1.0 and 2.5, so the tier is 2. An empty list, an empty table, or any mob whose type or
    /// size has no entry gives 0.
    /// </summary>
    public static int DoMobDifficultyCalculation(System.Collections.Generic.List<Tuple<CharacterType, CharacterSize>> a_charInfo)
    {
        if (a_charInfo.Count <= 0)
        {
            return 0;
        }

        if (Instance().DifficultyTable.Length == 0)
        {
            return 0;
        }

        float total = 0.0f;
        foreach (Tuple<CharacterType, CharacterSize> c in a_charInfo)
        {
            ClassCoefficent cc = null;
            // The loop stops at the first non-null entry whose type matches, so a duplicate type
            // later in the array is never used.
            for (int i = 0; i < Instance().m_DifficultyClassCoefficent.Length && cc == null; ++i)
            {
                if (Instance().m_DifficultyClassCoefficent[i] != null &&
                    Instance().m_DifficultyClassCoefficent[i].m_charType == c.First)
                {
                    cc = Instance().m_DifficultyClassCoefficent[i];
                }
            }
            // One unmatched mob makes the whole result 0, not just skips that mob.
            if (cc == null) //couldn't find it, return 0
            {
                return 0;
            }

            GlobalRules.SizeCoeff sc = null;
            for (int i = 0; i < Instance().m_DifficultySizeCoefficent.Length && sc == null; ++i)
            {
                if (Instance().m_DifficultySizeCoefficent[i] != null &&
                    Instance().m_DifficultySizeCoefficent[i].m_charSize == c.Second)
                {
                    sc = Instance().m_DifficultySizeCoefficent[i];
                }
            }
            if (sc == null) //couldn't find it, return 0
            {
                return 0;
            }


            total += cc.m_coeff * sc.m_coeff;
        }

        int ret = 0;
        // Counts every threshold below the total instead of stopping at the first miss, so the
        // result does not depend on the table being sorted.
        for (int i = 0; i < Instance().DifficultyTable.Length; ++i)
        {
            if (total > Instance().DifficultyTable[i])
            {
                ret++;
            }
        }

        return ret;
    }

    /// <summary>
    /// Returns the soft-currency win multiplier for the current difficulty, or 1.0 when the table
    /// or its entry is null. The entry goes through DataPointRef's explicit conversion to float.
    /// </summary>
    public float GetMapWinSCMultiplierForDifficulty()
    {
        float mult = 1.0f;
        if (m_MapSCDifficultyCoeffTable != null && m_MapSCDifficultyCoeffTable[(System.Int32)m_eDifficultyLevel] != null)
        {
            mult = (float)m_MapSCDifficultyCoeffTable[(System.Int32)m_eDifficultyLevel];
        }

        return mult;
    }

    /// <summary>
    /// The same lookup as GetMapWinSCMultiplierForDifficulty, on the hard-currency table
    /// m_MapHCDifficultyCoeffTable.
    /// </summary>
    public float GetMapWinHCMultiplierForDifficulty()
    {
        float mult = 1.0f;
        if (m_MapHCDifficultyCoeffTable != null && m_MapHCDifficultyCoeffTable[(System.Int32)m_eDifficultyLevel] != null)
        {
            mult = (float)m_MapHCDifficultyCoeffTable[(System.Int32)m_eDifficultyLevel];
        }

        return mult;
    }
    
    /// <summary>
    /// Maps each handled currency to its icon field. Social uses the smaller social icon, and any
    /// unhandled currency value returns null, so callers must handle a missing sprite.
    /// </summary>
    public Sprite GetSpriteForCurrencyType(CatsCurrencyType a_type)
    {
        switch (a_type)
        {
            case CatsCurrencyType.SpaceBucks:
                {
                    return m_SoftCurrencyIcon;
                }
            case CatsCurrencyType.Social:
                {
                    return m_SocialCurrencyIconSmaller;
                }
            case CatsCurrencyType.Gems:
                {
                    return m_HardCurrencyIcon;
                }
            case CatsCurrencyType.Fuel:
                {
                    return m_FuelCurrencyIcon;
                }
            case CatsCurrencyType.HealthVial:
                {
                    return m_HealthVialCurrencyIcon;
                }
            case CatsCurrencyType.RocketBoots:
                {
                    return m_RocketBootsCurrencyIcon;
                }
            case CatsCurrencyType.PawCoins:
                {
                    return m_PawCoinsIcon;
                }
            default:
                {
                    return null;
                }
        }
    }

    #endregion // Unity Callbacks
}
