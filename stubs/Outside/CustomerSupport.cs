// Stand-in for the customer-support service (help desk window and ticket queue). A ticket is
// queued in memory and its window opened; with no one here to fill it in, the window closes on
// the next frame, reporting the ticket sent through OnClose.
using System;
using System.Collections.Generic;
using UnityEngine;

public class KICustomerSupport : MonoBehaviour
{
	private static KICustomerSupport s_instance;

	/// <summary>Raised when the ticket window closes; true when its ticket was sent.</summary>
	public event Action<bool> OnClose;

	/// <summary>The tickets queued, by the time they were opened.</summary>
	public readonly List<DateTime> Tickets = new List<DateTime>();

	private bool m_windowOpen;

	public static KICustomerSupport Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = FindObjectOfType<KICustomerSupport>();
			}
			if (s_instance == null)
			{
				GameObject owner = new GameObject("KICustomerSupport");
				DontDestroyOnLoad(owner);
				s_instance = owner.AddComponent<KICustomerSupport>();
			}
			return s_instance;
		}
	}

	/// <summary>Queues a ticket and opens its window; false while another ticket's window is open.</summary>
	public bool CreateSupportTicket()
	{
		if (m_windowOpen)
		{
			return false;
		}
		m_windowOpen = true;
		Tickets.Add(DateTime.UtcNow);
		Debug.Log("KICustomerSupport: support ticket " + Tickets.Count + " opened");
		return true;
	}

	private void Update()
	{
		if (m_windowOpen)
		{
			m_windowOpen = false;
			if (OnClose != null)
			{
				OnClose(true);
			}
		}
	}
}
