/*
 * Relays patching progress through five static events. Callers name an event by EventType,
 * GetHandler maps it to the matching delegate, and SendEvent invokes it with a PatchEventArgs
 * payload. If no listener is subscribed or the args are null, nothing is raised.
 */
using System;
using UnityEngine;

public static class PatchingStatus
{
	public class PatchEventArgs : EventArgs
	{
		public long m_downloadKB;
		public string m_errorCode = string.Empty;
		public uint m_elapsedSeconds;
		public string m_patchingFile = string.Empty;
		public uint m_fileProgressPercent;
		public uint m_progressPercent;
		public long m_totalDownloadSizeKB;
	}

	public enum EventType
	{
		Complete,
		Error,
		FileProgress,
		Progress,
		Started
	}

	public static event EventHandler PatchingComplete;
	public static event EventHandler PatchingError;
	public static event EventHandler PatchingFileProgress;
	public static event EventHandler PatchingProgress;
	public static event EventHandler PatchingStarted;

	/// <summary>
	/// An EventType outside the five named values yields null, which SendEvent treats the same as
	/// having no subscribers.
	/// </summary>
	public static EventHandler GetHandler(EventType a_event)
	{
		switch (a_event)
		{
			case EventType.Complete: return PatchingComplete;
			case EventType.Error: return PatchingError;
			case EventType.FileProgress: return PatchingFileProgress;
			case EventType.Progress: return PatchingProgress;
			case EventType.Started: return PatchingStarted;
			default: return null;
		}
	}

	public static void SendEvent(object a_sender, EventType a_event, PatchEventArgs a_args)
	{
		SendEvent(a_sender, GetHandler(a_event), a_args);
	}

	public static void SendEvent(object a_sender, EventHandler a_handler, PatchEventArgs a_args)
	{
		// A null payload is dropped rather than passed on, so handlers never receive null args
		// from this method.
		if (a_handler != null && a_args != null)
		{
			a_handler(a_sender, a_args);
		}
	}
}
