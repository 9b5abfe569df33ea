using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The HUD's login to a social provider (Facebook): the login button opens the info popup, which
/// offers to log in, or to log out when logged in already.
/// </summary>
public class LoginWindow : MonoBehaviour
{
	/// <summary>Raised after a logout, with whether it went through.</summary>
	public static event Action<bool> sm_OnLogout;

	[SerializeField]
	private LoginWindowInfoUI m_infoPrefab;
	[SerializeField]
	private LocalizationText m_loginFailedText;

	private AuthenProvider m_provider = AuthenProvider.AP_FACEBOOK;
	private LoginWindowInfoUI m_info;

	/// <summary>Whether a failed login shows a popup.</summary>
	public bool ShowError { get; set; }

	/// <summary>Whether a login is under way.</summary>
	public bool Connecting { get; private set; }

	private void Awake()
	{
		ShowError = true;
	}

	private bool IsLoggedIn
	{
		get { return LoginClient.Instance().GetAuthenProvider() == m_provider && LoginClient.Instance().IsLoggedIn(); }
	}

	/// <summary>Sets the provider this window logs in with and waits for the game's login.</summary>
	public IEnumerator Init(AuthenProvider a_provider)
	{
		m_provider = a_provider;
		while (!LoginManager.Instance.HasLoggedIn)
		{
			yield return null;
		}
	}

	public void OnLoginButton()
	{
		ShowInfo(IsLoggedIn ? StatusInfo.Logout : StatusInfo.Login);
	}

	/// <summary>After a map is completed, offers the login to a player not logged in yet.</summary>
	public void ShowPromptCompletedMap()
	{
		if (!IsLoggedIn)
		{
			ShowInfo(StatusInfo.Login);
		}
	}

	private void ShowInfo(StatusInfo a_status)
	{
		if (m_info != null || m_infoPrefab == null)
		{
			return;
		}
		m_info = Instantiate(m_infoPrefab) as LoginWindowInfoUI;
		m_info.transform.SetParent(transform.parent, false);
		m_info.Init(Logout, Login, PlayerPrefs.GetInt("LoginWindow.LoggedInBefore") == 0);
		if (a_status == StatusInfo.Logout)
		{
			ShowUser();
		}
		m_info.Show(a_status, () => m_info = null);
	}

	private void ShowUser()
	{
		KIWrapLocalUser user = Social.localUser as KIWrapLocalUser;
		if (user != null)
		{
			m_info.SetName(user.userName);
			m_info.SetFacebookIcon();
			user.LoadImage(FriendManager.DEFAULT_PROFILE_IMAGE_WIDTH, FriendManager.DEFAULT_PROFILE_IMAGE_HEIGHT, a_loaded => m_info.SetPicture(user.image));
		}
	}

	private void Login()
	{
		Connecting = true;
		m_info.SetLoadingIcon();
		LoginClient.Instance().OnLogin += OnLogin;
		LoginClient.Instance().Login(m_provider, false, true);
	}

	private void OnLogin(LoginDetails a_details)
	{
		LoginClient.Instance().OnLogin -= OnLogin;
		Connecting = false;
		bool firstLogin = PlayerPrefs.GetInt("LoginWindow.LoggedInBefore") == 0;
		if (a_details.Result == LoginResult.LR_SUCCESS)
		{
			PlayerPrefs.SetInt("LoginWindow.LoggedInBefore", 1);
			if (m_info != null)
			{
				ShowUser();
				m_info.UpdateJustLoggedIn(firstLogin);
			}
			return;
		}
		if (m_info != null)
		{
			m_info.UpdateLogin(firstLogin);
		}
		if (ShowError)
		{
			UIUtils.CreateNotificationWindow(m_loginFailedText);
		}
	}

	/// <summary>Logs out of the provider; the game goes back to the anonymous account.</summary>
	private void Logout()
	{
		LoginManager.Instance.Logout(false);
		LoginClient.Instance().Open(true);
		if (sm_OnLogout != null)
		{
			sm_OnLogout(true);
		}
		if (m_info != null)
		{
			m_info.Hide();
		}
	}
}
