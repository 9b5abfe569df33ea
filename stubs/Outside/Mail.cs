// Stand-in for the platform's mail service (Platform.Mailbox): one inbox per account ID, kept in
// memory. A message sent to a known account lands in its inbox; unknown recipients come back as
// unresolved, the answer coming on the next frame. The client reads and deletes the mail of the
// account signed in when it initialized.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Platform.Mailbox
{
	public class Attachment
	{
		/// <summary>The payload, one JSON object a part, for example {"sku": 5}.</summary>
		public List<JObject> JSON = new List<JObject>();
		public string Action;
		public bool Consumed;
	}

	public class Message
	{
		public string Key;
		public string Sender;
		public string Subject;
		public string Body;
		public string Category;
		public string Icon;
		/// <summary>Epoch seconds, as text.</summary>
		public string CreateTime;
		public long ExpirationTime;
		public int DaysUntilExpiration;
		public bool HighPriority;
		public bool Unread;
		public List<Attachment> Attachments = new List<Attachment>();
	}

	public class Client
	{
		public delegate void SendMessageCallback(bool a_success, List<string> a_unresolvedRecipients);

		private static readonly Client s_instance = new Client();
		private static readonly Dictionary<string, List<Message>> s_inboxes = new Dictionary<string, List<Message>>();

		public static Client Instance()
		{
			return s_instance;
		}

		/// <summary>The account whose mail this client reads; null before Initialize.</summary>
		public string Owner { get; private set; }

		/// <summary>Opens the mailbox of the account signed in on device a_cid.</summary>
		public void Initialize(string a_cid, string a_providerName)
		{
			Owner = Social.localUser != null ? Social.localUser.id : a_cid;
		}

		/// <summary>The inbox of account a_id.</summary>
		public static List<Message> Inbox(string a_id)
		{
			List<Message> inbox;
			if (!s_inboxes.TryGetValue(a_id, out inbox))
			{
				inbox = new List<Message>();
				s_inboxes[a_id] = inbox;
			}
			return inbox;
		}

		public List<Message> GetMessages()
		{
			return Owner == null ? new List<Message>() : Inbox(Owner);
		}

		public void DeleteMessage(string a_key, Action<bool, string> a_callback)
		{
			bool deleted = Owner != null && Application.internetReachability != NetworkReachability.NotReachable && Inbox(Owner).RemoveAll(m => m.Key == a_key) > 0;
			if (a_callback != null)
			{
				a_callback(deleted, a_key);
			}
		}

		public void SendMessage(Message a_message, string[] a_to, SendMessageCallback a_callback)
		{
			List<string> unresolved = new List<string>();
			bool online = Owner != null && Application.internetReachability != NetworkReachability.NotReachable;
			foreach (string to in a_to)
			{
				if (online && SocialServer.FindByPID(to) != null)
				{
					Inbox(to).Add(a_message);
				}
				else
				{
					unresolved.Add(to);
				}
			}
			if (a_callback != null)
			{
				NextFrame.Run(() => a_callback(online && unresolved.Count < a_to.Length, unresolved));
			}
		}
	}
}
