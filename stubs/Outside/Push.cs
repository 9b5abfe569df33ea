// Stand-in for the push and local notification plugin (KIClientPN): registering gives the device a
// token; local notifications are kept in a schedule instead of being shown by the OS.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PushNotificationArgs : EventArgs
{
	public string Message;

	public override string ToString()
	{
		return Message;
	}
}

public class KIClientPN : MonoBehaviour
{
	public class LocalNotification
	{
		public string Title;
		public string Body;
		public int Seconds;
		public int ID;
	}

	private static KIClientPN s_instance;

	public event EventHandler OnRegistered;
	public event EventHandler OnUnRegistered;
	public event EventHandler OnHandleNotification;

	/// <summary>The local notifications waiting, by ID.</summary>
	public readonly Dictionary<int, LocalNotification> Scheduled = new Dictionary<int, LocalNotification>();

	public string Token { get; private set; }

	public static KIClientPN Instance()
	{
		if (s_instance == null)
		{
			GameObject owner = new GameObject("KIClientPN");
			DontDestroyOnLoad(owner);
			s_instance = owner.AddComponent<KIClientPN>();
		}
		return s_instance;
	}

	public void Register()
	{
		Token = Guid.NewGuid().ToString("N");
		if (OnRegistered != null)
		{
			OnRegistered(this, EventArgs.Empty);
		}
	}

	public void CreateLocalNotification(string a_title, string a_body, int a_seconds, int a_id, bool a_repeat)
	{
		Scheduled[a_id] = new LocalNotification { Title = a_title, Body = a_body, Seconds = a_seconds, ID = a_id };
	}

	public void CancelLocalNotification(int a_id)
	{
		Scheduled.Remove(a_id);
	}
}
