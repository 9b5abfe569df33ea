/*
 * Drives a login/logout panel with three layouts and a loading layout: a login prompt, a
 * just-logged-in confirmation and a logout offer. A single action button is routed to
 * caller-supplied delegates. Awake publishes the static Instance and pauses the mailbox auto
 * scanner, keeping its earlier pause state so OnDestroy can put it back. Callers call Init first
 * to supply the delegates and the first-login flag, then Show with a status, which picks the
 * layout, stores the hide callback and animates the window in. Hide runs that callback, removes
 * the window from the HUD navigation flow and animates out, and OnHideComplete destroys the
 * object.
 */
using Platform;
using Platform.Utility;
using System;
using System.Collections;
using UI;
using UI.Window;
using UnityEngine;
using UnityEngine.UI;


public class LoginWindowInfoUI : BaseWindow
{
    public delegate void OnLogoutDelegate();

    public delegate void OnLoginDelegate();

    public delegate void OnHideDelegate();

    [SerializeField]
    private Text m_name;

    [SerializeField]
    private Image m_picture;

    [SerializeField]
    private Sprite m_facebookIcon;

    [SerializeField]
    private Image m_icon;

    [SerializeField]
    private Text m_buttonText;

    [SerializeField]
    private Text m_loggedOutText;

    [SerializeField]
    private Button m_button;

    [SerializeField]
    private Text m_gemsText;

    [SerializeField]
    private GameObject m_closeButton;

    [SerializeField]
    private GameObject m_loadingIcon;

    [SerializeField]
    private LocalizationText m_firstTimeLoginText;

    [SerializeField]
    private LocalizationText m_hasLoggedInLoginText;

    [SerializeField]
    private LocalizationText m_loginButtonText;

    [SerializeField]
    private LocalizationText m_logoutButtonText;

    [SerializeField]
    private LocalizationText m_okButtonText;

    [SerializeField]
    private LocalizationText m_successfulLoginGemsText;

    [SerializeField]
    private GameObject m_beforeLoginAnchor;

    [SerializeField]
    private GameObject m_afterLoginAnchor;

    private OnLogoutDelegate m_onLogoutDelegate;

    private OnLoginDelegate m_onLoginDelegate;

    private OnHideDelegate m_onHideDelegate;

    /// <summary>
    /// Set only by Init, so Init must run before Show. It picks the login prompt text and whether
    /// the gems text appears after logging in.
    /// </summary>
    private bool m_firstLogin;

    /// <summary>
    /// Decides what OnActionButton does. Show sets it, and each Update* method overwrites it, so
    /// calling an Update* method directly also changes what the button does.
    /// </summary>
    private StatusInfo m_statusInfo;

    /// <summary>
    /// The scanner's pause state from before this window paused it; OnDestroy restores it.
    /// </summary>
    private bool m_mailboxAutoScannerPaused;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy.
    /// </summary>
    public static LoginWindowInfoUI Instance;

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
        // Read before pausing, so a scanner that was already paused stays paused after the window
        // is destroyed.
        m_mailboxAutoScannerPaused = MonoSingleton<MailboxAutoScanner>.Instance.Paused;
        MonoSingleton<MailboxAutoScanner>.Instance.Paused = true;
    }

    public void OnDestroy()
    {
        Instance = null;
        // The singleton may be null at destroy time, in which case there is nothing to restore.
        if (MonoSingleton<MailboxAutoScanner>.Instance != null)
        {
            MonoSingleton<MailboxAutoScanner>.Instance.Paused = m_mailboxAutoScannerPaused;
        }
    }

    public void Init(OnLogoutDelegate a_logoutDelegate, OnLoginDelegate a_loginDelegate, bool a_firstLogin)
    {
        m_onLogoutDelegate = a_logoutDelegate;
        m_onLoginDelegate = a_loginDelegate;
        m_firstLogin = a_firstLogin;
    }

    public void SetName(string a_name)
    {
        // A null or empty name leaves the current text and enabled state untouched.
        if (!string.IsNullOrEmpty(a_name) && m_name != null)
        {
            m_name.text = a_name;
            m_name.enabled = true;
        }
    }

    public void SetPicture(Texture2D a_texture)
    {
        if (a_texture != null)
        {
            // Builds a sprite over the whole texture with its pivot at the bottom-left corner; a
            // 128x64 texture gives Rect(0, 0, 128, 64). A null texture leaves the picture as it
            // was.
            m_picture.sprite = Sprite.Create(a_texture, new Rect(0f, 0f, a_texture.width, a_texture.height), new Vector2(0f, 0f));
            m_picture.enabled = true;
        }
    }

    public void OnActionButton()
    {
        // The coroutine briefly blocks the button so the action cannot fire again at once.
        StartCoroutine(DisableButton());
        switch (m_statusInfo)
        {
            case StatusInfo.Login:
                if (m_onLoginDelegate != null)
                {
                    m_onLoginDelegate();
                }
                break;
            // In the confirmation layout the button only closes the window.
            case StatusInfo.LoggedIn:
                Hide();
                break;
            case StatusInfo.Logout:
                if (m_onLogoutDelegate != null)
                {
                    m_onLogoutDelegate();
                }
                break;
        }
    }

    private IEnumerator DisableButton()
    {
        // Waits one frame before turning interactivity off, then turns it back on one second
        // later. The null check covers the button being destroyed during the wait.
        yield return null;
        m_button.interactable = false;
        yield return new WaitForSeconds(1f);
        if (m_button != null)
        {
            m_button.interactable = true;
        }
    }

    public void SetFacebookIcon()
    {
        m_icon.sprite = m_facebookIcon;
    }

    public void Show(StatusInfo a_info, OnHideDelegate a_callback = null)
    {
        m_statusInfo = a_info;
        base.gameObject.SetActive(value: true);
        switch (a_info)
        {
            case StatusInfo.Login:
                UpdateLogin(m_firstLogin);
                break;
            case StatusInfo.Logout:
                UpdateLoggingOut();
                break;
            case StatusInfo.LoggedIn:
                UpdateJustLoggedIn(m_firstLogin);
                break;
        }
        // Replaces any earlier hide callback; passing null clears it.
        m_onHideDelegate = a_callback;
        ForceScrollRectsToTop();
        AnimateShow(a_immediately: false);
    }

    public void UpdateLogin(bool a_firstLogin)
    {
        m_gemsText.enabled = false;
        m_loggedOutText.enabled = true;
        // Uses the first-time text when a_firstLogin is true, otherwise the returning-player text.
        m_loggedOutText.text = !a_firstLogin ? m_hasLoggedInLoginText.Text : m_firstTimeLoginText.Text;
        m_picture.enabled = false;
        m_name.enabled = false;
        m_loadingIcon.SetActive(value: false);
        m_beforeLoginAnchor.SetActive(value: true);
        m_afterLoginAnchor.SetActive(value: false);
        m_button.gameObject.SetActive(value: true);
        m_closeButton.SetActive(value: true);
        m_buttonText.text = m_loginButtonText.Text;
        m_statusInfo = StatusInfo.Login;
    }

    /// <summary>
    /// Hides every control, including the action and close buttons, and leaves m_statusInfo
    /// unchanged. A later Update* call is needed to make the window usable again.
    /// </summary>
    public void SetLoadingIcon()
    {
        m_gemsText.enabled = false;
        m_loggedOutText.enabled = false;
        m_picture.enabled = false;
        m_name.enabled = false;
        m_loadingIcon.SetActive(value: true);
        m_beforeLoginAnchor.SetActive(value: false);
        m_afterLoginAnchor.SetActive(value: false);
        m_button.gameObject.SetActive(value: false);
        m_closeButton.SetActive(value: false);
    }

    public void UpdateJustLoggedIn(bool a_firstLogin)
    {
        // The gems text is shown only after a first login.
        m_gemsText.enabled = a_firstLogin;
        m_loggedOutText.enabled = false;
        m_picture.enabled = true;
        m_name.enabled = true;
        m_button.gameObject.SetActive(value: true);
        m_buttonText.text = m_okButtonText.Text;
        m_loadingIcon.SetActive(value: false);
        m_closeButton.SetActive(value: true);
        m_beforeLoginAnchor.SetActive(value: false);
        m_afterLoginAnchor.SetActive(value: true);
        m_statusInfo = StatusInfo.LoggedIn;
    }

    /// <summary>
    /// The logout layout reuses the after-login anchor, picture and name, and differs mainly in the
    /// button label and status.
    /// </summary>
    public void UpdateLoggingOut()
    {
        m_gemsText.enabled = false;
        m_loggedOutText.enabled = false;
        m_picture.enabled = true;
        m_name.enabled = true;
        m_button.gameObject.SetActive(value: true);
        m_loadingIcon.SetActive(value: false);
        m_closeButton.SetActive(value: true);
        m_beforeLoginAnchor.SetActive(value: false);
        m_afterLoginAnchor.SetActive(value: true);
        m_buttonText.text = m_logoutButtonText.Text;
        m_statusInfo = StatusInfo.Logout;
    }

    public void OnBackButton()
    {
        Hide();
    }

    public void SetButtonInteractable(bool a_interact)
    {
        m_button.interactable = a_interact;
    }

    /// <summary>
    /// The button is disabled first so no click lands during the hide animation. The hide callback
    /// is invoked on each call to Hide.
    /// </summary>
    public void Hide(bool a_immediately = false)
    {
        if (m_button != null)
        {
            m_button.interactable = false;
        }
        if (m_onHideDelegate != null)
        {
            m_onHideDelegate();
        }
        if (HudController.instance != null)
        {
            HudController.instance.RemoveNavigationFlow(this, true);
        }
        AnimateHide(a_immediately);
    }

    public override void OnHideComplete()
    {
        // Destroying the object triggers OnDestroy, which clears Instance and restores the
        // scanner.
        UnityEngine.Object.Destroy(base.gameObject);
    }

    public void Update()
    {
        // Escape closes the window, like the back button, on any frame while the object is active.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Hide();
        }
    }
}
