/*
 * Every live manager sits in a static list, joining in Awake and leaving in OnDestroy, and each
 * maps an event to one combined delegate of its handlers. NotifyEventAll walks that list and calls
 * each manager's handlers with the participant, which may be null.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's event bus: an object registers handlers for events on its own EventManager, and
/// NotifyEventAll passes an event to the handlers of every EventManager alive.
/// </summary>
public class EventManager : MonoBehaviour
{
	public delegate void EventHandler(EventParticipant a_participant, Events a_event);

	private static readonly List<EventManager> sm_managers = new List<EventManager>();

	private Dictionary<Events, EventHandler> m_handlers = new Dictionary<Events, EventHandler>();

	private void Awake()
	{
		sm_managers.Add(this);
	}

	private void OnDestroy()
	{
		sm_managers.Remove(this);
	}

	public void RegisterForEvent(Events a_event, EventHandler a_handler)
	{
		EventHandler handlers;
		m_handlers.TryGetValue(a_event, out handlers);
		// TryGetValue leaves handlers null for a new event, and null plus a handler is just that
		// handler.
		m_handlers[a_event] = handlers + a_handler;
	}

	public void UnregisterEvent(Events a_event, EventHandler a_handler)
	{
		EventHandler handlers;
		if (m_handlers.TryGetValue(a_event, out handlers))
		{
			m_handlers[a_event] = handlers - a_handler;
		}
	}

	private void NotifyEvent(Events a_event, EventParticipant a_participant)
	{
		EventHandler handlers;
		if (m_handlers.TryGetValue(a_event, out handlers) && handlers != null)
		{
			handlers(a_participant, a_event);
		}
	}

	public static void NotifyEventAll(Events a_event, EventParticipant a_participant = null)
	{
		// Loops over a copy, so a handler that creates or destroys a manager does not change the
		// list mid-loop.
		foreach (EventManager manager in sm_managers.ToArray())
		{
			if (manager != null)
			{
				manager.NotifyEvent(a_event, a_participant);
			}
		}
	}
}
