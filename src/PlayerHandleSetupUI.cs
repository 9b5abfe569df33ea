/*
 * Runs the handle setup window. The static methods report whether the signed-in player already has
 * a handle and open the window, which is built from its cached asset and filled from the local
 * user. The create button sends the entered name and avatar key. A failure keeps the window open
 * with an error, and a success updates the HUD avatar and hides the window. Hiding destroys it and
 * clears the static reference that IsActive reads.
 */
using System;
using UI.Window;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The window where the player picks a handle, the name other players find and befriend. Opened
/// from elsewhere than the profile, it is preceded by the window telling what a handle is for.
/// </summary>
public class PlayerHandleSetupUI : BaseWindow
{
	/// <summary>
	/// The asset id that AssetCacher builds the window from.
	/// </summary>
	private const int SETUP_WINDOW_TID = 1157413041;

	public enum PlayerHandleQueryResult
	{
		HandleFound,
		NoHandle,
		ServerErrorOccured
	}

	[SerializeField]
	private InputField m_nameField;
	[SerializeField]
	private PlayerHandleIconUI m_avatarIcon;
	[SerializeField]
	private Text m_errorText;
	[SerializeField]
	private LocalizationText m_nameTakenText;

	/// <summary>
	/// Set by Open and cleared in OnHideComplete, so it is non-null only while a window is up.
	/// </summary>
	private static PlayerHandleSetupUI sm_active;

	public static bool IsActive
	{
		get { return sm_active != null; }
	}

	/// <summary>Tells whether the signed-in player has a handle, or that the server can't be asked.</summary>
	public static void EnsurePlayerHandleDownloaded(Action<bool, PlayerHandleQueryResult> a_callback)
	{
		// Answers at once from the local user's cached handle, without waiting. A missing,
		// unauthenticated or offline user is checked first and is reported as a server error,
		// before the handle is looked at.
		KIWrapLocalUser user = Social.localUser as KIWrapLocalUser;
		if (user == null || !user.authenticated || Reachability.CurrentStatus == ReachabilityStatus.NotReachable)
		{
			a_callback(false, PlayerHandleQueryResult.ServerErrorOccured);
		}
		else if (user.playerHandle != null && user.playerHandle.isValidHandle)
		{
			a_callback(true, PlayerHandleQueryResult.HandleFound);
		}
		else
		{
			a_callback(false, PlayerHandleQueryResult.NoHandle);
		}
	}

	public static void DisplayPlayerHandleSetupUI(Transform a_parent, bool a_fromProfile)
	{
		if (a_fromProfile)
		{
			Open(a_parent);
		}
		else
		{
			PlayerHandlePrecreateWindow.CreatePrecreateWindow(() => Open(a_parent));
		}
	}

	private static void Open(Transform a_parent)
	{
		// When the asset can't be built, nothing opens and sm_active keeps its old value.
		PlayerHandleSetupUI window = AssetCacher.Instance().InstantiateComponent<PlayerHandleSetupUI>(SETUP_WINDOW_TID);
		if (window == null)
		{
			return;
		}
		sm_active = window;
		window.transform.SetParent(a_parent, false);
		KIWrapLocalUser user = Social.localUser as KIWrapLocalUser;
		if (user != null && user.playerHandle != null && window.m_nameField != null)
		{
			// Prefills the field with the user's current handle name, so the player can edit it.
			window.m_nameField.text = user.playerHandle.userName;
		}
		if (window.m_avatarIcon != null && Social.Active is KIWrapSocial)
		{
			window.m_avatarIcon.SetAvatarInfo(((KIWrapSocial)Social.Active).ProviderID.GetWebName(), null);
		}
		window.AnimateShow();
	}

	public void OnCreateButton()
	{
		string avatarKey = m_avatarIcon != null ? m_avatarIcon.AvatarKey : null;
		// The result comes back later through OnHandleCreated.
		LocalPlayerHandle.CreateHandle(m_nameField.text, avatarKey, OnHandleCreated);
	}

	private void OnHandleCreated(PlayerHandle.PlayerHandleResult a_result)
	{
		// Any result other than Success shows the name-taken text and leaves the window open for
		// another try.
		if (a_result != PlayerHandle.PlayerHandleResult.Success)
		{
			if (m_errorText != null)
			{
				m_errorText.text = m_nameTakenText.Text;
			}
			return;
		}
		if (HudController.instance != null)
		{
			HudController.instance.UpdateAvatar();
		}
		AnimateHide();
	}

	public void OnCloseButton()
	{
		AnimateHide();
	}

	public override void OnHideComplete()
	{
		// Cleared before the object is destroyed, so IsActive turns false together with the
		// window.
		sm_active = null;
		Destroy(gameObject);
	}
}
