/*
 * After an optional delay, it either stops the only MasterAudio playlist or starts one playlist
 * name chosen at random from a list. The name can be started as music or fired as a custom audio
 * event.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class CrossfadeToPlaylist : MonoBehaviour
{
	[SerializeField]
	protected bool m_playlistsAreCustomEventNames = false;
	[SerializeField]
	protected float m_delaySeconds = 0.0f;
	[SerializeField]
	protected bool m_stopAllPlaylist = false;
	[SerializeField]
	protected string[] m_playlists = new string[]{string.Empty};

	protected virtual void Start()
	{
		// Invoke finds the method by its string name, so renaming StartBackgroundMusic would
		// silently stop it from running.
		Invoke("StartBackgroundMusic", m_delaySeconds);
	}

	protected virtual void StartBackgroundMusic()
	{       
		if (MasterAudio.Instance == null || PlaylistController.Instances.Count == 0)
		{
			return;
		}

		PlaylistController curPlaylistC = MasterAudio.OnlyPlaylistController;
		if (curPlaylistC == null)
		{
			return;
		}

		if(m_stopAllPlaylist)
		{
			curPlaylistC.StopPlaylist(false);
			return;
		}

		if(m_playlists.Length <= 0)
		{
			return;
		}

		// The integer overload of Random.Range excludes its upper bound, so every index can be
		// picked; with the default single empty entry, nothing plays.
		string l_playlistName = m_playlists[UnityEngine.Random.Range(0, m_playlists.Length)];

		if(l_playlistName != string.Empty)
		{
			if(m_playlistsAreCustomEventNames)
			{
				AudioManager.Instance().FireEvent(l_playlistName);
			}
			else
			{
				AudioManager.Instance().StartMusic(l_playlistName);
			}
		}
	}
}
