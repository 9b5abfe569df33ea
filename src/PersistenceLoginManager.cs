/*
 * Drives persistence startup for the PersistManager that owns it: StartPersistence initializes
 * PersistClient, and its callback InitializeComplete either loads the saved objects or resolves a
 * user conflict. Remote storage is on for non-anonymous users and for anonymous users whose
 * monetization data marks them as paid. A conflict before the player is loaded is resolved by
 * forcing a fresh initialize. A later conflict asks the player: yes resets and re-initializes with
 * forceInit, while no resets, logs off and notifies the subscribers added through
 * AddOnUserConflictNo. After a load, the objects go back to PersistManager and m_firstLoad is
 * cleared.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using Ionic.Zlib;
using Platform;
using Platform.Logging;
using Platform.Utility;
using Platform.IO;
using UI.Confirmation;

public class PersistenceLoginManager
{
	public const string APP_SAVE_FORMAT = "JSON";
	public delegate void OnUserConflictNoCB();
	public const string PLAYER_DATA_CONTEXT = "PlayerData";
	
	PersistManager m_persistManager;
	
	/// <summary>
	/// Set by the first StartPersistence call only; later calls keep the first instance.
	/// </summary>
	public static PersistenceLoginManager sm_instance;
	public bool m_firstLoad = true;

	OnUserConflictNoCB m_onUserConflictNo;
	LocalizationText m_userConflictMessage = new LocalizationText("Login", "UserConflict");
	LocalizationText m_newServerMessage = new LocalizationText("Login", "DifferentPIDs");

	public void AddOnUserConflictNo(OnUserConflictNoCB a_onUserConflictNo)
	{
		if(a_onUserConflictNo != null)
		{
			m_onUserConflictNo += a_onUserConflictNo;
		}
	}
	
	public void RemoveOnUserConflictNo(OnUserConflictNoCB a_onUserConflictNo)
	{
		if(a_onUserConflictNo != null)
		{
			m_onUserConflictNo -= a_onUserConflictNo;
		}
	}
	
	public void StartPersistence(PersistManager a_owner, bool a_shouldTransfer, bool a_forceInit)
	{
		if( sm_instance == null )
		{
			sm_instance = this;
		}
		m_persistManager = a_owner;
		PersistClient.InitializationArgs args = new PersistClient.InitializationArgs();
		args.cid = GlobalMethods.GetCID();
		args.pid = GlobalMethods.GetPID();
		args.compressStorage = true;
		args.enableCrypto = true;
		args.allowTransfer = a_shouldTransfer;
		args.enableRemoteStorage = UseRemoteStorage();
		args.forceInit = a_forceInit;
		
		// InitializeComplete is the continuation, and nothing is loaded until it runs without a
		// conflict.
		PersistClient.Instance().Initialize(InitializeComplete, args);
	}

	public void RecheckEnableRemoteStorage()
	{
		// Re-applies the current UseRemoteStorage result to PersistClient without a new Initialize
		// call.
		PersistClient.Instance().EnableRemoteStorage( UseRemoteStorage() );
	}


	public void InitializeComplete(bool a_userConflict)
	{
		if (a_userConflict)
		{
			if (!PersistManager.Instance().PlayerLoaded)
			{
				Logger.LogError("PersistenceLoginManager", "Player is trying to login with different PID's before player data has been loaded!");
				
				// Forces a fresh initialize without asking, then shows a notification that has no
				// callbacks.
				OnUserConflictYes();

				UIUtils.CreateNotificationWindow(m_newServerMessage,null, null, true, true);
			}
			else
			{
				Logger.LogStatus("PersistManager", "OnPersistInit(), conflict = "+a_userConflict.ToString());
								
				UIUtils.CreateNotificationWindow(m_userConflictMessage, OnUserConflictYes, OnUserConflictNo, false, true);
			}
		}
		else
		{
			PersistClient.Instance().LoadObject(OnObjectLoaded);
			Logger.LogStatus("PersistManager", "OnPersistInit() complete.");
		}
	}

	public static bool UseRemoteStorage()
	{
		bool useRemoteStorage = false;
		
		if( LoginClient.Instance().GetAuthenProvider() != AuthenProvider.AP_ANON )
		{
			Logger.LogStatus("PersistenceLoginManager", "enabling remote storage due to non anon user");
			useRemoteStorage = true;
		}
		else 
		{
			Platform.Utility.MonetizationData data = Platform.Utility.MonetizationData.GetFromCID( GlobalMethods.GetCID() );
			if( data != null )
			{
				Logger.LogStatus("PersistenceLoginManager", "checking paid user remote storage will be set to " + data.PaidUser );
				useRemoteStorage = data.PaidUser;
			}
			else 
			{
				Logger.LogStatus("PersistenceLoginManager", "not using remote storage");
			}
		}
		
		return useRemoteStorage;
	}

	void OnUserConflictYes()
	{
		PersistClient.InitializationArgs args = new PersistClient.InitializationArgs();
		args.cid = GlobalMethods.GetCID();
		args.pid = GlobalMethods.GetPID();
		args.enableRemoteStorage = UseRemoteStorage();
		// Unlike StartPersistence, forceInit is always true here and allowTransfer is left unset.
		args.forceInit = true;
		args.compressStorage = true;
		args.enableCrypto = true;
		
		Logger.LogStatus("PersistenceLoginManager", "Player chose to override their data. Continuing login...");

		// Reset runs before Initialize, so the load triggered by the new callback lands on a reset
		// PersistManager.
		PersistManager.Instance().Reset();
		PersistClient.Instance().Initialize(InitializeComplete, args);
	}

	//Only run when trying to login but player has another profile
	void OnUserConflictNo()
	{
		LoginManager.Instance.OverridePersistenceOnLogin = true;

		PersistManager.Instance().Reset();

		Logger.LogStatus("PersistenceLoginManager","Player chose to not override their data. Logging out to anon...");

		LoginClient.Instance().Logoff(PersistManager.Instance().WasUnsubscribed, false, true);

		if(m_onUserConflictNo != null)
		{
			m_onUserConflictNo();
		}
	}

	void OnObjectLoaded(bool a_success, bool a_alreadyLoaded, string a_error, List<PersistObjectWrap> a_objects)
	{
		m_persistManager.OnPersistenceLoaded(a_objects, a_alreadyLoaded);

		// True only until OnObjectLoaded has run once.
		m_firstLoad = false;
	}

}
