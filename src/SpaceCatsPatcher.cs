/*
 * Patching screen built on UIPatching: it mirrors progress into sliders and labels, shows error
 * prompts with OK or confirm/cancel buttons, and gates login behind a privacy-policy opt-in.
 * WaitForLogin drives the flow: it shows the policy when the region needs opt-in and an update is
 * required, yields until Accept clears m_AwaitingPrivacyPolicy, subscribes to LoginManager failure
 * events, waits for HasLoggedIn, then runs the base coroutine. Prompt setup writes flags such as
 * m_ExitOnOKPress, m_openStoreOnOK and m_SetCellPatchingOnOk that the button handlers read later,
 * so a prompt must be set up before its buttons act. Consent to mobile-data patching persists in
 * PlayerPrefs and is read in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Platform.Communication;
using BriroNo.Kingdom;

// Our very own mostly custom patcher. UI updates nicely.
public class SpaceCatsPatcher : UIPatching
{
    /// <summary>
    /// PlayerPrefs key holding mobile-data patching consent; any nonzero value means allowed, and a
    /// missing key reads as 0, meaning not allowed.
    /// </summary>
    private const string CELL_PATCH_PREF = "CATS-CellPatchingOK";

    [SerializeField]
    [Tooltip("The label control that will display the looping text while patching.")]
    private Text m_loopingTextLabel;

    public override bool LoopingTextEnabled
    {
        get
        {
            // Looping text counts as enabled only when the base class enables it and a label is
            // assigned to show it.
            return base.LoopingTextEnabled && m_loopingTextLabel != null;
        }
    }

    [Tooltip("The progress bar control for showing total patching progress.")]
    [SerializeField]
    private Slider m_totalProgressBar;

    [Tooltip("The progress bar control for showing file patching progress.")]
    [SerializeField]
    private Slider m_fileProgressBar;

    [SerializeField]
    [Tooltip("Current file being patch.")]
    private Text m_patchText;

    [Tooltip("Confirm button for errors.")]
    [SerializeField]
    private Button m_ConfirmButton;

    [Tooltip("Confirm text for errors.")]
    [SerializeField]
    private Text m_ConfirmText;

    [Tooltip("Cancel button for errors.")]
    [SerializeField]
    private Button m_CancelButton;

    [SerializeField]
    [Tooltip("Cancel text for errors.")]
    private Text m_CancelText;

    [SerializeField]
    [Tooltip("OK button for errors.")]
    private Button m_OkButton;

    [Tooltip("OK text for errors.")]
    [SerializeField]
    private Text m_OkText;

    [SerializeField]
    [Tooltip("Error text for errors.")]
    private Text m_ErrorText;

    [Tooltip("Patching state Text.")]
    [SerializeField]
    private Text m_PatchingStateText;

    /// <summary>
    /// Localized sources copied into the prompt Text controls when a prompt or login failure is
    /// shown.
    /// </summary>
    public LocalizationText m_ConfirmLocalizedText;
    public LocalizationText m_CancelLocalizedText;
    public LocalizationText m_OkLocalizedText;
    public LocalizationText m_YesLocalizedText;
    public LocalizationText m_NoLocalizedText;
    public LocalizationText m_BannedDeviceText;
    public LocalizationText m_InvalidTokenText;
    public LocalizationText m_clientOutOfDateText;
    public LocalizationText m_dataOutOfDateText;
    public LocalizationText m_InvalidCIDText;
    public LocalizationText m_UnknownErrorText;
    public LocalizationText m_OnDisabledText;

    /// <summary>
    /// When true, OK quits (or opens support first) instead of resuming patching;
    /// EnableErrorElements resets it to false.
    /// </summary>
    private bool m_ExitOnOKPress = false;
    /// <summary>
    /// Set only after WaitForLogin subscribes, so OnDestroy removes handlers only when they were
    /// actually added.
    /// </summary>
    private bool m_RegisteredLoginCallbacks = false;
    /// <summary>
    /// When true, confirming or pressing OK stores mobile-data consent in memory and in
    /// PlayerPrefs.
    /// </summary>
    private bool m_SetCellPatchingOnOk = false;

    /// <summary>
    /// Set by login-failure handlers so OK files a support ticket and quits when it closes;
    /// EnableErrorElements does not clear it, so once set it stays set for later prompts.
    /// </summary>
    private bool m_LaunchCSPageOnExit = false;

    /// <summary>
    /// True while the privacy policy panel waits for an answer; WaitForLogin yields every frame
    /// until it turns false.
    /// </summary>
    private bool m_AwaitingPrivacyPolicy = false;

    /// <summary>
    /// When true, OK calls AssetFactoryPatcher.QuitForUpdate before the exit-or-resume step.
    /// </summary>
    private bool m_openStoreOnOK = false;

    /// <summary>
    /// Static, so the ban stays readable by other code after this patcher object is destroyed.
    /// </summary>
    public static bool sm_userBannedInSplash = false;

    /// <summary>
    /// Root of the privacy policy panel; ShowPrivacyPolicy and HidePrivacyPolicy toggle it.
    /// </summary>
    [SerializeField]
    private GameObject m_PrivacyPolicyAnchor;
    [SerializeField]
    private Text m_PrivacyPolicyTitle;
    [SerializeField]
    private LocalizedHyperlinkText m_PrivacyPolicyBody;
    [SerializeField]
    private Text m_PrivacyPolicyRead;
    [SerializeField]
    private Text m_PrivacyPolicyAccept;
    [SerializeField]
    private Text m_PrivacyPolicyExit;

    /// <summary>
    /// Localized sources for the privacy policy panel texts.
    /// </summary>
    public LocalizationText m_PrivacyPolicyTitleText;
    public LocalizationText m_PrivacyPolicyBodyText;
    public LocalizationText m_PrivacyPolicyAcceptText;
    public LocalizationText m_PrivacyPolicyExitText;
    public LocalizationText m_PrivacyPolicyReadText;

    public void Awake()
    {
        // A first run has no stored key, so mobile-data patching starts as not allowed.
        m_mobileDownloadAllowed = PlayerPrefs.GetInt(CELL_PATCH_PREF) != 0;

        // Only the two portrait orientations are allowed, and AutoRotation lets the device turn
        // between just those.
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = true;
        Screen.autorotateToLandscapeLeft = false;
        Screen.autorotateToLandscapeRight = false;
        Screen.orientation = ScreenOrientation.AutoRotation;

        Application.backgroundLoadingPriority = ThreadPriority.High;
    }

    protected override void OnGameInitialize()
    {
        // AssetFactory's Start runs before the base class initialization runs.
        AssetFactory.Instance().Start();

        base.OnGameInitialize();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Skipped when WaitForLogin never reached subscription or when no LoginManager instance
        // exists any more.
        if(m_RegisteredLoginCallbacks && Platform.Utility.MonoSingleton<LoginManager>.Instance != null)
        {
            Platform.Utility.MonoSingleton<LoginManager>.Instance.OnDeviceBanned -= this.OnDeviceBanned;
            Platform.Utility.MonoSingleton<LoginManager>.Instance.OnInvalidToken -= OnInvalidToken;
            Platform.Utility.MonoSingleton<LoginManager>.Instance.OnClientOutOfDate -= OnClientOutOfDate;
            Platform.Utility.MonoSingleton<LoginManager>.Instance.OnDataOutOfDate -= OnDataOutOfDate;
            Platform.Utility.MonoSingleton<LoginManager>.Instance.OnInvalidCID -= OnInvalidCID;
            Platform.Utility.MonoSingleton<LoginManager>.Instance.OnNetworkUnavailable -= OnNetworkUnavailable;
            Platform.Utility.MonoSingleton<LoginManager>.Instance.OnUnknownError -= OnUnknownError;
            Platform.Utility.MonoSingleton<LoginManager>.Instance.OnDisabled -= OnDisabled;
        }
    }

    protected override IEnumerator WaitForLogin()
    {
        Platform.Logging.Logger.LogStatus("SpaceCatsPatcher", "Checking privacy policy");
        // Reset first so the wait loop below passes straight through when no policy panel gets
        // shown.
        m_AwaitingPrivacyPolicy = false;

        bool updateRequired = false;
        //Check if we have already accepted Privacy Policy and If the hash has changed
        PrivacyPolicy.HasOptedIn(out updateRequired);

        //check privacy policy stuff here if required update is true and region requires opt-in show it.
        //Determined by PrivacyPolicyDir & hash.
        string region = Platform.OS.GetCountryCodeFromSettings();
        int optInAge = 0;
        // The region code is looked up in the map of regions that need opt-in; a missing region
        // means no opt-in is required.
        bool isOptInCountry = PrivacyPolicy.Instance().GetRequiredRegionsInfo().TryGetValue(region, out optInAge);

        Platform.Logging.Logger.LogStatus("SpaceCatsPatcher", 
            string.Format("region = {0} isOptInCountry = {1} updateRequired = {2}", region, isOptInCountry, updateRequired));

        // Both must hold: a region in the map whose policy is already accepted and unchanged skips
        // the panel.
        if(isOptInCountry && updateRequired == true)
        {
            Platform.Logging.Logger.LogStatus("SpaceCatsPatcher", "Showing Privacy Policy");
            ShowPrivacyPolicy();           
        }
        else
        {
            Platform.Logging.Logger.LogStatus("SpaceCatsPatcher", "no update required for privacy policy");
        }
        
        Platform.Logging.Logger.LogStatus("SpaceCatsPatcher", "Awaiting Privacy Policy Acceptance");
        // Only OnPrivacyPolicyAcceptClicked clears this flag; the Exit button quits the
        // application instead.
        while (m_AwaitingPrivacyPolicy)
        {
            yield return null;
        }

        Platform.Logging.Logger.LogStatus("SpaceCatsPatcher", "Hiding privacy policy");
        // Runs even when the panel was never shown, restoring the looping label and the status
        // text either way.
        HidePrivacyPolicy();


        // Both managers are created if needed before handlers are attached to LoginManager events.
        Platform.Utility.MonoSingleton<LoginManager>.Instance.VerifyCreate();
        Platform.Utility.MonoSingleton<MarketingManager>.Instance.VerifyCreate();

        Platform.Utility.MonoSingleton<LoginManager>.Instance.OnDeviceBanned += this.OnDeviceBanned;
        Platform.Utility.MonoSingleton<LoginManager>.Instance.OnInvalidToken += OnInvalidToken;
        Platform.Utility.MonoSingleton<LoginManager>.Instance.OnClientOutOfDate += OnClientOutOfDate;
        Platform.Utility.MonoSingleton<LoginManager>.Instance.OnDataOutOfDate += OnDataOutOfDate;
        Platform.Utility.MonoSingleton<LoginManager>.Instance.OnInvalidCID += OnInvalidCID;
        Platform.Utility.MonoSingleton<LoginManager>.Instance.OnNetworkUnavailable += OnNetworkUnavailable;
        Platform.Utility.MonoSingleton<LoginManager>.Instance.OnUnknownError += OnUnknownError;
        Platform.Utility.MonoSingleton<LoginManager>.Instance.OnDisabled += OnDisabled;
        // Marks the subscriptions so OnDestroy knows to remove them.
        m_RegisteredLoginCallbacks = true;

        // Polls each frame; a failure event met meanwhile shows its prompt while this loop keeps
        // waiting.
        while (Platform.Utility.MonoSingleton<LoginManager>.Instance.HasLoggedIn == false)
        {
            yield return null;
        }

        // Steps the base coroutine by hand and yields each value it yields, so base login work
        // continues inside this same coroutine.
        IEnumerator yield = base.WaitForLogin();
        while (yield.MoveNext())
        {
            yield return yield.Current;
        }

        yield break;
    }


    /// <summary>
    /// Besides the base behavior, both sliders are shown or hidden, each only when assigned.
    /// </summary>
    protected override void EnableProgressUI(bool a_enabled)
    {
        base.EnableProgressUI(a_enabled);
        if (m_totalProgressBar != null)
        {
            m_totalProgressBar.gameObject.SetActive(a_enabled);
        }
        if (m_fileProgressBar != null)
        {
            m_fileProgressBar.gameObject.SetActive(a_enabled);
        }
    }

    /// <summary>
    /// Copies total and per-file progress into the sliders and the current file name into its label
    /// on each update.
    /// </summary>
    protected override void OnValuesUpdated()
    {
        base.OnValuesUpdated();
        if (m_totalProgressBar != null)
        {
            m_totalProgressBar.value = TotalProgressPercent;
        }
        if (m_fileProgressBar != null)
        {
            m_fileProgressBar.value = FileProgress;
        }
        if (m_patchText != null)
        {
            m_patchText.text = PatchingFile;
        }
    }

    protected override void UpdateLoopingText(string a_text)
    {
        base.UpdateLoopingText(a_text);
        // A null text leaves the previous label text in place rather than clearing it.
        if (m_loopingTextLabel != null && a_text != null)
        {
            m_loopingTextLabel.text = a_text;
        }
    }

    protected override void DisplayMessagePrompt(UIPatching.MessagePromptType a_promptType)
    {
        // Order matters: EnableErrorElements may auto-confirm a mobile-data prompt and return
        // early, and then ConfirmButtonPressed re-enables the patching elements hidden here.
        DisablePatchingElements();
        SetErrorTextForPrompt(a_promptType);
        EnableErrorElements(a_promptType);
    }

    protected override void UpdateStatus(LocalizationText a_status)
    {
        // A null status clears the label by writing an empty string.
        if (a_status == null)
        {
            UpdateStatus(string.Empty);
        }
        else
        {
            UpdateStatus(a_status.Text);
        }
    }

    protected void UpdateStatus(string a_status)
    {
        // A null string is ignored and leaves the current status text.
        if (m_PatchingStateText != null && a_status != null)
        {
            m_PatchingStateText.text = a_status;
        }
    }

    /// <summary>
    /// Exit path used by the privacy policy panel's Exit button.
    /// </summary>
    protected void OnQuitApplication()
    {
        Application.Quit();
    }

    /// <summary>
    /// Unlike EnableProgressUI these calls have no null checks, so all three controls must be
    /// assigned.
    /// </summary>
    private void DisablePatchingElements()
    {
        m_loopingTextLabel.gameObject.SetActive(false);
        m_totalProgressBar.gameObject.SetActive(false);
        m_fileProgressBar.gameObject.SetActive(false);
    }

    private void EnablePatchingElements()
    {
        m_loopingTextLabel.gameObject.SetActive(true);
        m_totalProgressBar.gameObject.SetActive(true);
        m_fileProgressBar.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides every prompt control, the message text included.
    /// </summary>
    private void DisableErrorElements()
    {
        m_ConfirmButton.gameObject.SetActive(false);
        m_ConfirmText.gameObject.SetActive(false);
        m_CancelButton.gameObject.SetActive(false);
        m_CancelText.gameObject.SetActive(false);
        m_OkButton.gameObject.SetActive(false);
        m_OkText.gameObject.SetActive(false);
        m_ErrorText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Chooses which buttons a prompt shows and which flags OK or Confirm will act on; the three
    /// flags are reset first so no earlier prompt's behavior carries over.
    /// </summary>
    private void EnableErrorElements(UIPatching.MessagePromptType a_promptType)
    {
        bool confirmEnable = false;
        bool okEnable = false;
        bool yesnoEnable = false;

        m_ExitOnOKPress = false;
        // defaults of button-press behaviors

        m_openStoreOnOK = false;
        m_SetCellPatchingOnOk = false;

        // Set up buttons for acknowledgement (ok) vs. selected action (ok or cancel)
        switch (a_promptType)
        {
            //
            // User action required with only one action to take, ok.
            case UIPatching.MessagePromptType.RESTART_REQUIRED:
                {
                    // Restart Required, Ok Only
                    okEnable = true;
                    // OK-only prompt whose OK quits the application.
                    m_ExitOnOKPress = true;
                    break;
                }
            case UIPatching.MessagePromptType.GAME_UPDATE_REQUIRED:
                {
                    // Game Update Required, Ok Only
                    okEnable = true;
                    // OK opens the store via QuitForUpdate; because m_ExitOnOKPress stays false
                    // here, OkButtonPressed then resumes patching.
                    m_openStoreOnOK = true;
                    break;
                }

            //
            // User action required with two possible actions to take, ok/cancel
            case UIPatching.MessagePromptType.FAILED_TO_VERIFY:
                {
                    // Retriable errors show Confirm and Cancel; Confirm resumes patching and
                    // Cancel quits.
                    confirmEnable = true;
                    break;
                }
            case UIPatching.MessagePromptType.CRC_MISMATCH:
                {
                    confirmEnable = true;
                    break;
                }
            case UIPatching.MessagePromptType.TIMED_OUT:
                {
                    confirmEnable = true;
                    break;
                }
            case UIPatching.MessagePromptType.WWW_ERROR:
                {
                    confirmEnable = true;
                    break;
                }
            case UIPatching.MessagePromptType.DATA_ERROR:
                {
                    confirmEnable = true;
                    break;
                }
            case UIPatching.MessagePromptType.REACHABILITY_NO_CONNECTION:
                {
                    confirmEnable = true;
                    break;
                }
            case UIPatching.MessagePromptType.REACHABILITY_LIMITED:
                {
                    confirmEnable = true;
                    break;
                }

            case UIPatching.MessagePromptType.REACHABILITY_MOBILE_FULL:
                {
                    // With consent already stored, the prompt is confirmed at once and no buttons
                    // are shown.
                    if (m_mobileDownloadAllowed)
                    {
                        // go ahead and initiate the download, assume user has change preferences/options
                        ConfirmButtonPressed();
                        return;
                    }

                    yesnoEnable = true;
                    // Confirm here is labeled Yes and records consent before resuming.
                    m_SetCellPatchingOnOk = true;
                    break;
                }

            case UIPatching.MessagePromptType.FILE_NOT_FOUND:
                {
                    confirmEnable = true;
                    break;
                }

            case UIPatching.MessagePromptType.NOT_ENOUGH_DISK_SPACE:
                {
                    okEnable = true;
                    m_ExitOnOKPress = true;                    
                    break;
                }
        }

        // Any prompt type not listed in the switch leaves all buttons hidden and shows only the
        // message.
        if (confirmEnable | yesnoEnable)
        {
            m_ConfirmButton.gameObject.SetActive(true);
            m_ConfirmText.gameObject.SetActive(true);
            m_CancelButton.gameObject.SetActive(true);
            m_CancelText.gameObject.SetActive(true);

            if (yesnoEnable)
            {
                // The mobile-data prompt shows Yes/No; every other two-button prompt shows
                // Confirm/Cancel.
                m_ConfirmText.text = m_YesLocalizedText.Text;
                m_CancelText.text = m_NoLocalizedText.Text;
            }
            else
            {
                m_ConfirmText.text = m_ConfirmLocalizedText.Text;
                m_CancelText.text = m_CancelLocalizedText.Text;
            }
        }

        if (okEnable)
        {
            m_OkButton.gameObject.SetActive(true);
            m_OkText.gameObject.SetActive(true);
            m_OkText.text = m_OkLocalizedText.Text;
        }

        // Reached by every prompt except the auto-confirmed mobile-data case.
        m_ErrorText.gameObject.SetActive(true);
    }

    public void ConfirmButtonPressed()
    {
        Platform.Logging.Logger.LogStatus("Patcher", "ConfirmButtonPressed");

        // Consent is written to PlayerPrefs and saved at once, so later runs skip the mobile-data
        // prompt.
        if (m_SetCellPatchingOnOk)
        {
            m_mobileDownloadAllowed = true;
            PlayerPrefs.SetInt(CELL_PATCH_PREF, 1);
            PlayerPrefs.Save();
        }
        OnMessagePromptConfirm();
        DisableErrorElements();
        // Swaps the prompt controls back out for the progress controls after the base confirm
        // runs.
        EnablePatchingElements();
    }

    /// <summary>
    /// Cancel always quits the application, whatever prompt is shown.
    /// </summary>
    public void CancelButtonPressed()
    {
        Platform.Logging.Logger.LogStatus("Patcher", "CancelButtonPressed");
        // assume quit
        Application.Quit();
    }

    /// <summary>
    /// Runs consent, then store, then exit-or-resume in that order; for example OnClientOutOfDate
    /// sets store and exit, so OK calls QuitForUpdate and then Application.Quit, unless
    /// m_LaunchCSPageOnExit is set, in which case a support ticket opens first.
    /// </summary>
    public void OkButtonPressed()
    {
        Platform.Logging.Logger.LogStatus("Patcher", "OkButtonPressed");

        if (m_SetCellPatchingOnOk)
        {
            m_mobileDownloadAllowed = true;
            PlayerPrefs.SetInt(CELL_PATCH_PREF, 1);
            PlayerPrefs.Save();
        }

        // open the store if desired. 
        if (m_openStoreOnOK)
        {
            AssetFactoryPatcher.QuitForUpdate();
        }

        // if launching the support page, quit once it closes
        if (!m_ExitOnOKPress)
        {
            OnMessagePromptConfirm();
            DisableErrorElements();
            EnablePatchingElements();
        }
        else if (m_LaunchCSPageOnExit)
        {
            // The close handler is attached before the ticket is created so closing the support
            // view quits; if no ticket is queued the app quits at once.
            Platform.Utility.MonoSingleton<KICustomerSupport>.Instance.OnClose += QuitOnClose;
            bool queued = Platform.Utility.MonoSingleton<KICustomerSupport>.Instance.CreateSupportTicket();
            if (!queued)
            {
                Application.Quit();
            }
        }
        else
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// The bool argument is ignored; any close quits.
    /// </summary>
    private void QuitOnClose(bool a_val)
    {
        Application.Quit();
    }

    private void SetErrorTextForPrompt(UIPatching.MessagePromptType a_promptType)
    {
        // The prompt's localized text is formatted with the SupportTicketURL value read from
        // ClientConfig.
        UIPatching.MessagePromptData data = GetMessagePrompt(a_promptType);
        L10N.MadlibBlock madlib = new L10N.MadlibBlock();
        madlib.AddArg("SupportTicketURL", ClientConfig.Instance().Get<string>("SupportTicketURL"));
        m_ErrorText.text = data.Text.GetStringWithFormat(madlib);
    }

    private void OnInvalidToken()
    {
        // The flags are set after EnableErrorElements because that call resets m_ExitOnOKPress; OK
        // then files a support ticket and quits.
        EnableErrorElements(MessagePromptType.RESTART_REQUIRED);
        if (m_ErrorText != null && m_InvalidTokenText != null)
        {
            m_ErrorText.text = m_InvalidTokenText.Text;
        }
        m_ExitOnOKPress = true;
        m_LaunchCSPageOnExit = true;
    }

    /// <summary>
    /// Handler for LoginManager's network-unavailable event; it shows no prompt and returns false.
    /// </summary>
    private bool OnNetworkUnavailable()
    {
        return false;
    }

    private void OnInvalidCID()
    {
        // Same pattern as OnInvalidToken with the invalid-CID message.
        EnableErrorElements(MessagePromptType.RESTART_REQUIRED);
        if (m_ErrorText != null && m_InvalidCIDText != null)
        {
            m_ErrorText.text = m_InvalidCIDText.Text;
        }
        m_ExitOnOKPress = true;
        m_LaunchCSPageOnExit = true;
    }

    private void OnUnknownError()
    {
        // Same pattern with the unknown-error message.
        EnableErrorElements(MessagePromptType.RESTART_REQUIRED);
        if (m_ErrorText != null && m_UnknownErrorText != null)
        {
            m_ErrorText.text = m_UnknownErrorText.Text;
        }
        m_ExitOnOKPress = true;
        m_LaunchCSPageOnExit = true;
    }

    private void OnDisabled()
    {
        // Same pattern with the disabled message.
        EnableErrorElements(MessagePromptType.RESTART_REQUIRED);
        if (m_ErrorText != null && m_OnDisabledText != null)
        {
            m_ErrorText.text = m_OnDisabledText.Text;
        }
        m_ExitOnOKPress = true;
        m_LaunchCSPageOnExit = true;
    }

    private void OnDeviceBanned()
    {
        // Same restart-and-support pattern, and it also raises both static ban flags for later
        // screens.
        EnableErrorElements(MessagePromptType.RESTART_REQUIRED);
        if (m_ErrorText != null && m_BannedDeviceText != null)
        {
            m_ErrorText.text = m_BannedDeviceText.Text;
        }
        m_ExitOnOKPress = true;
        m_LaunchCSPageOnExit = true;
        TitleScreenUI.sm_userBannedInSplash = true;
        sm_userBannedInSplash = true;
    }

    private void OnClientOutOfDate()
    {
        // Flags are set after EnableErrorElements so OK opens the store and then quits rather than
        // resuming.
        EnableErrorElements(MessagePromptType.GAME_UPDATE_REQUIRED);
        if (m_ErrorText != null && m_clientOutOfDateText != null)
        {
            m_ErrorText.text = m_clientOutOfDateText.Text;
        }
        m_openStoreOnOK = true;
        m_ExitOnOKPress = true;
    }

    private void OnDataOutOfDate()
    {
        // EnableErrorElements with GAME_UPDATE_REQUIRED already sets m_openStoreOnOK, so OK here
        // also opens the store before quitting.
        EnableErrorElements(MessagePromptType.GAME_UPDATE_REQUIRED);
        if (m_ErrorText != null && m_dataOutOfDateText != null)
        {
            m_ErrorText.text = m_dataOutOfDateText.Text;
        }

        m_ExitOnOKPress = true;
    }

    public void OnPrivacyPolicyReadClicked()
    {
        // Opens the policy URL externally; the panel stays up and the wait continues.
        string url = PrivacyPolicy.GetPrivacyPolicyURL();
        Application.OpenURL(url);
    }

    public void OnPrivacyPolicyAcceptClicked()
    { 
        //accept & continue
        PrivacyPolicy.OptIn();
        // Opt-in is saved to PlayerPrefs at once; clearing the flag below releases the
        // WaitForLogin loop on its next frame.
        PlayerPrefs.Save();

        m_AwaitingPrivacyPolicy = false;
        PrivacyPolicyOptedIn = true;
    }

    public void OnPrivacyPolicyExitClicked()
    {
        //exit the game
        OnQuitApplication();
    }

    protected override void ShowPrivacyPolicy()
    {
        // Set before the panel is filled so the WaitForLogin loop that follows blocks until
        // Accept.
        m_AwaitingPrivacyPolicy = true;

        m_PrivacyPolicyTitle.text = m_PrivacyPolicyTitleText.Text;
        // The body's localized text gets its URL argument, and RefreshText rebuilds the shown
        // hyperlink text.
        m_PrivacyPolicyBody.m_text = m_PrivacyPolicyBodyText;

        string p = PrivacyPolicy.GetPrivacyPolicyURL();

        L10N.MadlibBlock madLibs = new L10N.MadlibBlock();
        madLibs.AddArg("URL", p);

        m_PrivacyPolicyBody.m_madLibs = madLibs;
        m_PrivacyPolicyBody.RefreshText();

        m_PrivacyPolicyRead.text = m_PrivacyPolicyReadText.Text;
        m_PrivacyPolicyAccept.text = m_PrivacyPolicyAcceptText.Text;
        m_PrivacyPolicyExit.text = m_PrivacyPolicyExitText.Text;

        m_PrivacyPolicyAnchor.SetActive(true);

        //DisablePatchingElements
        m_loopingTextLabel.gameObject.SetActive(false);
        // Only the looping label and status text are hidden here; HidePrivacyPolicy shows them
        // again.
        m_PatchingStateText.gameObject.SetActive(false);
    }

    private void HidePrivacyPolicy()
    {
        // Reverses ShowPrivacyPolicy and is safe to call when the panel was never shown.
        m_PrivacyPolicyAnchor.SetActive(false);
        m_loopingTextLabel.gameObject.SetActive(true);
        m_PatchingStateText.gameObject.SetActive(true);
    }
}
