using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Platform.Logging;
using UnityEngine;

/// <summary>
/// Plays sound groups, music playlists and custom events through the audio plugin (MasterAudio).
/// A sound group is loaded from its bank on first use and stays until RemoveUnneededSoundGroups.
/// </summary>
public class AudioManager : PlatformAudioManager
{
	private static AudioManager sm_instance;

	private Dictionary<string, int> m_loadedGroups = new Dictionary<string, int>();

	/// <summary>When set, RemoveUnneededSoundGroups unloads the groups not in DontRemoveGroups.</summary>
	public bool UnloadItems { get; set; }

	/// <summary>The sound groups that stay loaded when the others are removed.</summary>
	public List<string> DontRemoveGroups { get; set; }

	public static AudioManager Instance()
	{
		return sm_instance;
	}

	private void Awake()
	{
		sm_instance = this;
		DontRemoveGroups = new List<string>();
	}

	private void OnDestroy()
	{
		if (sm_instance == this)
		{
			sm_instance = null;
		}
	}

	/// <summary>
	/// Loads the sound group from its bank into the audio plugin, unless it is loaded.
	/// </summary>
	public void Preload(string a_soundGroup, int a_soundBank)
	{
		if (string.IsNullOrEmpty(a_soundGroup) || a_soundBank == (int)SoundBank.kNone || MasterAudio.SafeInstance == null)
		{
			return;
		}
		MasterAudio.CreateSoundGroup(a_soundGroup);
		m_loadedGroups[a_soundGroup] = a_soundBank;
	}

	public void Play(string a_soundGroup, int a_soundBank)
	{
		if (string.IsNullOrEmpty(a_soundGroup) || a_soundBank == (int)SoundBank.kNone)
		{
			return;
		}
		Preload(a_soundGroup, a_soundBank);
		MasterAudio.PlaySound(a_soundGroup);
	}

	public void Play(string a_soundGroup, SoundBank a_soundBank)
	{
		Play(a_soundGroup, (int)a_soundBank);
	}

	/// <summary>
	/// Switches the scene's playlist controller to the named playlist.
	/// </summary>
	public void StartMusic(string a_playlistName)
	{
		if (MasterAudio.SafeInstance == null || PlaylistController.Instances.Count == 0)
		{
			Logger.LogWarning("AudioManager", "No playlist controller to start " + a_playlistName);
			return;
		}
		PlaylistController.Instances[0].ChangePlaylist(a_playlistName);
	}

	public void FireEvent(string a_eventName)
	{
		MasterAudio.FireCustomEvent(a_eventName, transform);
	}

	/// <summary>
	/// When UnloadItems is set, removes the loaded sound groups that are not in DontRemoveGroups.
	/// </summary>
	public void RemoveUnneededSoundGroups()
	{
		if (!UnloadItems || MasterAudio.SafeInstance == null)
		{
			return;
		}
		foreach (string group in new List<string>(m_loadedGroups.Keys))
		{
			if (!DontRemoveGroups.Contains(group))
			{
				MasterAudio.RemoveSoundGroup(MasterAudio.SafeInstance.transform.Find(group));
				m_loadedGroups.Remove(group);
			}
		}
		UnloadItems = false;
	}
}
