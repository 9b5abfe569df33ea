using System.Collections.Generic;
using Newtonsoft.Json;
using Platform.Logging;

public partial class PersistManager
{
	private PersistenceLoginManager m_persistenceLogin;
	private AuthenProvider m_authenProvider;

	/// <summary>Whether the account that set up persistence is an unsubscribed one.</summary>
	public bool WasUnsubscribed
	{
		get { return m_authenProvider == AuthenProvider.AP_UNSUBSCRIBED; }
	}

	/// <summary>
	/// Starts the cloud save for the account just logged in with a_provider; a_override makes this
	/// device's data the account's, with no conflict asked.
	/// </summary>
	public void SetupPersistence(AuthenProvider a_provider, LoginResult a_loginState, bool a_override)
	{
		Logger.LogStatus(SUBSYSTEM, "Setting up persistence for " + a_provider + ", login " + a_loginState + ", override " + a_override);
		m_authenProvider = a_provider;
		if (m_persistenceLogin == null)
		{
			m_persistenceLogin = new PersistenceLoginManager();
		}
		m_persistenceLogin.StartPersistence(this, false, a_override);
	}

	/// <summary>Marks the player data as not loaded, until the next load.</summary>
	public void Reset()
	{
		m_isLoaded = false;
	}

	/// <summary>
	/// Takes the player data from the saved objects the cloud save handed over; without one, the
	/// data saved on this device is loaded again when it was reset.
	/// </summary>
	public void OnPersistenceLoaded(List<PersistObjectWrap> a_objects, bool a_alreadyLoaded)
	{
		PersistObjectWrap saved = a_objects == null ? null : a_objects.Find(o => o.Context == PersistenceLoginManager.PLAYER_DATA_CONTEXT);
		if (saved != null)
		{
			m_playerData = JsonConvert.DeserializeObject<PlayerData>(saved.Data, sm_settings);
			m_isLoaded = true;
			foreach (System.Action onReady in m_onPersistReady.ToArray())
			{
				onReady();
			}
		}
		else if (!m_isLoaded)
		{
			LoadPlayerData();
		}
	}
}
