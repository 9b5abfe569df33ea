// Stand-in for the platform's cloud-save client (PersistClient): keeps each account's saved objects in
// memory and, in the device's PlayerPrefs, which account the device's saves belong to and whether they
// go to remote storage; reports a conflict when another account initializes without forcing or
// transferring, and hands the account's saved objects back on load. No network: a flush only counts.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>One saved object: its context (what it is) and its data.</summary>
public class PersistObjectWrap
{
	public string Context;
	public string Data;
}

public class PersistClient
{
	public class InitializationArgs
	{
		public string cid;
		public string pid;
		public bool compressStorage;
		public bool enableCrypto;
		public bool allowTransfer;
		public bool enableRemoteStorage;
		public bool forceInit;
	}

	private const string OWNER_KEY = "PersistOwnerPID";
	private const string REMOTE_KEY = "PersistRemoteStorage";

	private static readonly PersistClient s_instance = new PersistClient();

	private static readonly Dictionary<string, List<PersistObjectWrap>> s_accountObjects = new Dictionary<string, List<PersistObjectWrap>>();
	private bool m_loaded;

	public static PersistClient Instance()
	{
		return s_instance;
	}

	/// <summary>The account the device's saved objects belong to, kept in the device's PlayerPrefs; null before the first init.</summary>
	public string OwnerPID
	{
		get { return PlayerPrefs.HasKey(OWNER_KEY) ? PlayerPrefs.GetString(OWNER_KEY) : null; }
		private set { PlayerPrefs.SetString(OWNER_KEY, value); }
	}

	/// <summary>Whether the saves also go to the web (remote) storage, kept in the device's PlayerPrefs.</summary>
	public bool RemoteStorageEnabled
	{
		get { return PlayerPrefs.GetInt(REMOTE_KEY) != 0; }
		private set { PlayerPrefs.SetInt(REMOTE_KEY, value ? 1 : 0); }
	}

	/// <summary>How many times the saves were flushed to the web.</summary>
	public int Flushes { get; private set; }

	public void Initialize(Action<bool> a_onComplete, InitializationArgs a_args)
	{
		bool conflict = !a_args.forceInit && !a_args.allowTransfer && OwnerPID != null && OwnerPID != a_args.pid;
		if (!conflict)
		{
			if (a_args.allowTransfer && OwnerPID != null && OwnerPID != a_args.pid)
			{
				s_accountObjects[a_args.pid] = new List<PersistObjectWrap>(AccountObjects(OwnerPID));
			}
			OwnerPID = a_args.pid;
			RemoteStorageEnabled = a_args.enableRemoteStorage;
			m_loaded = false;
		}
		a_onComplete(conflict);
	}

	public void EnableRemoteStorage(bool a_enable)
	{
		RemoteStorageEnabled = a_enable;
	}

	/// <summary>Keeps a_data as the owner account's saved object of context a_context, in place of the one before.</summary>
	public void SaveObject(string a_context, string a_data)
	{
		List<PersistObjectWrap> objects = AccountObjects(OwnerPID);
		objects.RemoveAll(o => o.Context == a_context);
		objects.Add(new PersistObjectWrap { Context = a_context, Data = a_data });
	}

	/// <summary>Hands over the owner account's saved objects; the second flag tells whether they were loaded before.</summary>
	public void LoadObject(Action<bool, bool, string, List<PersistObjectWrap>> a_onLoaded)
	{
		bool alreadyLoaded = m_loaded;
		m_loaded = true;
		a_onLoaded(OwnerPID != null, alreadyLoaded, OwnerPID != null ? null : "not initialized", OwnerPID != null ? new List<PersistObjectWrap>(AccountObjects(OwnerPID)) : new List<PersistObjectWrap>());
	}

	private static List<PersistObjectWrap> AccountObjects(string a_pid)
	{
		List<PersistObjectWrap> objects;
		if (!s_accountObjects.TryGetValue(a_pid, out objects))
		{
			objects = new List<PersistObjectWrap>();
			s_accountObjects[a_pid] = objects;
		}
		return objects;
	}

	public void FlushWeb(Action a_onComplete)
	{
		Flushes++;
		if (a_onComplete != null)
		{
			a_onComplete();
		}
	}
}
