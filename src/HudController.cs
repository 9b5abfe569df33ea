/*
 * Runs the game's heads-up display as a scene singleton. It shows and hides the top and bottom
 * button bars, the level and avatar display, the store, the options panel, the lazily spawned UI
 * bar and the encounter widgets. A stack of NavigationDelegates entries drives the back and home
 * buttons: each entry records which buttons were visible when it was pushed, so popping it
 * restores that state. Back presses from the button or Escape go to the top entry's callbacks.
 * Start polls UpdateUI once a second and waits for saved data to load before the login window and
 * avatar are set up.
 */
using KI.Asyncoroutine;
using UI.Confirmation;
using Platform.CSR;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine.SocialPlatforms;
using Platform.Logging;
using Platform.Utility;

/// <summary>
/// The scene keeps one controller in the static instance. Other code reaches the store, login
/// window and navigation stack through it.
/// </summary>
public class HudController : MonoBehaviour
{
	private const int OPTIONS_TID = 1444611682;
	private const int UIBAR_TID = 1323931109;
	
	[SerializeField] private StoreUI m_StoreUI;
	
	// Top
	[SerializeField] [FormerlySerializedAs("Top")] private GameObject m_Top;
	[SerializeField] [FormerlySerializedAs("Bottom")] private GameObject m_Bottom;
	[FormerlySerializedAs("LevelDisplay")] [SerializeField] private GameObject m_LevelDisplay;
	[SerializeField] private Sprite m_maleHeroLevelDisplay;
	[SerializeField] private Sprite m_femaleHeroLevelDisplay;
	[FormerlySerializedAs("PauseButton")] [SerializeField] private GameObject m_PauseButton;
	[SerializeField] private GameObject m_BackButtonAnchor;
	[SerializeField] private Button m_BackButton;
	private Animator m_BackButtonAnimator = null;
	[SerializeField] private GameObject m_HomeButtonAnchor;
	[SerializeField] private Button m_HomeButton;
	private Animator m_HomeButtonAnimator = null;
	[SerializeField] private GameObject m_StoreButtonAnchor;
	[SerializeField] private Button m_StoreButton;
    [FormerlySerializedAs("PlayerLevelText")] [SerializeField] private Text m_PlayerLevelText;
    
	// Bottom
	[SerializeField] private GameObject m_LeaveMapButtonAnchor;
	[SerializeField] private Button m_LeaveMapButton;
	[SerializeField] private LocalizationText m_LeaveMapMessage;
	[SerializeField] private EncounterMapBanner m_EncounterMapBanner;
	[SerializeField] private TreasureWidgetUI m_TreasureWidget;

    // Misc
    // CSR Settings
	[SerializeField] private GameObject m_CSRParent;
    
	// Navigation
	public delegate void OnBackButtonPressedDelegate();
	public delegate void OnFlowReturnDelegate(object a_returnedFrom);
	public delegate bool CanUseBackDelegate();
	/// <summary>
	/// One navigation stack entry. ShowingBack and ShowingHome hold the button visibility from just
	/// before the entry was pushed, and PopNavigationFlow puts it back.
	/// </summary>
	public class NavigationDelegates
	{
		public UnityEngine.Object Owner { get; set; }
		public OnBackButtonPressedDelegate OnBack { get; set; }
		public CanUseBackDelegate CanUseBack { get; set; }
		public OnFlowReturnDelegate OnReturn { get; set; }
		public bool ShowingHome { get; set; }
		public bool ShowingBack { get; set; }
	}

	/// <summary>
	/// Awake sets this to the first controller, and OnDestroy clears it only when that same object
	/// goes away.
	/// </summary>
	public static HudController instance { get; set; }

	public delegate void OnHomeButtonPressedDelegate();
	public event OnHomeButtonPressedDelegate m_OnHomeButtonPressed;
	
    [SerializeField] private LoginWindow m_loginWindow;
    [SerializeField] private LocalizationText m_TapjoyErrorText;
    private bool m_IsMainDeck;
	private bool m_IsTitle = false;
	public bool IsTitleScreen
	{
		get
		{
			return m_IsTitle;
		}
	}
	/// <summary>
	/// PushNavigationFlow reads this. When true it shows the home button; when false it hides the
	/// home and leave-map buttons.
	/// </summary>
	private bool m_HomeButtonActiveOnPush = true;

	public bool HomeButtonActiveOnPush
	{
		get
		{
			return m_HomeButtonActiveOnPush;
		}
		set
		{
			m_HomeButtonActiveOnPush = value;
		}
	}
	
	[SerializeField] private GameObject m_OptionsSpawnPoint;
	[SerializeField] private GameObject m_UIBarSpawnPoint;
	[SerializeField] private FuelBarUI m_FuelBarUI;
	
	public LoginWindow LoginWindow
	{
		get
		{
			return m_loginWindow;
		}
	}
	public StoreUI StoreUI
	{
		get
		{
			return m_StoreUI;
		}
	}
	/// <summary>
	/// The last element is the top of the stack. Entries are matched by Owner, and lookups use
	/// FindLast, so the newest entry for an owner wins.
	/// </summary>
	private List<NavigationDelegates> m_Navigation = new List<NavigationDelegates>();
	public List<NavigationDelegates> NavigationStack
	{
		get
		{
			return m_Navigation;
		}
	}
	
	[SerializeField] private Sprite m_starmapSprite;
	[SerializeField] private Sprite m_homeSprite;
	[SerializeField] private Image m_homeImage;

    [SerializeField] private Image m_avatarImage;
    [SerializeField] private Text m_profileName;
    public bool isHomeVisible { get { return m_HomeButtonAnchor.activeInHierarchy; } }
	public bool isBackVisible { get { return m_BackButtonAnchor.activeInHierarchy; } }

    /// <summary>
    /// Starts at -1, which no player level matches, so the first UpdateUI after the player loads
    /// always writes the level text.
    /// </summary>
    private int m_previousPlayerLevel = -1;

	/// <summary>
	/// A later controller leaves instance pointing at the first one and does not fetch its
	/// animators. Its AnimateOut calls would then have no animator.
	/// </summary>
	void Awake ()
	{
		if( instance != null){
			return;
		}
		instance = this;		

		if (m_BackButtonAnchor != null)
		{
			m_BackButtonAnimator = m_BackButtonAnchor.GetComponent<Animator>();
		}
		if (m_HomeButtonAnchor != null)
		{
			m_HomeButtonAnimator = m_HomeButtonAnchor.GetComponent<Animator>();
		}
	}
	
	private void Start()
	{
		GlobalRules.Instance();
		// InvokeRepeating finds UpdateUI by its name as a string, so renaming that method silently
		// stops the once-a-second refresh.
		InvokeRepeating("UpdateUI", 0f, 1f);
		StartCoroutine(this.InitOptions());
		Canvas canvas = this.gameObject.GetComponent<Canvas>();
		if(canvas != null) {
			// Overriding sorting on the HUD sorting layer lets this canvas sort apart from its
			// parent canvas.
			canvas.overrideSorting = true; 
			canvas.sortingLayerName = "HUD";
		}

		// On the main deck the home button shows the star map sprite; everywhere else it shows the
		// home sprite. SetMainDeck repeats this choice.
		m_homeImage.sprite = !m_IsMainDeck ? m_homeSprite : m_starmapSprite;
	}
    
    /// <summary>
    /// UpdateAvatar and the login setup read persisted player data, so this coroutine yields one
    /// frame at a time until PersistManager reports it is loaded.
    /// </summary>
    private IEnumerator InitOptions()
    {
		// Square 6 has to laod cloud data- WAIT!
		while (!PersistManager.Instance().IsLoaded)
		{
			yield return null;
		}
        StartCoroutine(instance.LoginWindow.Init(AuthenProvider.AP_FACEBOOK));
		UpdateAvatar();
    }
    
	private void OnDestroy()
	{
		if (HudController.instance == this)
		{
			HudController.instance = null;
		}
	}
	
	/// <summary>
	/// Called every second. The CSR button follows CSRManager.CSREnabled. When a StarMapUI exists
	/// it is also forced on in the editor.
	/// </summary>
	public void UpdateUI()
	{
		if (StarMapUI.Instance == null)
		{ 
			CSRManagerHelper.VerifyCSRManagerCreate();
			ShowCSRButton(CSRManager.CSREnabled);
		}	
		else 
		{
			CSRManagerHelper.VerifyCSRManagerCreate();
			ShowCSRButton(CSRManager.CSREnabled || Application.isEditor);
		}	

        // Player data is read only once PersistManager is initialized, loaded and has the player.
        // The text is rewritten only when the level differs from the last value written.
        if (PersistManager.Instance().IsInitialized &&
            PersistManager.Instance().IsLoaded &&
            PersistManager.Instance().PlayerLoaded)
        {
            PersistManager.PlayerData player = PersistManager.Instance().GetPlayerData();
            if (m_previousPlayerLevel != player.m_nLevel)
            {
                SetPlayerLevelText(player.m_nLevel.ToString());
                m_previousPlayerLevel = player.m_nLevel;
            }
        }
	}

    /// <summary>
    /// The level display uses the male sprite only when the body TID equals the constant below, and
    /// the female sprite otherwise. The level display is made active only off the title screen and
    /// when no TurnManager exists.
    /// </summary>
    public void UpdateAvatar()
    {
        var character = PersistManager.Instance().GetPlayerData();
        bool bodyChoice = character.m_bodyTID != 606025944 ? false : true;
        Sprite avatarImage = bodyChoice ? m_maleHeroLevelDisplay : m_femaleHeroLevelDisplay;
		
		if (!m_IsTitle&&TurnManager.sm_Instance == null)
		{
        	m_LevelDisplay.SetActive(true);
		}
		
        var image = m_LevelDisplay.GetComponentInChildren<Image>();
        if (image != null)
        {
            image.sprite = avatarImage;
        }

        if (m_profileName != null) m_profileName.gameObject.SetActive(FriendManager.Instance.HasUsername);
        if (FriendManager.Instance.HasUsername)
        {
            // The profile picture loads asynchronously at 100 by 100. Because the callback can run
            // later, it checks the image and texture again before making a sprite. The sprite
            // covers the whole texture, with its pivot at the bottom-left corner (0,0).
            var user = (UnityEngine.Social.Active.localUser as KIWrapUser);
            if (user != null)
            {
                FriendManager.Instance.LoadImage(user, 100, 100, delegate(Texture2D a_texture)
                {
                    if (m_avatarImage != null && a_texture != null)
                    {
                        m_avatarImage.sprite = Sprite.Create(a_texture,
                            new Rect(0f, 0f, (float)a_texture.width, (float)a_texture.height), new Vector2());
                    }
                });
            }
            
            if (m_profileName != null)                
                m_profileName.text = FriendManager.Instance.GetUserName(user);
        }
    }

    public void OnClickAvatar()
    {
        if (!PlayerHandleSetupUI.IsActive)
        {
            PlayerHandleSetupUI.DisplayPlayerHandleSetupUI(this.transform, true);
        }
    }

	/// <summary>
	/// All four arguments are required. A new owner gets a new entry holding the current back/home
	/// visibility. An owner already on the stack keeps its old callbacks, and every entry above it
	/// is popped. For example, with the stack [A, B], pushing A pops B, restores B's recorded
	/// buttons, and leaves [A]. Off the title screen the back button is then shown.
	/// </summary>
	public void PushNavigationFlow(UnityEngine.Object a_owner, OnBackButtonPressedDelegate a_onBackButton, OnFlowReturnDelegate a_onReturnDelegate, CanUseBackDelegate a_canUseBack)
	{
		if (a_owner == null || a_onBackButton == null || a_onReturnDelegate == null || a_canUseBack == null)
		{
			throw new Exception("HudController requires a owner and all callbacks be registered");
		}
		NavigationDelegates existingNavDel = m_Navigation.FindLast( x => x.Owner == a_owner);
		if (existingNavDel == null)
		{
			//new
			NavigationDelegates del = new NavigationDelegates
				{
					ShowingBack = isBackVisible,
					ShowingHome = isHomeVisible,
					Owner = a_owner,
					OnBack = a_onBackButton,
					CanUseBack = a_canUseBack,
					OnReturn = a_onReturnDelegate
				};
			m_Navigation.Add(del);
		}
		else
		{
			// already added just kill what ever is added in back.
			while (m_Navigation[m_Navigation.Count-1] != existingNavDel)
			{
				PopNavigationFlow(m_Navigation[m_Navigation.Count-1]);
			}
		}

		if (!m_IsTitle)
		{
			ShowBackButton(true);
			// Check if HomeButton should be shown for this flow
			if (m_HomeButtonActiveOnPush == true)
			{
				ShowHomeButton(true);
			}
			else
			{
				HideRightBottomButton();
			}
		}
	}
	
	/// <summary>
	/// Replaces an owner's entry. The old entry is removed first, so the new one is pushed with
	/// fresh callbacks and sits on top. Missing callbacks default to a return callback that does
	/// nothing and a back check that always allows going back.
	/// </summary>
	public void ChangeNavigationFlow(UnityEngine.Object a_owner, OnBackButtonPressedDelegate a_onBackButton, OnFlowReturnDelegate a_onReturnDelegate = null, CanUseBackDelegate a_canUseBack = null)
	{
		RemoveNavigationFlow(a_owner);
		PushNavigationFlow(a_owner, a_onBackButton, a_onReturnDelegate ?? (a_returnedFrom => { }), a_canUseBack ?? (() => true));
	}
	
	public void RemoveNavigationFlow(UnityEngine.Object a_owner, bool a_hideBottomButtons = true)
	{
		// Removes only the newest entry for the owner; any older entries for the same owner stay.
		// Unknown owners are ignored.
		NavigationDelegates del = m_Navigation.FindLast( x => x.Owner == a_owner);
		if (del != null)
		{
			PopNavigationFlow(del, a_hideBottomButtons);
		}
	}
    
	/// <summary>
	/// Button visibility changes only when the entry is on top; a deeper entry is removed without
	/// touching the buttons. When the entry is the last one, the back button is animated out on the
	/// main deck or title screen. The title screen also hides the home button. Otherwise the
	/// visibility recorded at push time is restored.
	/// </summary>
	private void PopNavigationFlow(NavigationDelegates a_Delegate, bool a_hideBottomButtons = true)
	{
		if (a_Delegate == m_Navigation[m_Navigation.Count-1]) // Delegate is the back top delegate
		{
			if (m_IsMainDeck && a_hideBottomButtons && m_Navigation.Count == 1)
			{
				AnimateOutBackButton();
			}
			else if (m_IsTitle && a_hideBottomButtons && m_Navigation.Count == 1)
			{
				AnimateOutBackButton();
				ShowNoOfferOrHomeButton();
			}
			else
			{
				ShowBackButton(a_Delegate.ShowingBack);
				ShowHomeButton(a_Delegate.ShowingHome);
			}
		}
		m_Navigation.Remove(a_Delegate);
	}

	public void NavigateBack()
	{
		OnBackButton();
	}

    public void OnBackButton()
    {
		if (m_Navigation.Count > 0)
		{
			// OnBack is an interesting beast, if there are more than 1 delegates registered only the front one will get called, even if multiple layers back.
			// This could allow a screen to remain open even if the HudController thinks it has moved deeper into the flow! Be Careful!
			NavigationDelegates del = m_Navigation[m_Navigation.Count-1];
			// The callbacks are copied before the pop, because PopNavigationFlow removes the
			// entry.
			OnBackButtonPressedDelegate onBackButton = del.OnBack;
			CanUseBackDelegate canUseBack = del.CanUseBack;
			
			bool useBack = true;
			if (canUseBack != null)
			{
				useBack = canUseBack();
			}
			
			if (useBack)
			{
				OnFlowReturnDelegate onReturn = null;
				// The return callback belongs to the entry below the popped one. It is read before
				// the pop, so it is still taken from the stack as it was when back was pressed.
				if (m_Navigation.Count > 1)
				{
					NavigationDelegates previousDel = m_Navigation[m_Navigation.Count-2];
					onReturn = previousDel.OnReturn;
				}
				
				// The pop comes first, then the popped entry's OnBack, then the entry below gets
				// OnReturn with the popped owner. A callback that pushes a new flow therefore sees
				// the stack without the popped entry.
				PopNavigationFlow(del);
				
				if (onBackButton != null)
				{
					onBackButton();
				}
				if (onReturn != null)
				{
					onReturn(del.Owner);
				}
			}
		}
    }

	/// <summary>
	/// Stops with one entry left, so the bottom flow's OnBack never runs. If a pass does not shrink
	/// the stack, for example because CanUseBack returned false, the loop breaks instead of
	/// spinning forever.
	/// </summary>
	public void NavigateBackUntilEmpty()
	{
		while (m_Navigation.Count > 1)
		{
			int count = m_Navigation.Count;
			NavigateBack();
			if (m_Navigation.Count >= count)
			{
				break;
			}
		}
	}

	/// <summary>
	/// On the main deck this loads the star map without raising the event. Elsewhere, subscribers
	/// to m_OnHomeButtonPressed are notified before the main deck loads.
	/// </summary>
	public void OnHomeButton()
	{
		if (m_IsMainDeck)
        {
            LevelLoader.Instance.LoadLevel(GlobalRules.STAR_MAP, true, true);
        }else {
			// Notify interested parties				
			if(m_OnHomeButtonPressed!=null)
            {
               m_OnHomeButtonPressed();
			}
            LevelLoader.Instance.LoadLevel(GlobalRules.MAIN_DECK, true, true);
		}
	}

	/// <summary>
	/// Only works while a TurnManager exists. It creates a new confirmation prompt from
	/// GlobalRules' template, wired to confirm or cancel. It also switches the bottom-right slot
	/// from home to the leave-map button.
	/// </summary>
	public void OnLeaveMapButton()
	{
		if (TurnManager.sm_Instance!=null)
		{
			GameObject m_promptUI = (GameObject)(UnityEngine.Object.Instantiate(GlobalRules.Instance().m_ConfirmUI.gameObject)) as GameObject;
			ConfirmationUI.ConfirmOptions m_ConfirmOps = new UI.Confirmation.ConfirmationUI.ConfirmOptions( string.Empty ) ;
			m_ConfirmOps.OnSuccess += this.OnLeaveMapConfirm;
			m_ConfirmOps.OnFail += this.OnLeaveMapCancel;
			m_ConfirmOps.Prompt = m_LeaveMapMessage.Text;
			m_promptUI.GetComponent<ConfirmationUI>().Show( m_ConfirmOps, true, false, false );
			ShowLeaveMapButton();
		}
	}
	/// <summary>
	/// Closes the options panel if one exists, then ends the battle through GiveUp with the
	/// leave-map reason.
	/// </summary>
	public void OnLeaveMapConfirm()
	{
		if (OptionsUI.Instance!=null)
			OptionsUI.Instance.Hide(false, true);		
		TurnManager.sm_Instance.GiveUp(BattleLeaveReason.GIVEUP_LEAVEMAP);
	}
	public void OnLeaveMapCancel()
	{
		ShowLeaveMapButton();
	}

	/**
	 * @desc Handles a call from the UI to show the store
	 * @string a_name is the name of the store category, item, or offer to show
	 */
	public void OnStoreButton(string a_name = null)
	{
		// Opens the store with the home button shown. The final true is ShowStore's category flag,
		// as in the ShowStore overload.
		StartCoroutine(m_StoreUI.ShowStore(a_name, true, true));
	}

	/**
	 * @desc Handles a call from an external source to show the store
	 * @string a_name is the name of the store category, item, or offer to show
	 */
	public void ShowStore(string a_name, bool a_showHomeButton = true, StoreUI.OnHideDelegate a_OnHide = null, bool a_isCategory = true)
	{
		// Works as a toggle. A hidden store is opened, and its OnHide is replaced by a_OnHide,
		// which drops earlier handlers. A visible store that is not in the middle of being shown
		// is closed instead.
		if ( m_StoreUI.Hidden )
		{
			StartCoroutine(m_StoreUI.ShowStore(a_name, a_showHomeButton, a_isCategory));
			
			// Register this callback for when the store calls back on instances where an external entity wants
			// to do something when the store goes away, like hide the map
			m_StoreUI.OnHide = a_OnHide;
		}
		else if ( !m_StoreUI.IsBeingShown )
		{
			m_StoreUI.HideStore();
		}
	}
	
	/**
	 * @desc Handles a call from an external source to hide the store
	 */
	public void HideStore()
	{
		if (!m_StoreUI.Hidden)
		{
			m_StoreUI.HideStore();
		}
	}

	public void RemoveStoreHideDelegate(StoreUI.OnHideDelegate a_OnHide)
	{
		m_StoreUI.OnHide -= a_OnHide;
	}
	
	/// <summary>
	/// Looks for an options panel already spawned under the spawn point. Returns null when the
	/// spawn point is unset or nothing has been spawned yet.
	/// </summary>
	private OptionsUI GetInstancedOptionsUI()
	{
		OptionsUI optionsUI = null;
		if(m_OptionsSpawnPoint != null)
		{
			optionsUI = m_OptionsSpawnPoint.GetComponentInChildren<OptionsUI>();
		}
		return optionsUI;
	}
	
	private OptionsUI MakeInstanceOptionsUI()
	{
		OptionsUI optionsUI = null;
		if(m_OptionsSpawnPoint != null)
		{
			GameObject optionsUiInstance = null;
			// The options prefab is fetched through AssetCacher by its TID. A null result is
			// logged, and no panel is made.
			GameObject optionsUIResource = AssetCacher.Instance().CacheAsset(OPTIONS_TID, AssetCacher.ItemType.GUI, AssetCacher.FlushMethod.Remove);
			
			if (optionsUIResource != null)
			{
				optionsUiInstance = (GameObject)Instantiate(optionsUIResource);
			}
			else
			{
				Platform.Logging.Logger.LogError("HudController", "OptionsUIPrefab not found");
			}
			
			if(optionsUiInstance != null)
			{
				// The instance is parented first, then its scale is reset to one and its local
				// position to zero, so it sits exactly on the spawn point.
				optionsUiInstance.transform.SetParent(m_OptionsSpawnPoint.transform);
				optionsUiInstance.transform.localScale = Vector3.one;
				
				// No secondary DeckScene- set Local position to zero
				optionsUiInstance.transform.localPosition = Vector2.zero;
				
				optionsUI = optionsUiInstance.GetComponent<OptionsUI>();
				
				if(optionsUI != null)
				{
	                optionsUI.Init();
				}
			}
		}
		return optionsUI;
	}

	/// <summary>
	/// Ignored while the pause button is hidden. Otherwise it pauses any running TurnManager and
	/// reuses or creates the options panel. The panel's Show gets true only off the title screen
	/// and outside a battle.
	/// </summary>
	public void OnPauseButton()
	{
		if (m_PauseButton == null || !m_PauseButton.activeInHierarchy)
			return;
		
		if (TurnManager.sm_Instance != null)
		{
			TurnManager.sm_Instance.Pause = true;
		}
		
		OptionsUI optionsUI = GetInstancedOptionsUI();
        if(optionsUI == null)
        {
            optionsUI = MakeInstanceOptionsUI();
        }

        if(optionsUI != null)
		{
			optionsUI.Show(!m_IsTitle && (TurnManager.sm_Instance == null));
		}
	}

    // I can't find a way to get TurnManager to unpause properly, so here's a brute force way
    public void ForceUnpause()
    {
        // Closes an existing options panel directly with Hide(true, true). It does nothing if none
        // has been spawned.
        OptionsUI optionsUI = GetInstancedOptionsUI();
        if(optionsUI != null)
        {
            // Came from Hit and running, don't need to respawn player
            optionsUI.Hide(true,true);
        }
    }

    /*
     * At this moment (2/18/2016) we have the ability to disable individual buttons.
     * This might be a little lean, because it makes the caller have to keep track of which
     * button does what.
     */
    public void DisableButtons ( bool a_back, bool a_home, bool a_options )
    {
        // The back flag also covers the store button, because the two share the same slot and
        // ShowBackButton shows one or the other.
        if ( a_back )
        {
            m_BackButton.interactable = false;
            m_StoreButton.interactable = false;
        }
        if ( a_home )
        {
            m_HomeButton.interactable = false;
        }
        if ( a_options )
        {
            // The options button is the first Button found under the pause button's first child,
            // so that child must exist.
            Button tempButton = GameObjectTools.GetComponentInChildren<Button>(m_PauseButton.transform.GetChild(0));
			
			if (tempButton != null)
			{
				tempButton.interactable = false;
			}
        }
    }

    public void EnableButtons ( bool a_back, bool a_home, bool a_options )
    {
        if ( a_back )
        {
            m_BackButton.interactable = true;
            m_StoreButton.interactable = true;
        }
        if ( a_home )
        {
            m_HomeButton.interactable = true;
        }
        if ( a_options )
        {
            Button tempButton = GameObjectTools.GetComponentInChildren<Button>(m_PauseButton.transform.GetChild(0));
			
			if (tempButton != null)
			{
				tempButton.interactable = true;
			}
        }
    }

    /// <summary>
    /// Only the text changes; m_previousPlayerLevel is not updated here, so the next UpdateUI
    /// overwrites this text only when the player level changes.
    /// </summary>
    public void SetPlayerLevelText(string a_text)
    {
        if (m_PlayerLevelText != null)
        {
            m_PlayerLevelText.text = a_text;
        }
    }

	public void ShowTop(bool a_show)
	{
		m_Top.SetActive(a_show);
	}
	
	public void ShowBottom(bool a_show)
	{
		m_Bottom.SetActive(a_show);
	}

	public void ShowLevel(bool a_show)
	{
		m_LevelDisplay.SetActive(a_show);
	}

	public void ShowPauseButton(bool a_show)
	{
		m_PauseButton.SetActive(a_show);
	}

	public bool IsPauseButtonShown()
	{
		if (m_PauseButton != null
		    && m_PauseButton.activeInHierarchy
		    && m_PauseButton.activeSelf) {
			return true;
		}

		return false;
	}

	public void ShowCSRButton(bool a_show)
	{
		if (m_CSRParent != null)
		{
			m_CSRParent.SetActive(a_show);
		}
	}

	/// <summary>
	/// Hides the CSR parent, waits one second, then applies a_show. When showing, the object is
	/// turned off and back on once more, which runs its OnDisable and OnEnable again.
	/// </summary>
	public IEnumerator DelayShowCSRButton(bool a_show)
	{
		if (m_CSRParent != null)
		{
			m_CSRParent.SetActive(false);
		}
		yield return new WaitForSeconds(1f); 
		
		if (m_CSRParent != null)
		{
			m_CSRParent.SetActive(a_show);
			if (a_show)
			{
				m_CSRParent.gameObject.SetActive(!a_show);
				m_CSRParent.gameObject.SetActive(a_show);
			}
		}
	}

	/// <summary>
	/// Back and store share one slot: showing back hides store, and hiding back shows store.
	/// ShowStoreButton is the mirror image.
	/// </summary>
	public void ShowBackButton(bool a_show)
	{
		m_BackButtonAnchor.SetActive(a_show);
		m_StoreButtonAnchor.SetActive(!a_show);
	}

	public void ShowHomeButton(bool a_show)
	{
		m_HomeButtonAnchor.SetActive(a_show);
	}
	
	/// <summary>
	/// Home and leave-map share the bottom-right slot. This clears the slot, and ShowLeaveMapButton
	/// fills it with leave-map.
	/// </summary>
	public void HideRightBottomButton()
	{
		m_HomeButtonAnchor.SetActive(false);
		m_LeaveMapButtonAnchor.SetActive(false);
	}
	
	public void ShowLeaveMapButton()
	{
		m_HomeButtonAnchor.SetActive(false);
		m_LeaveMapButtonAnchor.SetActive(true);
	}
	
	public void ShowStoreButton(bool a_show)
	{
		m_StoreButtonAnchor.SetActive(a_show);
		m_BackButtonAnchor.SetActive(!a_show);
	}
	
	public void ShowNoStoreOrBackButton()
	{
		m_StoreButtonAnchor.SetActive(false);
		m_BackButtonAnchor.SetActive(false);
	}
	public void ShowNoOfferOrHomeButton()
	{
		m_HomeButtonAnchor.SetActive(false);
	}
	
	/// <summary>
	/// Only buttons whose anchors are visible get their enabled flag changed, so hidden buttons
	/// keep their old state. The pause button is deactivated entirely rather than disabled.
	/// </summary>
	public void EnableHudButtons(bool a_enable)
	{
		if (m_HomeButtonAnchor.gameObject.activeInHierarchy)
		{
			m_HomeButton.enabled = a_enable;
		}
		if (m_LeaveMapButtonAnchor.activeInHierarchy)
		{
			m_LeaveMapButton.enabled = a_enable;
		}
		if (m_BackButtonAnchor.activeInHierarchy)
		{
			m_BackButton.enabled = a_enable;
		}
		if (m_StoreButtonAnchor.activeInHierarchy)
		{
			m_StoreButton.enabled = a_enable;
		}

		m_PauseButton.SetActive(a_enable);
	}

	private UIManager GetInstancedUIManager()
	{
		UIManager uiManager = null;
		if(m_UIBarSpawnPoint != null)
		{
			uiManager = GameObjectTools.GetComponentInChildren<UIManager>(m_UIBarSpawnPoint);
		}
		return uiManager;
	}
	
	private UIManager MakeInstanceUIManager()
	{
		UIManager uiManager = null;
		if(m_UIBarSpawnPoint != null)
		{
			GameObject uiManagerInstance = null;
			// Setting the local position before parenting puts the instance at the world origin.
			// SetParent with worldPositionStays false then keeps those local values, so it ends up
			// at the spawn point's origin.
			GameObject uiManagerResource = AssetCacher.Instance().CacheAsset(UIBAR_TID, AssetCacher.ItemType.GUI, AssetCacher.FlushMethod.Remove);
			
			if (uiManagerResource != null)
			{
				uiManagerInstance = (GameObject)Instantiate(uiManagerResource);
			}
			else
			{
				Platform.Logging.Logger.LogError("HudController", "UIManagerPrefab not found");
			}
			
			if(uiManagerInstance != null)
			{
				uiManagerInstance.transform.localScale = Vector3.one;
				
				// No secondary DeckScene- set Local position to zero
				uiManagerInstance.transform.localPosition = Vector2.zero;
				uiManagerInstance.transform.SetParent(m_UIBarSpawnPoint.transform, false);
				
				uiManager = uiManagerInstance.GetComponent<UIManager>();
			}
		}
		return uiManager;
	}
	
	/// <summary>
	/// Returns the existing UI bar under its spawn point, creating it on first use. It returns null
	/// only when there is no spawn point or the asset could not be made.
	/// </summary>
	public UIManager GetUIBar()
	{
		UIManager uiManager = GetInstancedUIManager();
		
		if(uiManager == null)
		{
			uiManager = MakeInstanceUIManager();
		}
		
		return uiManager;
	}
	
	/// <summary>
	/// Reads TurnManager.sm_Instance without a null check, so a TurnManager must exist. The banner
	/// and treasure widget stay hidden during a battle, while the UI bar follows a_show directly.
	/// </summary>
	public void ShowEncounterMapBanner(bool a_show, EncounterMap.Map a_encounterMap)
	{
		m_EncounterMapBanner.gameObject.SetActive(a_show && !TurnManager.sm_Instance.IsInBattle());
		
		UIManager uiManager = GetUIBar();
		if(uiManager != null)
		{
			uiManager.gameObject.SetActive(a_show);
		}
		
		m_TreasureWidget.gameObject.SetActive(a_show && !TurnManager.sm_Instance.IsInBattle());
		
		if (a_show && a_encounterMap != null)
		{
			UpdateEncounterMapBanner(a_encounterMap);
		}
	}
	
	public void UpdateEncounterMapBanner(EncounterMap.Map a_encounterMap)
	{
		m_EncounterMapBanner.UpdateUI(a_encounterMap);
	}
	
	public TreasureWidgetUI GetTreasureWidget()
	{
		return m_TreasureWidget;
	}

	public void OnUpdateTreasureWidget()
	{
		m_TreasureWidget.Update();
	}
	
	public void TreasureWidgetActivateAndUpdate()
	{
		// Activates the widget if needed before refreshing it, so the refresh runs on a visible
		// widget.
		if(!m_TreasureWidget.gameObject.activeSelf)
			m_TreasureWidget.gameObject.SetActive(true);

		m_TreasureWidget.Update();
	}
	
	public void SetBattleSceneUIItemsActive(bool a_active)
	{
		m_TreasureWidget.gameObject.SetActive(a_active);

		UIManager uiManager = GetUIBar();
		if(uiManager != null)
		{
			uiManager.gameObject.SetActive(a_active);
		}
	}

	void Update()
	{
		// Escape acts as the back button only while the back button is visible and interactable,
		// so DisableButtons also blocks the key.
		if (IsBackButtonAvailable() && Input.GetKeyDown(KeyCode.Escape))
		{
			OnBackButton();
		}
	}

	public bool IsBackButtonAvailable()
	{
		if ( m_BackButtonAnchor != null
		    && m_BackButton != null )
		{
			return ( m_BackButtonAnchor.activeInHierarchy
			         && m_BackButton.interactable );
		}
		return false;

	}

	public void EnableCloakStationUIItems( bool a_val )
	{
		m_TreasureWidget.gameObject.SetActive( a_val );
		m_EncounterMapBanner.gameObject.SetActive( a_val );

		UIManager uiManager = GetUIBar();
		if( uiManager != null )
		{
			uiManager.gameObject.SetActive( a_val );
		}
	}

	public void ShowTreasureWidget( bool a_val )
	{
		m_TreasureWidget.gameObject.SetActive( a_val);
	}
	
    /// <summary>
    /// Besides the flag, this swaps the home button's sprite to match, which changes what
    /// PopNavigationFlow and OnHomeButton do.
    /// </summary>
    public void SetMainDeck(bool a_val)
    {
        m_IsMainDeck = a_val;
		m_homeImage.sprite = !m_IsMainDeck ? m_homeSprite : m_starmapSprite;
    }
	
	public void SetTitle(bool a_val)
	{
		m_IsTitle = a_val;
	}
	
	public bool IsNavigationFlowActive()
	{
		return m_Navigation.Count > 0;
	}

	public RescueObjectiveUI GetRescueObjectiveUI()
	{
		UIManager uiManager = GetUIBar();
		if (uiManager == null)
		{
			return null;
		}
		return uiManager.GetRescueObjectiveUI();
	}
	
	/// <summary>
	/// Plays the Outro trigger and hides the button after the length of the current clip on layer
	/// 0. A length of zero hides it at once. Invoke finds HomeOutroComplete by name.
	/// </summary>
	private void AnimateOutHomeButton()
	{
		m_HomeButtonAnimator.SetTrigger("Outro");
		float animTime = GameObjectTools.GetAnimationTime(m_HomeButtonAnimator, 0);
		if (animTime > 0f)
		{
			Invoke("HomeOutroComplete", animTime);
		}
		else
		{
			ShowNoOfferOrHomeButton();
		}
	}
    
	private void HomeOutroComplete()
	{
		ShowNoOfferOrHomeButton();
	}
	
	/// <summary>
	/// Same as AnimateOutHomeButton, but for the back button. It ends with both the back and store
	/// anchors hidden, leaving the shared slot empty.
	/// </summary>
	private void AnimateOutBackButton()
	{
		m_BackButtonAnimator.SetTrigger("Outro");
		float animTime = GameObjectTools.GetAnimationTime(m_BackButtonAnimator, 0);
		if (animTime > 0f)
		{
			Invoke("BackOutroComplete", animTime);
		}
		else
		{
			ShowNoStoreOrBackButton();
		}
	}
	private void BackOutroComplete()
	{
		ShowNoStoreOrBackButton();
	}

	public void ShowFuel(bool a_show)
	{
		if (m_FuelBarUI != null)
		{
			m_FuelBarUI.gameObject.SetActive(a_show);
		}
	}

}
