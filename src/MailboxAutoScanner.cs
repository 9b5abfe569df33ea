using System;
using Platform.Utility;
using System.Collections;
using System.Collections.Generic;
using Platform.Mailbox;
using UnityEngine;

/// <summary>
/// Scans the player's mailbox in the background, every SCAN_SECONDS while not paused, and keeps the
/// messages it found.
/// </summary>
public class MailboxAutoScanner : MonoSingleton<MailboxAutoScanner>
{
	private const float SCAN_SECONDS = 30.0f;

	private readonly List<Message> m_messages = new List<Message>();
	private Coroutine m_scanCR;

	public bool Paused { get; set; }

	public void StartScanning()
	{
		if (m_scanCR == null)
		{
			m_scanCR = StartCoroutine(ScanCR());
		}
	}

	private IEnumerator ScanCR()
	{
		while (true)
		{
			if (!Paused)
			{
				m_messages.Clear();
				m_messages.AddRange(Client.Instance().GetMessages());
			}
			yield return new WaitForSeconds(SCAN_SECONDS);
		}
	}

	/// <summary>Forgets the message a_key, which the mailbox deleted.</summary>
	public void DeleteMessage(string a_key, Action<bool, string> a_callback)
	{
		bool removed = m_messages.RemoveAll(m => m.Key == a_key) > 0;
		if (a_callback != null)
		{
			a_callback(removed, a_key);
		}
	}
}
