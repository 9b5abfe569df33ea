/*
 * Drives the client's login lifecycle as a singleton. Start reads first-run state and the saved
 * provider, subscribes to KIWWW and Reachability events, and opens LoginClient, whose results
 * arrive at OnLoginCallback. That callback may force a fresh relogin; otherwise it starts a
 * coroutine that routes failures to error handlers or records the PID, starts marketing, mailbox,
 * friends and analytics setup, and waits for StartPersistLogin before setting up persistence. Some
 * error handlers always show a notification window after invoking their delegate, while others
 * show one only when no delegate is assigned.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;
using Analytics;
using UIUtils = Platform.Utility.UIUtils;
using Logger = Platform.Logging.Logger;
using PingService = Platform.Utility.PingService;
using MonoSingleton = Platform.Utility.MonoSingleton<LoginManager>;

public class LoginManager : MonoSingleton
{
	#region Delegates, statuses and enums
	public delegate void OnLoginStatusUpdateDelegate(UpdateStep a_updateStep);

    public OnLoginStatusUpdateDelegate OnStatusUpdate { get; set; }

    public delegate void OnLoginManagerInvalidToken();
    public delegate void OnLoginManagerDeviceBanned();
    public delegate void OnLoginManagerClientOutOfDate();
    public delegate void OnLoginManagerDataOutOfDate();
    public delegate void OnLoginManagerInvalidCID();
    /// <summary>
    /// The bool result decides the login coroutine's path: true ends it, while false lets it fall
    /// through to the failure log and the rest of the login path.
    /// </summary>
    public delegate bool OnLoginManagerNetworkUnavailable();
    public delegate void OnLoginManagerUnknownError();
    public delegate void OnLoginManagerDisabled();
    public delegate void ServerConnectionCallback(PingService a_ping, ReachabilityStatus a_status);

    public OnLoginManagerInvalidToken OnInvalidToken { get; set; }
    public OnLoginManagerDeviceBanned OnDeviceBanned { get; set; }
    public OnLoginManagerClientOutOfDate OnClientOutOfDate { get; set; }
    public OnLoginManagerDataOutOfDate OnDataOutOfDate { get; set; }
    public OnLoginManagerInvalidCID OnInvalidCID { get; set; }
    public OnLoginManagerNetworkUnavailable OnNetworkUnavailable { get; set; }
    public OnLoginManagerUnknownError OnUnknownError { get; set; }
    public OnLoginManagerDisabled OnDisabled { get; set; }
    #endregion Delegates, statuses and enums

	#region Singleton
	protected override bool DestroyGameObjectOnQuit	{
		get {
			return true;
		}
	}

	public void Start()
	{
		string currentAppVersion = ClientConfig.Instance().Get<string>("AppVersion");
		// This flag is computed once here from the configured AppVersion, then read and cleared by
		// OnLoginCallback.
		m_firstLoginAfterFreshInstall = FirstRun.GetLaunchType(currentAppVersion) == FirstRun.FirstRunType.FirstLaunchAfterInstall;
		Logger.LogStatus("LoginManager", "First run after fresh install: " + m_firstLoginAfterFreshInstall);
		
		gameObject.name = "LoginManager";

		InvalidTokenState = false;
		// Every subscription made here is removed in OnDestroy, so any new handler added here
		// needs its matching removal there.
		KIWWW.InvalidTokenEvent += OnInvalidTokenFcn;
		KIWWW.DeviceBannedEvent += OnDeviceBannedFcn;
		KIWWW.ClientOutOfDateEvent += OnClientOutOfDateEvent;
		KIWWW.DataOutOfDateEvent += OnDataOutOfDateEvent;
		Reachability.StatusChanged += OnNetworkStatusChanged;
		
		CurrentPID = GlobalMethods.GetPID();
		
		try
		{
			// The "Social" preference holds the provider's enum name. A missing key yields an
			// empty string, which Enum.Parse rejects, so SavedAuthenticator becomes null; an
			// unknown name gives the same result.
			SavedAuthenticator = (AuthenProvider) Enum.Parse(typeof(AuthenProvider), UnityEngine.PlayerPrefs.GetString("Social", string.Empty));
		}
		catch (Exception)
		{
			SavedAuthenticator = null;
		}
		
		LoginClient client = LoginClient.Instance();
		// Subscribing before Open means a result reported while Open is still running still
		// reaches OnLoginCallback.
		client.OnLogin += OnLoginCallback;
		client.Open(true);
	}

	protected override void OnDestroy()
	{
		// HasInstance is checked so Instance() is only called when a client already exists.
		if (LoginClient.HasInstance)
		{
			LoginClient.Instance().OnLogin -= OnLoginCallback;
		}
		
		Logger.LogStatus("LoginManager", "Removing invalid token callback");
		KIWWW.InvalidTokenEvent -= OnInvalidTokenFcn;
		KIWWW.DeviceBannedEvent -= OnDeviceBannedFcn;
		KIWWW.ClientOutOfDateEvent -= OnClientOutOfDateEvent;
		KIWWW.DataOutOfDateEvent -= OnDataOutOfDateEvent;
		Reachability.StatusChanged -= OnNetworkStatusChanged;
		
		base.OnDestroy();
	}

	private void OnFlushComplete()
	{
		Logger.LogStatus("LoginManager", "Flush complete");
	}
	#endregion Singleton

	#region Login/Logout
	/// <summary>
	///     Logs the user out of the game without invalidating the token,
	///     so the token can be used to log back in as if the user had never left.
	/// </summary>
	public void LogoutNoUnsubscribed()
	{
		Logout(false);
	}

	public void Logout(bool a_useUnsubscribed)
	{
		LoginClient.Instance().Logoff(a_useUnsubscribed, false, false);
		HasLoggedIn = false;
		PersitLoggedIn = false;
	}

	/// <summary>
	/// Runs for each LoginClient result. A successful AP_ANON login that is the first since a fresh
	/// install is relogged with both flags true, and OverridePersistenceOnLogin is set for the
	/// later persistence setup. This happens only when the local user is found and says this is not
	/// their first login, and the monetization data is found and says the user is unpaid. If either
	/// lookup is null, the normal path runs. The callback for that relogin proceeds normally,
	/// because m_firstLoginAfterFreshInstall has already been cleared.
	/// </summary>
	private void OnLoginCallback(LoginDetails a_details)
	{
		if (a_details == null)
		{
			Logger.LogCritical("LoginManager", "OnLoginCallback called however null object given in parameters");
			return;
		}
		
		Platform.Utility.MonetizationData user = Platform.Utility.MonetizationData.GetFromCID(GlobalMethods.GetCID());
		// These strings are log placeholders only, used when the monetization or local-user lookup
		// returns null.
		string paidValue = "data missing";
		if (user != null)
		{
			bool paidUser = user.PaidUser;
			paidValue = paidUser.ToString();
		}
		
		KIWrapLocalUser usr = UnityEngine.Social.localUser as KIWrapLocalUser;
		string firstLoginValue = "Failed to find LocalUser";
		if (usr != null)
		{
			firstLoginValue = usr.FirstLogin.ToString();
		}
		
		AuthenProvider authProvider = a_details.Provider;
		Logger.LogStatus("LoginManager", "Login info> FirstRunAfterFreshInstall: " + m_firstLoginAfterFreshInstall + "   Provider: " + authProvider + "   PaidUser: " + paidValue + "   FirstLogin: " + firstLoginValue);
		
		if (a_details.Result == LoginResult.LR_SUCCESS && m_firstLoginAfterFreshInstall && authProvider == AuthenProvider.AP_ANON)
		{
			Logger.LogStatus("LoginManager", "First successful login after fresh install detected...");
			
			m_firstLoginAfterFreshInstall = false;

			if (usr != null && !usr.FirstLogin)
			{
				Logger.LogStatus("LoginManager", "Its not the users first login ever...");
				if (user != null && !user.PaidUser)
				{
					Logger.LogStatus("LoginManager", "User is not a paid user, reseting CID...");
					LoginClient.Instance().Login(authProvider, true, true);
					OverridePersistenceOnLogin = true;
					// bail out so we relog, which resets the CID
					return;
				}
			}
		}

		// Only one handling coroutine is pending at a time, so a second result arriving before it
		// resumes is not handled.
		if (m_LoginCallbackCR == null)
			m_LoginCallbackCR = StartCoroutine(OnLoginCallbackCR(a_details));
	}

	IEnumerator OnLoginCallbackCR(LoginDetails a_details)
	{
		// Yields first, so the handle is kept before the field is cleared and no exit leaves it set.
		yield return null;
		m_LoginCallbackCR = null;
		AuthenProvider provider = a_details.Provider;
		Logger.LogStatus("LoginManager", string.Format("OnLoginCallback() invoked. {0} {1} {2}", provider.ToString(), a_details.PendingData, a_details.Result.ToString()));
		
		if (!string.IsNullOrEmpty(a_details.CID) && !string.IsNullOrEmpty(a_details.PID))
		{
			Logger.LogStatus("LoginManager", string.Format("Success in getting a valid CID/PID. {0} {1}", a_details.CID, a_details.PID));
		}
		else
		{
			Logger.LogError("LoginManager", string.Format("Failed to login and invalid CID/PID. result = {0}", a_details.Result));
		}

		// Each listed result calls its handler and ends the coroutine, leaving the PID,
		// HasLoggedIn and persistence untouched. LR_FAIL and LR_INTERNAL_ERROR end it only for
		// AP_FACEBOOK. Otherwise they, LR_NETWORK_UNAVAILABLE with a false handler result, and any
		// unlisted result fall through to the error log and continue the normal path.
		if (a_details.Result != LoginResult.LR_SUCCESS)
		{
			switch (a_details.Result)
			{
				case LoginResult.LR_BANNED: OnDeviceBannedFcn(); yield break;
				case LoginResult.LR_CLIENT_OUT_OF_DATE: OnClientOutOfDateEvent(); yield break;
				case LoginResult.LR_DATA_OUT_OF_DATE: OnDataOutOfDateEvent(); yield break;
				case LoginResult.LR_INVALID_CID: OnInvalidCIDFcn(); yield break;
				case LoginResult.LR_DISABLED: OnDisabledFcn(); yield break;
				case LoginResult.LR_NETWORK_UNAVAILABLE: if (OnNetworkUnavailableFcn()) yield break; break;
				case LoginResult.LR_UNKNOWN_ERROR: OnUnknownErrorFcn(); yield break;
				case LoginResult.LR_FAIL:
				case LoginResult.LR_INTERNAL_ERROR:
				{
					if (provider == AuthenProvider.AP_FACEBOOK)
					{
						// The logout unsubscribes only when the provider before this login was not
						// anonymous; for example, a previous AP_ANON gives Logout(false).
						Logout((LoginClient.Instance().GetPreviousAuthenProvider() == AuthenProvider.AP_ANON) ? false : true);
						yield break;
					}
					break;
				}
			}

			Logger.LogError("LoginManager", string.Format("Failed to login: Result={0}", a_details.Result.ToString()));
		}
		
		// PreviousPID takes the value held before this login, which on the first pass is the one
		// read by GlobalMethods.GetPID in Start.
		PreviousPID = CurrentPID;
		CurrentPID = a_details.PID;
		
		// Marketing, mailbox and analytics setup runs in its own coroutine alongside
		// PersistInitCR; neither waits for the other.
		StartCoroutine(InitMarketingMailboxAnalytics());

	    HasLoggedIn = true;

	    StartCoroutine(PersistInitCR());
    }

	/// <summary>
	/// Spreads setup over frames, with one yield before marketing, before mailbox plus friends, and
	/// before analytics.
	/// </summary>
	IEnumerator InitMarketingMailboxAnalytics()
	{
		yield return null;
		InitializeMarketing();

		yield return null;
		InitializeMailbox();
		FriendManager.Instance.Initialize();

		yield return null;
		
		// Initialize analytics tracking now that login is complete
		SpaceCatsAnalytics analytics = SpaceCatsAnalytics.Instance;
		analytics.OnLogin();
	}

    IEnumerator PersistInitCR()
    {
		// Checks once per frame until StartPersistLogin is set. The flag is never cleared in this
		// class, so later logins pass straight through.
		while (!StartPersistLogin)
		{
			yield return null;
		}

		PersistManager.Instance();
		
        if (OnStatusUpdate != null)
        {
            OnStatusUpdate.Invoke(UpdateStep.PersistInit);
        }

		Logger.LogStatus("LoginManager", string.Format("Initializing PersistClient, cid = {0}, pid = {1}", GlobalMethods.GetCID(), GlobalMethods.GetPID()));

		yield return null;

        LoginClient login = LoginClient.Instance();
        // The override flag used here is the one set by the relogin branch of OnLoginCallback. It
        // is cleared one frame later, so it applies to this setup only.
        PersistManager.Instance().SetupPersistence(login.GetAuthenProvider(), login.GetLoginState(), OverridePersistenceOnLogin);
		
		yield return null;
		OverridePersistenceOnLogin = false;

		Logger.LogStatus("LoginManager", "OnLoginCallback() complete.");
		// PersitLoggedIn turns true only after persistence setup, while HasLoggedIn was already
		// set before this coroutine started waiting.
		PersitLoggedIn = true;

        yield return null;
    }

	#endregion Login/Logout

	#region Moving Pieces

	private void Update()
	{
		// Re-runs the invalid-token handler every frame until the user responds to the window.
		// m_invalidTokenMessageShown stops a second window, but the error log and the
		// OnInvalidToken delegate repeat each frame.
		if ((InvalidTokenState) && (!m_invalidTokenMessageProcessed))
		{
			OnInvalidTokenFcn();
		}
	}

	/// <summary>
	/// While the token is flagged invalid, this returns false and does nothing. Otherwise it asks
	/// PersistClient to flush, reopens LoginClient only for a logged-out non-anonymous provider,
	/// and returns true.
	/// </summary>
	public bool AttemptOnline()
	{
		// We need to figure out what happened before we can allow the user to get back online
		if (InvalidTokenState)
		{
			return false;
		}

		// Alert the PersistClient that we should try to flush our data
		PersistClient.Instance().FlushWeb(null);

		// reconnect the user
		if ((LoginClient.Instance().IsLoggedIn() == false) && (LoginClient.Instance().GetAuthenProvider() != AuthenProvider.AP_ANON))
		{
			LoginClient.Instance().Open(true);
		}

		return true;
	}

	public void PingServer(ServerConnectionCallback a_callback, string a_fromMarker)
	{
		StartCoroutine(PingServerCoroutine(a_callback, a_fromMarker));
	}
	
	/// <summary>
	/// Static and free of instance state. It polls the PingService once per frame until IsDone,
	/// then passes the ping and the Reachability status at that moment to the callback, if one was
	/// given.
	/// </summary>
	private static IEnumerator PingServerCoroutine(ServerConnectionCallback a_callback, string a_fromMarker)
	{
		Logger.LogStatus("LoginManager", "TestServerConnection - " + a_fromMarker);

		PingService ping = new PingService();
		ping.Ping();

		while (!ping.IsDone)
		{
		        yield return null;
		}
		
		Logger.LogStatus("LoginManager", ping + " ; Reachability - " + Reachability.CurrentStatus);

		if (a_callback != null)
		{
			a_callback(ping, Reachability.CurrentStatus);
		}
	}

    #endregion Moving Pieces

	#region Utilities
	/// <summary>
	///     Initializes the mailbox for the current CID and authentication provider.
	/// </summary>
	public void InitializeMailbox()
	{
		Logger.LogStatus("LoginManager", "Initializing Mailbox...");
		
		LoginClient login = LoginClient.Instance();

		if (OnStatusUpdate != null)
		{
			OnStatusUpdate.Invoke(UpdateStep.MailboxInit);
		}
		
		// The stopwatch times only the mailbox Initialize call, which receives the CID and the
		// provider's GetWebName string.
		Stopwatch stopwatch = Stopwatch.StartNew();
		
		string authenProvider = login.GetAuthenProvider().GetWebName();
		Platform.Mailbox.Client.Instance().Initialize(GlobalMethods.GetCID(), authenProvider);
		
		stopwatch.Stop();
		Logger.LogStatus("LoginManager", string.Format("Mailbox initialization complete time {0}ms.", stopwatch.ElapsedMilliseconds));
	}

	/// <summary>
	/// As an iterator, nothing here runs, not even the WalletInit status update, until the caller
	/// enumerates it. Each yielded null is one wait step until Wallet reports IsReady.
	/// </summary>
	public IEnumerable InitializeWallet()
	{
		if (LoginManager.Instance.OnStatusUpdate != null)
		{
			LoginManager.Instance.OnStatusUpdate.Invoke(UpdateStep.WalletInit);
        }

		Logger.LogStatus("LoginManager", "Initializing Wallet...");

		Stopwatch operationTime = Stopwatch.StartNew();
		
		Wallet.Instance().Initialize();
		
	    while (!Wallet.Instance().IsReady)
	    {
	        yield return null;
	    }
		
		operationTime.Stop();
		Logger.LogStatus("LoginManager", string.Format("Wallet.Initialize() time {0}ms", operationTime.ElapsedMilliseconds));
	}

	/// <summary>
	///     Starts mailbox scanning for marketing and initializes the marketing system.
	/// </summary>
	public void InitializeMarketing()
	{
		// Two separate timings are taken: one for starting mailbox scanning and one for
		// MarketingManager.Initialize.
		Stopwatch stopwatch = Stopwatch.StartNew();
		MarketingManager.StartMailboxScanning();
		stopwatch.Stop();
		Logger.LogStatus("LoginManager", string.Format("Marketing.Login() time {0}ms", stopwatch.ElapsedMilliseconds));

		Logger.LogStatus("LoginManager", "Initializing Marketing...");
		stopwatch = Stopwatch.StartNew();
		MarketingManager mm = MarketingManager.Instance;
		mm.Initialize();
		stopwatch.Stop();
		Logger.LogStatus("LoginManager", string.Format("Marketing.Initialize() time {0}ms", stopwatch.ElapsedMilliseconds));
	}
	#endregion Utilities

	#region error checking
	/// <summary>
	/// Set by OnInvalidTokenFcn and never cleared in this class; ResetTokens clears only
	/// m_invalidTokenMessageShown.
	/// </summary>
	public bool InvalidTokenState { get; protected set; }
    
    public bool ClientOutOfDate { get; protected set; }
    
    public bool DataOutOfDate { get; protected set; }
    
    public bool OverridePersistenceOnLogin { get; set; }

	/// <summary>
	/// The first flag prevents duplicate notification windows; the second stops the per-frame retry
	/// in Update once the user has responded.
	/// </summary>
	private bool m_invalidTokenMessageShown;
	private bool m_invalidTokenMessageProcessed;

	private bool m_firstLoginAfterFreshInstall;

    private LocalizationText m_userBanned = new LocalizationText("Login", "Login_Banned");

	private LocalizationText m_userMultipleLogins = new LocalizationText("Login", "UserMultipleLogins");
	private LocalizationText m_clientOutOfDateText = new LocalizationText("Login", "ClientOutOfDate");
	private LocalizationText m_dataOutOfDateText = new LocalizationText("Login", "DataOutOfDate");
	private LocalizationText m_invalidCID = new LocalizationText("Login", "InvalidCID");
	private LocalizationText m_networkUnavailable = new LocalizationText("Login", "NetworkUnavailable");
	private LocalizationText m_unknownError = new LocalizationText("Login", "UnknownError");

	public AuthenProvider? SavedAuthenticator { get; set; }

	/// <summary>
	/// Non-null while an OnLoginCallbackCR is scheduled but has not yet resumed.
	/// </summary>
	private UnityEngine.Coroutine m_LoginCallbackCR;

	/// <summary>
	/// Gate for PersistInitCR. It is not set anywhere in this class, so another component must set
	/// it before persistence setup can proceed.
	/// </summary>
	public bool StartPersistLogin { get; set; }

	#region Public properties
	public string CurrentPID { get; protected set; }
	public string PreviousPID { get; protected set; }
	#endregion Public properties

	#region Login states
	public bool HasLoggedIn { get; protected set; }
	public bool PersitLoggedIn { get; protected set; }
	public bool UserHasBeenBanned { get; protected set; }
	#endregion Login states
	
	#region Login Events
	void OnInvalidTokenFcn()
	{		
		Logger.LogError("LoginManager", "Invalid Token found");

		InvalidTokenState = true;

		if (OnInvalidToken != null)
		{
			OnInvalidToken();
		}

		if (!m_invalidTokenMessageShown)
		{
			m_invalidTokenMessageShown = true;
			
			Logger.LogError("LoginManager", "Invalid Token shown, authen provider: " + LoginClient.Instance().GetAuthenProvider() + ". CID: " + GlobalMethods.GetCID() + ". PID: " + GlobalMethods.GetPID());

			// Both buttons call ProcessInvalidToken, so any response quits the application.
			UIUtils.CreateNotificationWindow(m_userMultipleLogins, ProcessInvalidToken, ProcessInvalidToken, true, true, false);
		}
	}

	public void ProcessInvalidToken()
	{
		Logger.LogError("LoginManager", "Invalid Token processed");

		m_invalidTokenMessageProcessed = true;
		
		// restart the app
		ForceQuitApplication();
	}
	
	void ForceQuitApplication()
	{
		GlobalMethods.QuitApplication(true);
	}

	void SendToStore()
	{
		AssetFactoryPatcher.QuitForUpdate();
	}

	void OpenCustomerSupportPage()
	{
		bool success = KICustomerSupport.Instance.CreateSupportTicket();
		Logger.LogStatus("LoginManager", "Opening Customer support page success = " + success);
	}

	public void ResetTokens()
	{
		if (InvalidTokenState)
		{
			Logger.LogError("LoginManager", "Invalid Token shown reset while invalid token");
		}

		m_invalidTokenMessageShown = false;
	}

	/// <summary>
	/// Has no once-only guard: every banned report calls the delegate and creates a window offering
	/// customer support or quit.
	/// </summary>
	public void OnDeviceBannedFcn()
	{
	    UserHasBeenBanned = true;
		if (OnDeviceBanned != null)
		{
			OnDeviceBanned();
		}
		UIUtils.CreateNotificationWindow(m_userBanned, OpenCustomerSupportPage, ForceQuitApplication, false, true, false);
	}

	void OnClientOutOfDateEvent()
	{
		// ClientOutOfDate and DataOutOfDate act as once-only guards: the first report invokes the
		// delegate and shows a store-or-quit window, and later reports from KIWWW or login results
		// do nothing.
		if (!ClientOutOfDate)
		{
			ClientOutOfDate = true;
			
			if (OnClientOutOfDate != null)
			{
				OnClientOutOfDate();
			}
			
			UIUtils.CreateNotificationWindow(m_clientOutOfDateText, SendToStore, ForceQuitApplication, true, true, false);
		}
	}
	
	void OnDataOutOfDateEvent()
	{
		if (!DataOutOfDate)
		{
			DataOutOfDate = true;
			
			if (OnDataOutOfDate != null)
			{
				OnDataOutOfDate();
			}
			
			UIUtils.CreateNotificationWindow(m_dataOutOfDateText, SendToStore, ForceQuitApplication, true, true, false);
		}
	}


	/// <summary>
	/// This handler and the next three defer entirely to a subscribed delegate; their fallback
	/// window appears only when none is set.
	/// </summary>
	void OnInvalidCIDFcn()
	{
		if (OnInvalidCID != null)
		{
			OnInvalidCID();
		}
		else
		{
			// Notify and Logout for fail safe
			UIUtils.CreateNotificationWindow(m_invalidCID, delegate() { Logout(false); }, null, true, true, false);
		}
	}

	void OnDisabledFcn()
	{
		if (OnDisabled != null)
		{
			OnDisabled();
		}
		else
		{
			// Notify and Logout. We don't want to unsubscribe the player
			UIUtils.CreateNotificationWindow(m_userMultipleLogins, LogoutNoUnsubscribed, null, true, true, false);
		}
	}
	
	bool OnNetworkUnavailableFcn()
	{
		if (OnNetworkUnavailable != null)
		{
			return OnNetworkUnavailable();
		}
		else
		{
			// Notify and offer customer support or quit
			UIUtils.CreateNotificationWindow(m_networkUnavailable, OpenCustomerSupportPage, ForceQuitApplication, false, true, false);
		}

		return false;
	}

	void OnUnknownErrorFcn()
	{
		if (OnUnknownError != null)
		{
			OnUnknownError();
		}
		else
		{
			// Notify
			UIUtils.CreateNotificationWindow(m_unknownError, OpenCustomerSupportPage, ForceQuitApplication, false, true, false);
		}
	}

	void OnNetworkStatusChanged(ReachabilityStatus a_status)
	{
		// Only the two Full statuses count as online, and a flush is requested on each change into
		// either one; OnFlushComplete only logs.
		if (a_status == ReachabilityStatus.Mobile_Full || a_status == ReachabilityStatus.WiFi_Full)
		{
			Logger.LogStatus("LoginManager", "Came back online, attempting to flush data to web");
			PersistClient.Instance().FlushWeb(OnFlushComplete);
		}
	}
	#endregion Login Events

    /// <summary>
    /// Stages reported through OnStatusUpdate; this class raises only PersistInit, MailboxInit and
    /// WalletInit.
    /// </summary>
    public enum UpdateStep
    {
        LoginToServer,
        PersistInit,
        MailboxInit,
        LoadingPersistedData,
        DeserializingPersistData,
        CreatingNewPersistData,
        PersistDataValidate,
        WalletInit,
        MarketingLogin
    }
    #endregion error checking
}
