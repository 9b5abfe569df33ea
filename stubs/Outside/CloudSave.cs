// Stand-in for the platform's cloud-save client (PersistClient): remembers, in memory, which account
// the device's saved objects belong to, reports a conflict when another account initializes without
// forcing or transferring, and hands the saved objects back on load. No network: a flush only
// counts.
using System;
using System.Collections.Generic;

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

	private static readonly PersistClient s_instance = new PersistClient();

	private readonly List<PersistObjectWrap> m_objects = new List<PersistObjectWrap>();
	private bool m_loaded;

	public static PersistClient Instance()
	{
		return s_instance;
	}

	/// <summary>The account the device's saved objects belong to; null before the first init.</summary>
	public string OwnerPID { get; private set; }

	/// <summary>Whether the saves also go to the web (remote) storage.</summary>
	public bool RemoteStorageEnabled { get; private set; }

	/// <summary>How many times the saves were flushed to the web.</summary>
	public int Flushes { get; private set; }

	public void Initialize(Action<bool> a_onComplete, InitializationArgs a_args)
	{
		bool conflict = !a_args.forceInit && !a_args.allowTransfer && OwnerPID != null && OwnerPID != a_args.pid;
		if (!conflict)
		{
			if (OwnerPID != a_args.pid && !a_args.allowTransfer)
			{
				m_objects.Clear();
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

	/// <summary>Hands over the saved objects; the second flag tells whether they were loaded before.</summary>
	public void LoadObject(Action<bool, bool, string, List<PersistObjectWrap>> a_onLoaded)
	{
		bool alreadyLoaded = m_loaded;
		m_loaded = true;
		a_onLoaded(OwnerPID != null, alreadyLoaded, OwnerPID != null ? null : "not initialized", new List<PersistObjectWrap>(m_objects));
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
