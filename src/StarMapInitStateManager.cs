/*
 * Runs the one-time sequence shown when the star map opens, as a state machine kept in player
 * data. Init resumes a saved INITIALIZING or STORY_DIALOGS_SHOWING state and resets any other
 * state to INITIALIZING; each SetState call then runs the step for the new state. The sequence
 * goes from the offer check, through an optional wait for interstitials and the loot window, to
 * story dialogs and merchant setup. From there it goes straight to FINISHED, or through the quest
 * UI and the reward dialog before FINISHED. Coroutines and event callbacks advance the steps, and
 * the state is saved only on entering STORY_DIALOGS_SHOWING and FINISHED.
 */
using UnityEngine;
using System.Collections;
using Platform;
using Platform.Logging;
using Platform.Utility;
using Logger = Platform.Logging.Logger;

public class StarMapInitStateManager : MonoBehaviour 
{
    private StarMapInitState m_initState;
    public StarMapInitState InitState{ get{ return m_initState; } }
    
    private StarMapUI m_starMapUI;
    private PersistManager.PlayerData m_playerData;
    
    public void Init(StarMapUI a_starMap)
    {
        m_starMapUI = a_starMap;
        m_playerData = PersistManager.Instance().GetPlayerData();
        // Only these two states carry over between sessions; for example, a saved FINISHED or
        // COMPLETE_MAIN_MISSION restarts the sequence at INITIALIZING.
        if (m_playerData.m_starMapInitState != StarMapInitState.INITIALIZING &&
            m_playerData.m_starMapInitState != StarMapInitState.STORY_DIALOGS_SHOWING) 
        {
            Logger.LogStatus("StarMapInitStateManager", "Init() - State was " + m_playerData.m_starMapInitState + ". Changing to INITIALIZING");
            m_playerData.m_starMapInitState = StarMapInitState.INITIALIZING;
        }
        SetState(m_playerData.m_starMapInitState, true);
    }
    
    private void SetState(StarMapInitState a_state, bool a_update)
    {
        Logger.LogStatus("StarMapInitStateManager", "Updating to init state " + a_state);
        m_initState = a_state;
        if(a_update)
            UpdateState(a_state);
    }
    
    private void UpdateState(StarMapInitState a_state)
    {
        // Switches on the field that SetState has just written, not on the parameter; when called
        // from SetState the two hold the same value.
        switch(m_initState)
        {
            case StarMapInitState.INITIALIZING:
                CheckForDMHIOffers();
                break;
            case StarMapInitState.DMHI_OFFER_SHOWING:
                // Nothing happens here; InterstitialsClosed moves the sequence on.
                break;
            case StarMapInitState.STORY_DIALOGS_SHOWING:
                StartCoroutine(WaitForStoryDialogs());
                InitMerchant();
                // Saving here means a session that stops before FINISHED resumes at the story
                // dialogs instead of repeating the offer check.
                SaveState();
                break;
            case StarMapInitState.COMPLETE_MAIN_MISSION:
                OpenMissionManager();
                break;
            case StarMapInitState.COLLECTING_MISSION_REWARDS:
                // The reward dialog is requested after 0.5 seconds, while WaitForStoryRewards
                // first checks after 0.6 seconds, so the dialog has already been requested when
                // the check for an open loot window begins.
                StartCoroutine(AwardStoryRewards());
                StartCoroutine(WaitForStoryRewards());
                break;
            case StarMapInitState.FINISHED:
                Finished();
                SaveState();
                break;
        }
    }
    
    private void SaveState()
    {
        m_playerData.m_starMapInitState = m_initState;
        PersistManager.Instance().SavePlayerData(false);
    }
    
    private void CheckForDMHIOffers()
    {
        bool showOffers = false;
        // Offers are considered only with a full mobile or WiFi connection.
        if( Reachability.CurrentStatus == ReachabilityStatus.Mobile_Full || Reachability.CurrentStatus == ReachabilityStatus.WiFi_Full)
            showOffers = true;

        // When offers are allowed, PersistManager exists, the merchant has been rescued and the
        // tutorial is finished, the sequence waits in DMHI_OFFER_SHOWING for the interstitial
        // callback.
        if( showOffers && MonoSingleton<PersistManager>.HasInstance && PersistManager.Instance().GetPlayerData().m_merchantRescued && TutorialCheckpoints.IsTutorialFinished() )
        {
            if( MarketingManager.Instance != null )
            {
                // Removing the handler before adding it keeps it from being subscribed twice if
                // this code runs again.
                MarketingManager.Instance.InterstitialWatcherNotification -= InterstitialsClosed;
                MarketingManager.Instance.InterstitialWatcherNotification += InterstitialsClosed;
                MarketingManager.Instance.ProcessAllDMTriggers(null);
                SetState(StarMapInitState.DMHI_OFFER_SHOWING, true);
            }
            else
            {
                SetState(StarMapInitState.STORY_DIALOGS_SHOWING, true);
            }
        }
        else
        {
            // Otherwise the triggers may still be processed, but the sequence moves on without
            // waiting for them.
            if( showOffers && MarketingManager.Instance != null )
            {
                MarketingManager.Instance.ProcessAllDMTriggers(null);
            }
            SetState(StarMapInitState.STORY_DIALOGS_SHOWING, true);
        }
    }
    
    private void InterstitialsClosed()
    {
        if( MarketingManager.Instance != null )
            MarketingManager.Instance.InterstitialWatcherNotification -= InterstitialsClosed;
        StartCoroutine(WaitForDMHILootWindow());
    }

    private void OnDestroy()
    {
        if( MonoSingleton<MarketingManager>.HasInstance )
            MarketingManager.Instance.InterstitialWatcherNotification -= InterstitialsClosed;
    }
    
    private IEnumerator WaitForDMHILootWindow()
    {
        yield return new WaitForSeconds(0.5f);
        // Waits until no loot window exists and the store is closed; checking starts only after a
        // 0.5 second delay.
        while(LootWindowUI.Instance != null || HudController.instance.StoreUI.IsStoreOpen())
        {
            yield return null;
        }
        SetState(StarMapInitState.STORY_DIALOGS_SHOWING, true);
    }
    
    private IEnumerator WaitForStoryDialogs()
    {
        yield return new WaitForSeconds(0.1f);
        
        // A popup whose m_id is 0 does not block; any other active popup keeps the loop waiting
        // one frame at a time.
        while(UIPopupController.m_activeController != null && UIPopupController.m_activeController.GetComponent<UIPopupController>().m_id != 0)
        {
        	yield return null;
        }
        	
		Logger.LogStatus("StarMapInitStateManager", "Starting init(), checking mission status");
		// With no MissionManager, or no completed story missions, the sequence goes straight to
		// FINISHED.
		if(MissionManager.Instance != null)
        {
        	if(MissionManager.Instance.DoesStoryMissionHaveCompleteMissions())
        		SetState(StarMapInitState.COMPLETE_MAIN_MISSION, true);
        	else
        		SetState(StarMapInitState.FINISHED, true);
        } 
        else
        	SetState(StarMapInitState.FINISHED, true);
    }
    
    private void InitMerchant()
    {
        Logger.LogStatus("StarMapInitStateManager", "Initializing MerchantManager");
        if(MerchantManager.Instance != null)
            MerchantManager.Instance.Init();
        else
            Logger.LogError("StarMapInitStateManager", "MerchantManager.Instance is null!");
    }
    
    private void OpenMissionManager()
    {
        MissionNotificationUI.Instance.Hide();
        
        m_starMapUI.OnOpenQuestUI();

        if(QuestUI.Instance != null)
        {
            // The sequence waits in COMPLETE_MAIN_MISSION until QuestUI raises this callback.
            QuestUI.Instance.m_OnStoryMissionComplete += OnStoryMissionComplete;
        }
		EventManager.NotifyEventAll(Events.EVENT_ON_WAIT_TO_COMPLETE_STORY_MISSION, null);
    }
    
    private void OnStoryMissionComplete()
    {
        if (QuestUI.Instance != null)
        {
            QuestUI.Instance.m_OnStoryMissionComplete -= OnStoryMissionComplete;
        }
        SetState(StarMapInitState.COLLECTING_MISSION_REWARDS, true);
    }
    
    private IEnumerator AwardStoryRewards()
    {
        yield return new WaitForSeconds(0.5f);
        RewardManager.Instance().DisplayRewardDialog(RewardWindowClosed, false, Accounting.Ledger.Reason.Reward, null, 0);
    }
    
    private void RewardWindowClosed()
    {
        CurrencyDisplayUI.Instance().ReleaseAllDeltas();   
    }
    
    private IEnumerator WaitForStoryRewards()
    {
        yield return new WaitForSeconds(0.6f);
        while(LootWindowUI.Instance != null)
        {
            yield return null;
        }
        
        SetState(StarMapInitState.FINISHED, true);
    }

    private void Finished()
    { 
        Logger.LogStatus("StarMapInitStateManager", "start face book coroutine" );

        // The login prompt coroutine starts only while the seen flag in player data is unset.
        if( m_playerData != null && !m_playerData.m_seenFacebookPrompt )
        {
            StartCoroutine( ShowFacebookPrompt() );
        }
    }

    private IEnumerator ShowFacebookPrompt()
    {
        // Waits until every popup and the quest UI have closed before prompting.
        while( UIPopupController.m_activeController != null || QuestUI.Instance != null )
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        if( PersistManager.Instance().GetPlayerData().HasCompletedEncounter( 1893495998 ) )
        {
            // Errors are turned off while the prompt connects and turned back on once connecting
            // ends.
            HudController.instance.LoginWindow.ShowError = false;
            HudController.instance.LoginWindow.ShowPromptCompletedMap();
            while( HudController.instance.LoginWindow.Connecting )
            {
                yield return null;
            }
            // The seen flag is set and saved only if the info window exists when connecting ends;
            // otherwise the prompt can show again on a later FINISHED.
            if( LoginWindowInfoUI.Instance != null )
            {
                PersistManager.Instance().GetPlayerData().m_seenFacebookPrompt = true;
                PersistManager.Instance().SavePlayerData(false);
            }
            HudController.instance.LoginWindow.ShowError = true;
        }
    }
}
