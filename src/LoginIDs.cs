/*
 * Stores three string identifiers in Unity PlayerPrefs under fixed keys and saves them to disk on
 * every assignment. GetAll and SetAll read or write all three in one call.
 */
using UnityEngine;

public static class LoginIDs
{
	public static string CID
	{
		get { return PlayerPrefs.GetString("CID"); }
		set { PlayerPrefs.SetString("CID", value); PlayerPrefs.Save(); }
	}

	public static string PID
	{
		get { return PlayerPrefs.GetString("PID"); }
		set { PlayerPrefs.SetString("PID", value); PlayerPrefs.Save(); }
	}

	public static string SupportID
	{
		get { return PlayerPrefs.GetString("SupportID"); }
		set { PlayerPrefs.SetString("SupportID", value); PlayerPrefs.Save(); }
	}

	public static void GetAll(out string a_cid, out string a_pid, out string a_supportID)
	{
		a_cid = CID;
		a_pid = PID;
		a_supportID = SupportID;
	}

	public static void SetAll(string a_cid, string a_pid, string a_supportID)
	{
		// Each property setter calls PlayerPrefs.Save, so this method saves three times.
		CID = a_cid;
		PID = a_pid;
		SupportID = a_supportID;
	}
}
