/*
 * Shows a prompt window and runs a callback only if the player accepts. CreatePrecreateWindow
 * instantiates the window from the asset cache, pushes it onto the HUD navigation flow and
 * animates it in. In the battle scene it also disables the home button and shows the leave-map
 * button. Accept sets a flag and hides the window, while back just hides it. OnHideComplete undoes
 * the HUD changes, calls the callback when the flag is set, and destroys the object.
 */
using System;
using UI.Window;
using UnityEngine;

public class PlayerHandlePrecreateWindow : BaseWindow
{
    /// <summary>
    /// Asset id passed to AssetCacher to instantiate the window.
    /// </summary>
    private const int PRECREATE_WINDOW_TID = 1157413040;

    private System.Action m_callback;

    private bool m_callbackOnHideComplete;

    public static void CreatePrecreateWindow(System.Action a_callback)
    {
        PlayerHandlePrecreateWindow component = AssetCacher.Instance().InstantiateComponent<PlayerHandlePrecreateWindow>(PRECREATE_WINDOW_TID);
        // If instantiation fails, nothing is shown and the callback never runs.
        if (component != null)
        {
            component.Init(a_callback);
            component.AnimateShow(a_immediately: false);
        }
    }

    private void Init(System.Action a_callback)
    {
        m_callback = a_callback;
        bool inBattle = false;
        if (!string.IsNullOrEmpty(Application.loadedLevelName) && Application.loadedLevelName.CompareTo(GlobalRules.BATTLE) == 0)
        {
            HudController.instance.HomeButtonActiveOnPush = false;
            inBattle = true;
        }
        HudController.instance.PushNavigationFlow(this, OnBackButton, OnReturned, OnCanUseBack);
        if (inBattle)
        {
            HudController.instance.ShowLeaveMapButton();
        }
    }

    public void OnBackButton()
    {
        Hide();
    }

    public void OnReturned(object a_returnedFrom)
    {
    }

    public bool OnCanUseBack()
    {
        return true;
    }

    public void Hide()
    {
        AnimateHide(false);
    }

    public override void OnHideComplete()
    {
        HudController.instance.RemoveNavigationFlow(this, true);
        if (!string.IsNullOrEmpty(Application.loadedLevelName) && Application.loadedLevelName.CompareTo(GlobalRules.BATTLE) == 0)
        {
            HudController.instance.HomeButtonActiveOnPush = true;
            HudController.instance.ShowLeaveMapButton();
        }
        // The callback runs after the HUD is restored but before the object is destroyed.
        if (m_callbackOnHideComplete && m_callback != null)
        {
            m_callback();
        }
        UnityEngine.Object.Destroy(base.gameObject);
    }

    public void OnAcceptButton()
    {
        m_callbackOnHideComplete = true;
        Hide();
    }
}
