// Stand-in for the platform's sign-in service and its social front (LoginClient, LoginDetails, the
// KIWrap* wrappers, the Anon and Facebook backends, the Facebook SDK's FB). The service's accounts
// live in memory: a login gives the device a CID and the account a PID (kept in PlayerPrefs as the
// real client keeps them), sets Social.Active and reports the outcome through OnLogin. A refusal the
// service holds for a device (ban, disabled account, old client, ...) is set with Refuse.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>Which account backend a login uses; the description is its web name.</summary>
public enum AuthenProvider
{
	[Description("Anonymous")] AP_ANON,
	[Description("Facebook")] AP_FACEBOOK,
	[Description("Unsubscribed")] AP_UNSUBSCRIBED
}

public enum LoginResult
{
	LR_SUCCESS,
	LR_FAIL,
	LR_BANNED,
	LR_CLIENT_OUT_OF_DATE,
	LR_DATA_OUT_OF_DATE,
	LR_INVALID_CID,
	LR_DISABLED,
	LR_NETWORK_UNAVAILABLE,
	LR_UNKNOWN_ERROR,
	LR_INTERNAL_ERROR
}

/// <summary>Who an invitation goes to.</summary>
public enum InviteFilter
{
	NonUsers
}

/// <summary>The outcome of one login attempt.</summary>
public class LoginDetails
{
	public AuthenProvider Provider;
	public LoginResult Result;
	public string PendingData = string.Empty;
	public string CID;
	public string PID;
}

public class LoginClient
{
	/// <summary>Makes the social platform of one provider; the game's creators implement it.</summary>
	public interface ISocialCreator
	{
		KIWrapSocial Create(bool a_resetId);
		AuthenProvider GetSocialProvider();
	}

	private static LoginClient s_instance;
	private static readonly Dictionary<string, LoginResult> s_refusals = new Dictionary<string, LoginResult>();
	private static readonly Dictionary<string, string> s_accountPIDs = new Dictionary<string, string>();

	private AuthenProvider m_provider = AuthenProvider.AP_ANON;
	private AuthenProvider m_previousProvider = AuthenProvider.AP_ANON;
	private LoginResult m_state = LoginResult.LR_FAIL;

	public event Action<LoginDetails> OnLogin;

	/// <summary>The push token the game registered for this device.</summary>
	public string PushToken { get; private set; }

	public static bool HasInstance
	{
		get { return s_instance != null; }
	}

	public static LoginClient Instance()
	{
		if (s_instance == null)
		{
			s_instance = new LoginClient();
		}
		return s_instance;
	}

	/// <summary>The service refuses every later login of device a_cid with a_result.</summary>
	public static void Refuse(string a_cid, LoginResult a_result)
	{
		s_refusals[a_cid] = a_result;
	}

	internal static bool IsRefused(string a_cid, out LoginResult a_result)
	{
		return s_refusals.TryGetValue(a_cid, out a_result);
	}

	/// <summary>Opens the session; with a_autoLogin the saved provider (or anonymous) logs in.</summary>
	public void Open(bool a_autoLogin)
	{
		if (!a_autoLogin)
		{
			return;
		}
		AuthenProvider provider = AuthenProvider.AP_ANON;
		string saved = PlayerPrefs.GetString("Social", string.Empty);
		if (saved.Length > 0)
		{
			provider = (AuthenProvider)Enum.Parse(typeof(AuthenProvider), saved);
		}
		Login(provider, false, true);
	}

	/// <summary>Logs in with a_provider; a_resetId gives the device a new CID.</summary>
	public void Login(AuthenProvider a_provider, bool a_resetId, bool a_notify)
	{
		m_previousProvider = m_provider;
		m_provider = a_provider;
		string cid = PlayerPrefs.GetString("CID", string.Empty);
		if (a_resetId || cid.Length == 0)
		{
			cid = Guid.NewGuid().ToString("N");
		}
		LoginDetails details = new LoginDetails();
		details.Provider = a_provider;
		details.CID = cid;
		ISocialCreator creator = FindCreator(a_provider);
		KIWrapSocial social = creator != null ? creator.Create(a_resetId) : null;
		LoginResult refusal;
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			details.Result = LoginResult.LR_NETWORK_UNAVAILABLE;
		}
		else if (social == null)
		{
			details.Result = LoginResult.LR_INTERNAL_ERROR;
		}
		else if (s_refusals.TryGetValue(cid, out refusal))
		{
			details.Result = refusal;
		}
		else if (!social.Backend.Authenticate())
		{
			details.Result = LoginResult.LR_FAIL;
		}
		else
		{
			string accountKey = social.Backend.AccountKey(cid);
			string pid;
			bool firstLogin = !s_accountPIDs.TryGetValue(accountKey, out pid);
			if (firstLogin)
			{
				pid = Guid.NewGuid().ToString("N");
				s_accountPIDs[accountKey] = pid;
			}
			details.PID = pid;
			details.Result = LoginResult.LR_SUCCESS;
			social.SignIn(SocialServer.GetAccount(pid, social.Backend.UserName), firstLogin);
			Social.Active = social;
			PlayerPrefs.SetString("CID", cid);
			PlayerPrefs.SetString("PID", pid);
			PlayerPrefs.SetString("Social", a_provider.ToString());
			PlayerPrefs.Save();
		}
		m_state = details.Result;
		Debug.Log("LoginClient: " + a_provider + " login of device " + cid + ": " + details.Result);
		if (a_notify && OnLogin != null)
		{
			OnLogin(details);
		}
	}

	/// <summary>
	/// Ends the session; the device falls back to the anonymous (or unsubscribed) provider, which logs
	/// in at once when a_loginAgain.
	/// </summary>
	public void Logoff(bool a_useUnsubscribed, bool a_resetId, bool a_loginAgain)
	{
		if (m_provider == AuthenProvider.AP_FACEBOOK)
		{
			FB.IsLoggedIn = false;
		}
		m_state = LoginResult.LR_FAIL;
		Social.Active = null;
		m_previousProvider = m_provider;
		m_provider = a_useUnsubscribed ? AuthenProvider.AP_UNSUBSCRIBED : AuthenProvider.AP_ANON;
		PlayerPrefs.SetString("Social", m_provider.ToString());
		if (a_loginAgain)
		{
			Login(m_provider, a_resetId, true);
		}
	}

	public AuthenProvider GetAuthenProvider()
	{
		return m_provider;
	}

	public AuthenProvider GetPreviousAuthenProvider()
	{
		return m_previousProvider;
	}

	public LoginResult GetLoginState()
	{
		return m_state;
	}

	public bool IsLoggedIn()
	{
		return m_state == LoginResult.LR_SUCCESS;
	}

	public void RegisterPushToken(string a_token, bool a_sandbox)
	{
		PushToken = a_token;
	}

	private static ISocialCreator FindCreator(AuthenProvider a_provider)
	{
		foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			Type[] types;
			try
			{
				types = assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				types = e.Types.Where(t => t != null).ToArray();
			}
			foreach (Type type in types)
			{
				if (!type.IsAbstract && typeof(ISocialCreator).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
				{
					ISocialCreator creator = (ISocialCreator)Activator.CreateInstance(type);
					if (creator.GetSocialProvider() == a_provider)
					{
						return creator;
					}
				}
			}
		}
		return null;
	}
}

/// <summary>The Facebook SDK's session: signs in the machine's Facebook user.</summary>
public static class FB
{
	public static bool IsLoggedIn;
	public static string UserId = "fb-" + Environment.UserName;
	public static string UserName = Environment.UserName;
}

/// <summary>An account backend behind a social platform.</summary>
public abstract class SocialBackend
{
	public abstract bool Authenticate();

	/// <summary>The key the service files the account under.</summary>
	public abstract string AccountKey(string a_cid);

	public abstract string UserName { get; }
}

/// <summary>The device's anonymous account.</summary>
public class Anon : SocialBackend
{
	public override bool Authenticate()
	{
		return true;
	}

	public override string AccountKey(string a_cid)
	{
		return "device:" + a_cid;
	}

	public override string UserName
	{
		get { return string.Empty; }
	}
}

/// <summary>The Facebook account of the machine's Facebook user.</summary>
public class FacebookSocial : SocialBackend
{
	public override bool Authenticate()
	{
		FB.IsLoggedIn = !string.IsNullOrEmpty(FB.UserId);
		return FB.IsLoggedIn;
	}

	public override string AccountKey(string a_cid)
	{
		return "facebook:" + FB.UserId;
	}

	public override string UserName
	{
		get { return FB.UserName; }
	}
}

/// <summary>The social platform of one login.</summary>
public class KIWrapSocial : ISocialPlatform
{
	private readonly KIWrapLocalUser m_localUser = new KIWrapLocalUser();

	public KIWrapSocial(AuthenProvider a_provider, SocialBackend a_backend, bool a_resetId)
	{
		ProviderID = a_provider;
		Backend = a_backend;
	}

	public AuthenProvider ProviderID { get; private set; }

	public SocialBackend Backend { get; private set; }

	public ILocalUser localUser
	{
		get { return m_localUser; }
	}

	/// <summary>The invitations sent through this platform, as "filter:title:message".</summary>
	public readonly List<string> SentInvites = new List<string>();

	internal void SignIn(SocialServer.Account a_account, bool a_firstLogin)
	{
		m_localUser.SignIn(a_account, a_firstLogin, ProviderID == AuthenProvider.AP_FACEBOOK);
	}

	public void LoadUsersByAccountID(string[] a_ids, Action<IUserProfile[]> a_callback)
	{
		LoadUsers(a_ids, SocialServer.FindByPID, a_callback);
	}

	public void LoadUsersByHandleID(string[] a_ids, Action<IUserProfile[]> a_callback)
	{
		LoadUsers(a_ids, SocialServer.FindByHandleID, a_callback);
	}

	public void LoadUsersByPlayerHandle(PlayerHandle[] a_handles, Action<IUserProfile[]> a_callback)
	{
		LoadUsers(a_handles == null ? null : a_handles.Select(h => h.handleID).ToArray(), SocialServer.FindByHandleID, a_callback);
	}

	private void LoadUsers(string[] a_ids, Func<string, SocialServer.Account> a_find, Action<IUserProfile[]> a_callback)
	{
		IUserProfile[] users = a_ids == null ? null : a_ids.Select(a_find).Where(a => a != null).Select(a => (IUserProfile)m_localUser.MakeUser(a)).ToArray();
		if (a_callback != null)
		{
			a_callback(users);
		}
	}

	public void InviteFriends(string a_message, string a_title, InviteFilter a_filter, Action<bool> a_callback)
	{
		SentInvites.Add(a_filter + ":" + a_title + ":" + a_message);
		if (a_callback != null)
		{
			a_callback(true);
		}
	}
}

/// <summary>Another player's profile as the local player sees it.</summary>
public class KIWrapUser : IUserProfile
{
	private readonly bool m_isFriend;

	internal KIWrapUser(SocialServer.Account a_account, bool a_isFriend)
	{
		Account = a_account;
		m_isFriend = a_isFriend;
	}

	internal SocialServer.Account Account { get; set; }

	public PlayerHandle playerHandle
	{
		get { return Account.HandleID == null ? null : (Account.m_handle ?? (Account.m_handle = new PlayerHandle(Account))); }
	}

	public Texture2D image { get; protected set; }

	public string userName
	{
		get { return Account.Name; }
	}

	public string id
	{
		get { return Account.PID; }
	}

	public bool isFriend
	{
		get { return m_isFriend; }
	}

	public bool IsImageLoaded(int a_width, int a_height)
	{
		return image != null && image.width == a_width && image.height == a_height;
	}

	/// <summary>The account picture, a blank of the asked size.</summary>
	public void LoadImage(int a_width, int a_height, Action<bool> a_callback)
	{
		image = new Texture2D(a_width, a_height);
		if (a_callback != null)
		{
			a_callback(true);
		}
	}
}

/// <summary>The signed-in player.</summary>
public class KIWrapLocalUser : KIWrapUser, ILocalUser
{
	private bool m_authenticated;
	private bool m_facebook;
	private KIWrapUser[] m_friends = new KIWrapUser[0];

	internal KIWrapLocalUser() : base(new SocialServer.Account(string.Empty, string.Empty), false)
	{
	}

	/// <summary>Whether this login made the account.</summary>
	public bool FirstLogin { get; private set; }

	public bool areFriendsLoaded { get; private set; }

	public new LocalPlayerHandle playerHandle
	{
		get { return Account.HandleID == null ? null : (Account.m_localHandle ?? (Account.m_localHandle = new LocalPlayerHandle(Account))); }
	}

	public IUserProfile[] friends
	{
		get { return m_friends; }
	}

	public bool authenticated
	{
		get { return m_authenticated; }
	}

	internal void SignIn(SocialServer.Account a_account, bool a_firstLogin, bool a_facebook)
	{
		Account = a_account;
		Account.Online = true;
		FirstLogin = a_firstLogin;
		m_facebook = a_facebook;
		m_authenticated = true;
	}

	internal KIWrapUser MakeUser(SocialServer.Account a_account)
	{
		return new KIWrapUser(a_account, Account.Friends.Contains(a_account.PID));
	}

	/// <summary>
	/// Loads the account's friends: a Facebook account's, or those of a player with a handle.
	/// </summary>
	public void LoadFriends(Action<bool> a_callback)
	{
		bool ok = m_authenticated && (m_facebook || Account.HandleID != null);
		if (ok)
		{
			m_friends = Account.Friends.Select(SocialServer.FindByPID).Where(a => a != null).Select(a => new KIWrapUser(a, true)).ToArray();
			areFriendsLoaded = true;
		}
		if (a_callback != null)
		{
			a_callback(ok);
		}
	}
}
