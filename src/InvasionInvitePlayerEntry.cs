using UnityEngine;
using Platform;

/// <summary>
/// Represents an entry in the "Invite Friend" UI
/// Allows the player to select individual friends to invite
/// </summary>
public class InvasionInvitePlayerEntry : MonoBehaviour {

	public const string SUBSYSTEM = "InvasionInvitePlayerEntry";

	// What we own
    //-------------------------------------------------------
	[SerializeField] private UnityEngine.UI.Image m_userImage;		// Represents the player's facebook picture
    [SerializeField] private LocalizedText m_playerName;            // Name of the player
    [SerializeField] private UnityEngine.UI.Toggle m_playerSelect;	// Selection

	// Items to display when the player has been invited
	[SerializeField] private RectTransform m_pendingParent;

    // Items to display based on the toggle state
    [SerializeField][Header("Toggle States")] 
    private RectTransform m_toggleOnParent;
    [SerializeField] 
    private RectTransform m_toggleOffParent;

    // Status of Online vs. Offline
    [SerializeField][Header("Status")]
    [Tooltip("Object to display when the user is Online")]
    protected GameObject m_statusOnline;
    [SerializeField]
    [Tooltip("Object to display when the user is Offline")]
    protected GameObject m_statusOffline;
    
	// State
	//--------------------------------------------------------
	private InvasionInstance 	m_invasion = null;	// The invasion the player is inviting to
	private KIWrapUser 			m_user = null;		// Underlying friend data

    // Public interface
    //--------------------------------------------------------
	// Returns whether this entry can be invited (isTarget, hasn't been invited yet)
	public bool CanInvite
	{
		get
		{
			if( m_invasion != null && m_user != null && m_user.playerHandle != null && m_user.playerHandle.isValidHandle && !m_invasion.InstanceData.m_inviteData.HasInvitedUser( m_user.playerHandle.handleID ))
			{
				return true;
			}
			return false;
		}
	}
	
	// Returns whether this invasion is already invited
	public bool AlreadyInvited
	{
		get
		{
			if( m_invasion != null && m_user != null && m_user.playerHandle != null && m_user.playerHandle.isValidHandle && m_invasion.InstanceData.m_inviteData.HasInvitedUser( m_user.playerHandle.handleID ))
			{
				return true;
			}
			return false;
		}
	}

    // Returns whether the toggle is set to true
    public bool ToggleOn
    {
        get
        {
            return ( m_playerSelect != null && m_playerSelect.isOn );
        }
    }

    // Initialization
    public void Init( KIWrapUser a_user, InvasionInstance a_invasion  )
	{
		m_invasion = a_invasion;
		m_user = a_user;

		// Refresh the states of UI components
		RefreshInviteStatus();
        RefreshNames();
		RefreshPortrait();
        RefreshStatus();
        RefreshToggleState();
	}

    // Set whether this entry is enabled (ie. will be invited if chosen)
    public void SetToggleEnabled( bool a_enabled )
    {
        if ( m_playerSelect != null )
        {
            m_playerSelect.isOn = a_enabled;
        }
        RefreshToggleState();
    }

    // Refresh functions for various parts of the UI
    //--------------------------------------------------------
    // Refresh the UI based on the current invite status
    private void RefreshInviteStatus()
	{
		bool hasBeenInvited = AlreadyInvited;

		UIUtils.SetActive( m_pendingParent, hasBeenInvited );
		UIUtils.SetActive( m_playerSelect, !hasBeenInvited );
	}

	// Refresh the portrait of the player
	private void RefreshPortrait()
	{
		FriendManager.Instance.RefreshPortrait( m_user, m_userImage );
    }

    // Refresh the names of users
    private void RefreshNames()
    {
        if ( m_user == null )
        {
            return;
        }

        string name = FriendManager.Instance.GetUserName( m_user );

        // Set the madlib arguments for the name, in case its present within the name
        UIUtils.SetMadlibArgs( m_playerName, "NAME", name, true );
    }

    // Refresh the state of status icons (namely whether they're online)
    private void RefreshStatus()
    {
        bool isOnline = false;
        // Check the status of the user
        if ( m_user != null &&
            m_user.playerHandle != null &&
            m_user.playerHandle.isValidHandle )
        {
            UnityEngine.SocialPlatforms.UserState status = m_user.playerHandle.state;
            if ( status == UnityEngine.SocialPlatforms.UserState.Online )
            {
                isOnline = true;
            }
        }

        // Update the views based on status
        if ( m_statusOnline != null )
        {
            m_statusOnline.SetActive( isOnline );
        }
        if ( m_statusOffline != null )
        {
            m_statusOffline.SetActive( !isOnline );
        }
    }

    // Refreshes the state of the toggle on/off UI
    private void RefreshToggleState()
    {
        UIUtils.SetActive( m_toggleOnParent, ToggleOn );
        UIUtils.SetActive( m_toggleOffParent, !ToggleOn );
    }

    // UI Callbacks
    //--------------------------------------------------------
    public System.Action<InvasionInvitePlayerEntry> OnToggleSelected;
    public void HandleToggleButton( bool a_value )
    {
        RefreshToggleState();

        if ( OnToggleSelected != null )
        {
            OnToggleSelected( this );
        }
    }
}
