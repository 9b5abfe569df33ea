/*
 * Runs a cinematic played by an Animator, together with its Next and Skip buttons. Update polls
 * layer 0 every frame. A looping state marks the end of a scene: the buttons appear and Next
 * pulses. Next sets the NextScene bool to move on. Reaching the CinematicOver state marks the
 * cinematic as seen and loads the next level. Tapping the screen shows the buttons again until the
 * cinematic has ended. Skip asks for confirmation, then either ends the cinematic or brings the
 * buttons back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CinematicUI : MonoBehaviour, IPointerDownHandler 
{
    [SerializeField]
    private Animator m_animator;

    [SerializeField]
    private UnityEngine.UI.Button m_nextButton;
    /// <summary>
    /// Taken from the Next button in Start. It may be null, so each use checks it first.
    /// </summary>
    private Animator m_nextButtonAnimator;
    [SerializeField]
    private UnityEngine.UI.Button m_skipButton;
    [SerializeField]
    private LocalizationText m_skipCinematicText;

    [SerializeField]
    private string m_stopSoundsEventName;

    /// <summary>
    /// Update keeps calling LoadCharacterSelect while the animator sits in CinematicOver. This flag
    /// makes sure the load is requested only once.
    /// </summary>
    private bool m_loadingScene;

    /// <summary>
    /// Makes OnSceneOver run once per looping state. It is cleared once NextScene is true, so the
    /// next scene's loop can fire it again.
    /// </summary>
    private bool m_bSceneOverCalled;
    /// <summary>
    /// Only EndCinematic sets this. After that, screen taps no longer show the buttons.
    /// </summary>
    private bool m_cinematicEnded;

    public void Start()
    {
        ShowButtons( false );
        m_nextButtonAnimator = m_nextButton.GetComponent< Animator >();
    }

    public void Update()
    {
        if( !m_bSceneOverCalled 
        &&  IsSceneOver() )
        {
            OnSceneOver();
            m_bSceneOverCalled = true;
        }
        else if( m_bSceneOverCalled
        &&       m_animator.GetBool( "NextScene" ) )
        {
            m_bSceneOverCalled = false;
        }

        if( IsCinematicOver() )
        {
            ShowButtons( false );
            LoadCharacterSelect();
        }
    }

    public void OnPointerDown( PointerEventData eventData )
    {
        if( m_cinematicEnded == false )
        {
            ShowButtons( true );
        }
    }
	
	public void OnNextButton( )
	{
        // AudioManager may not exist. When it does, the stop-sounds event fires before the
        // animator is told to advance.
        if( AudioManager.Instance() != null )
        {
            AudioManager.Instance().FireEvent( m_stopSoundsEventName );
        }
		m_animator.SetBool("NextScene", true);
        if (m_nextButtonAnimator != null) {
            m_nextButtonAnimator.SetBool("Pulse",false);
        }
        ShowButtons( false );
	}
	

    public void OnSkipButton()
    {
        // Skip stays disabled while the prompt is open. On cancel, SetButtonsInteractable turns
        // both buttons back on and shows them.
        m_skipButton.interactable = false;

        // A new confirmation UI is created from the GlobalRules prefab on each press, with its
        // prompt taken from the localized text.
        GameObject go = GameObject.Instantiate( GlobalRules.Instance().m_ConfirmUI.gameObject ) as GameObject;
        var confirmOptions = new UI.Confirmation.ConfirmationUI.ConfirmOptions( string.Empty );
        confirmOptions.Prompt = m_skipCinematicText.Text;
        confirmOptions.OnSuccess = EndCinematic;
        confirmOptions.OnFail = SetButtonsInteractable;
        go.GetComponent<UI.Confirmation.ConfirmationUI>().Show( confirmOptions, false, false, true );
    }

    private bool IsCinematicOver()
    {
        return m_animator.GetCurrentAnimatorStateInfo(0).IsName("CinematicOver");
    }

    private bool IsSceneOver()
    {
        // Any looping state on layer 0 counts as the end of a scene.
        return m_animator.GetCurrentAnimatorStateInfo(0).loop;
    }

    private void OnSceneOver()
    {
        ShowButtons( true );
        if (m_nextButtonAnimator != null) {
            m_nextButtonAnimator.SetBool("Pulse",true);
        }
    }

    private void ShowButtons( bool a_show )
    {
        m_nextButton.gameObject.SetActive( a_show );
        m_skipButton.gameObject.SetActive( a_show );
    }

    private void EndCinematic()
    {
        m_cinematicEnded = true;
        // After this bool is set, the load happens only once the animator reaches CinematicOver.
        m_animator.SetBool( "EndCinematic", true );
        SetButtonsNonInteractable();
        ShowButtons( false );
    }

    private void SetButtonsInteractable()
    {
        m_skipButton.interactable = true;
        m_nextButton.interactable = true;
        ShowButtons( true );
    }

    private void SetButtonsNonInteractable()
    {
        m_skipButton.interactable = false;
        m_nextButton.interactable = false;
        ShowButtons( false );
    }

    private void LoadCharacterSelect()
    {
        if( m_loadingScene == false )
        {
            // The seen flag is set before the try, so it stays set even if the level load throws.
            PersistManager.Instance().GetPlayerData().m_seenCinematic = true;
            try
            {
                PersistManager.PlayerData pData = PersistManager.Instance().GetPlayerData();
                // With no character chosen, the player goes to character select. Otherwise an
                // in-progress encounter is resumed when a map exists and
                // RestartInProgressEncounter returns true. If not, the main deck loads.
                if( pData.m_chosenCharacter == false )
                {
                    LevelLoader.Instance.LoadLevel( GlobalRules.CHARACTER_SELECT, true, true );
                }
                else
                {
                    if( pData.m_pEncounterMap != null && TitleScreenUI.RestartInProgressEncounter() )
                    {
                        m_loadingScene = true;
                        return;
                    }

                    LevelLoader.Instance.LoadLevel( GlobalRules.MAIN_DECK, true, true );
                }
            }
            catch ( System.Exception e )
            {
                Platform.Logging.Logger.LogError( "CinematicUI", "Error loading character select: " + e.ToString() );
            }

            // This is also reached after a logged exception, so a failed load is not tried again.
            m_loadingScene = true;
        }
    }
}
