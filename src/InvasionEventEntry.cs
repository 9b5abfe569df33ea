/*
 * Shows one invasion as a list entry with the owner's name and portrait, a progress count, an
 * event timer and a button whose label follows the local user's state. Init stores the invasion
 * and the info UI parent, starts loading the owner and refreshes. It also starts a coroutine that
 * reruns UpdateStatus every second, and requests instance data if none is loaded yet. Pressing the
 * button opens the invasion info window at once for finished or reward-pending invasions;
 * otherwise it fetches the invasion first and opens the window from the callback. Start opens the
 * window by itself when this entry's invasion is the manager's active one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using CatsUI;
using CommonCore;
using CommonCore.State;
using CommonCore.Debug;
using CommonCore.Logging;
using CatsData;
using CommonCore.Bundle;
using Platform.Utility;
using Platform.Fabric;

public class InvasionEventEntry : MonoBehaviour
{
  const string SUBSYSTEM = "InvasionEventEntry";

  #region Serialized
  [SerializeField]
  private Image m_userImage;
  [SerializeField]
  private LocalizedText m_eventName;
  [SerializeField]
  private RectTransform m_progressParent;
  [SerializeField]
  private LocalizedText m_progressText;
  [SerializeField]
  private LocalizedText m_buttonText;
  [SerializeField]
  private LocalizedText m_eventTimer;
  [SerializeField]
  private Button m_eventButton;
  [SerializeField]
  private LocalizationText m_invasionReadyText;
  [SerializeField]
  private LocalizationText m_invasionJoinText;
  [SerializeField]
  private LocalizationText m_invasionCompleteText;
  [SerializeField]
  private LocalizationText m_titleText;
  [SerializeField]
  private LocalizationText m_loadingText;
  [SerializeField]
  private RectTransform m_alertIcon;
  [SerializeField]
  private RectTransform m_loadingParent;
  [SerializeField]
  private RectTransform m_buttonsAnchor;

  [SerializeField]
  private InvasionTeleporterView m_teleporterView;
  #endregion

  private InvasionInstance m_invasion;
  private KIWrapUser m_ownerUser;

  /// <summary>
  /// Non-null while the one-second loop runs, so repeated Init calls do not start a second loop.
  /// </summary>
  private Coroutine m_updateCR;
  private Transform m_invasionInfoUIParent;

  #region Accessor
  public InvasionInstance Instance { get { return m_invasion; } }
  public KIWrapUser User { get { return m_ownerUser; } }

  /// <summary>
  /// Stops the status loop with the object, so no tick reaches a destroyed entry.
  /// </summary>
  private void OnDestroy()
  {
    m_updateCR = null;
    StopAllCoroutines();
  }
  #endregion

  public void Init(InvasionInstance a_invasion, Transform a_invasionInfoUIParent)
  {
    m_invasion = a_invasion;
    m_invasionInfoUIParent = a_invasionInfoUIParent;

    InitOwner();
    
    Refresh();

    if (m_updateCR == null)
    {
      m_updateCR = StartCoroutine(UpdateCR());
    }

    // The fetch has no callback, so the entry shows its loading state until a later one-second
    // tick sees HasInstanceData. Owner, count and teleporter visibility are only updated by
    // Refresh and by the owner callback, not by that tick.
    if (!m_invasion.HasInstanceData)
    {
      m_invasion.GetInvasion(null);
    }

    if (m_teleporterView != null)
    {
      m_teleporterView.Initialize(a_invasion);
    }

    if (m_invasion.IsOwner)
    {
      m_eventButton.name = m_eventButton.name + "_mine";
    }

    // Listeners are told only after the entry's data, owner request and status loop are in place.
    EventManager.NotifyEventAll(Events.EVENT_ON_INVASION_ENTRY_CREATED, null);
  }

  private void Start()
  {
    // When Init is called in the same frame as instantiation, Start runs after it, so m_invasion
    // is already set here.
    if (InvasionManager.Instance.ActiveInvasionInstance != null && InvasionManager.Instance.ActiveInvasionInstance == m_invasion)
    {
      OpenInvasionWindow();
    }
  }

  private void OpenInvasionWindow()
  {
    GlobalRules.Instance().InvasionGlobalData.CreateInvasionInfoUI(m_invasionInfoUIParent, m_invasion);
  }

  #region UpdateStatus
  private IEnumerator UpdateCR()
  {
    while (true)
    {
      UpdateStatus();
      // The loop has no exit and ends only when its coroutines are stopped.
      yield return new WaitForSeconds(1f);
    }
  }

  /// <summary>
  /// UpdateStatus picks one of three states: without instance data it shows loading and hides the
  /// timer, alert and button. An open invasion shows the timer and a context label, and a finished,
  /// reward-pending, response-pending or expired one shows the complete label.
  /// </summary>
  private void UpdateStatus()
  {
    if (m_invasion == null)
    {
      return;
    }

    if (!m_invasion.HasInstanceData)
    {
      SetLoadingAnimation(true);
      SetEventTimerEnabled(false);
      UIUtils.SetActive(m_alertIcon, false);
      UIUtils.SetActive(m_eventButton, false);
      return;
    }

    // All four flags must be false for the invasion to count as open; any one being true sends it
    // to the complete state in the else branch.
    if (m_invasion.IsFinished == false && !m_invasion.HasUncollectedReward && !m_invasion.IsPendingResponses && !m_invasion.IsExpired)
    {
      UIUtils.SetActive(m_eventButton, true);
      SetLoadingAnimation(false);
      System.DateTime serverTime = CGSServerTime.Instance.GetServerTime();

      if (m_eventTimer != null)
      {
        m_eventTimer.enabled = true;
        // Before the server clock has synced once, the remaining time cannot be worked out, so
        // placeholder text stands in for it.
        if (CGSServerTime.Instance.TimeUpdatedAtLeastOnce)
        {
          // For example, an expiry 90 seconds after the current server time passes 90 seconds to
          // the time formatter.
          UIUtils.SetMadlibArgs(m_eventTimer, "Timer", UIUtils.GenerateTimeTextForSeconds((float)( m_invasion.EventExpireTime - serverTime).TotalSeconds), true);
        }
        else
        {
          
          UIUtils.SetMadlibArgs( m_eventTimer, "Timer", GlobalRules.Instance().InvasionGlobalData.WaitingForServerTimeText, true);
        }
      }
    
      // The label priority is: enterable first, then not yet joined, both with the alert icon, and
      // otherwise the session wait time.
      if ( m_invasion.CanEnterInvasion )
      {
        UIUtils.SetActive(m_alertIcon, true);
        UIUtils.SetMadlibArgs( m_buttonText, "Timer", m_invasionReadyText.Text, true);
      }
      else if ( !m_invasion.LocalUserHasJoined )
      {
        UIUtils.SetActive(m_alertIcon, true);
        UIUtils.SetMadlibArgs( m_buttonText, "Timer", m_invasionJoinText.Text, true);
      }
      else
      {
        UIUtils.SetActive(m_alertIcon, false);

        // The wait-time label also needs a synced clock, so the button stays hidden until the
        // first time update.
        if (!CGSServerTime.Instance.TimeUpdatedAtLeastOnce)
        {
          UIUtils.SetActive(m_eventButton, false);
        }
        else
        {
          UIUtils.SetActive(m_eventButton, true);
          UIUtils.SetMadlibArgs(m_buttonText, "Timer", UIUtils.GenerateTimeTextForSeconds(m_invasion.SessionWaitTime), true);
        }
      }
    }
    else
    {
      SetLoadingAnimation(false);
      SetEventTimerEnabled(false);

      UIUtils.SetActive(m_eventButton, true);
      UIUtils.SetActive(m_alertIcon, true);
      UIUtils.SetMadlibArgs( m_buttonText, "Timer", m_invasionCompleteText.Text, true);
    }
  }

  private void SetLoadingAnimation(bool a_loading)
  {
    UIUtils.SetActive(m_loadingParent, a_loading);
  }
  #endregion

  public void Refresh()
  {
    UpdateStatus();
    RefreshOwner();
    RefreshCount();
    // The teleporter view shows only once instance data exists, matching the loading state above.
    UIUtils.SetActive(m_teleporterView, m_invasion != null && m_invasion.HasInstanceData);
  }

  #region Get Invasion Session Info
  private void RefreshCount()
  {
    if ( m_progressText == null || m_progressParent == null )
    {
      return;
    }

    if (m_invasion == null || !m_invasion.HasInstanceData)
    {
      UIUtils.SetActive(m_progressParent, false);
    }
    else
    {
      UIUtils.SetActive(m_progressParent, true);
      // Shows the count of defeated enemies against the total, for example CUR 3 and MAX 10.
      UIUtils.SetMadlibArgs( m_progressText, "CUR", m_invasion.TotalEnemiesDefeated, false);
      UIUtils.SetMadlibArgs( m_progressText, "MAX", m_invasion.TotalEnemies, true);
    }
  }

  /// <summary>
  /// While a request is out, the buttons are hidden and the loading animation is shown; passing
  /// false reverses both.
  /// </summary>
  private void EnableWaitingForResponseIndicator(bool a_val)
  {
    UIUtils.SetActive(m_buttonsAnchor, !a_val);
    SetLoadingAnimation(a_val);
  }

  private void SetEventTimerEnabled(bool a_enabled)
  {
    if ( m_eventTimer != null )
    {
      m_eventTimer.enabled = a_enabled;
    }
  }

  #endregion Get Invasion Session Info

  #region OwnerInfo
  private void InitOwner()
  {
    FriendManager.Instance.LoadUser("", m_invasion.InvasionRef.m_ownerHandleID, OnOwnerLoaded);
  }

  private void OnOwnerLoaded(KIWrapUser a_user)
  {
    m_ownerUser = a_user;
    RefreshOwner();
  }

  private void RefreshOwner()
  {
    // The loading title shows and the portrait stays hidden until both the instance data and the
    // owner user have arrived.
    if(m_invasion == null || !m_invasion.HasInstanceData || m_ownerUser == null )
    {
      m_eventName.m_text = m_loadingText;
      m_eventName.RefreshText();
      UIUtils.SetActive(m_userImage, false);
      return;
    }

    m_eventName.m_text = m_titleText;
    UIUtils.SetMadlibArgs( m_eventName, "OWNER", FriendManager.Instance.GetUserName(m_ownerUser), true);
    UIUtils.SetActive(m_userImage, true);
    FriendManager.Instance.RefreshPortrait(m_ownerUser, m_userImage);
  }
  #endregion OwnerInfo

  public void HandleEventEntryButton()
  {
    if (m_invasion == null)
    {
      return;
    }

    // Finished or reward-pending invasions open the window without a fetch; any other state
    // fetches fresh data first.
    if (m_invasion.IsFinished || m_invasion.HasUncollectedReward)
    {
      OpenInvasionWindow();    
    }
    else
    {
      EnableWaitingForResponseIndicator(true);
      bool success = m_invasion.GetInvasion(HandleGetInvasionCallback);
      // A false return means no request went out, so the buttons are restored at once and the
      // default failure message is shown.
      if (!success) 
      { 
        EnableWaitingForResponseIndicator(false);
        UIUtils.CreateNotificationWindow( GlobalRules.Instance().InvasionGlobalData.Messages.GetFailedDefaultText);
      }
    }
  }

  /// <summary>
  /// The indicator is cleared whatever the status. A success without instance data is still
  /// reported as the default failure, a missing invasion gets its own message, and every other
  /// status gets the default message.
  /// </summary>
  private void HandleGetInvasionCallback(InvasionInstance a_invasion, InvasionOperationStatus a_status)
  {
    EnableWaitingForResponseIndicator(false);

    LocalizationText message = null;

    switch (a_status)
    {
      case InvasionOperationStatus.IOS_SUCCESS:
      {
        if (m_invasion.HasInstanceData)
        {
          OpenInvasionWindow();
      }
        else
        {
          message = GlobalRules.Instance().InvasionGlobalData.Messages.GetFailedDefaultText;
        }
        break;
      }
      case InvasionOperationStatus.IOS_INVASION_DOES_NOT_EXIST:
        message = GlobalRules.Instance().InvasionGlobalData.Messages.GetFailedInvalidText;
        break;
      default:
        message = GlobalRules.Instance().InvasionGlobalData.Messages.GetFailedDefaultText;
        break;
    }

    if (message != null)
    {
      UIUtils.CreateNotificationWindow(message);
    }
  }
}
