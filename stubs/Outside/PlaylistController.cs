// Stand-in for the audio plugin's (DarkTonic MasterAudio) music player: it keeps which playlist is
// playing; no sound is made.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class PlaylistController : MonoBehaviour
	{
		/// <summary>The playlist controllers of the scene.</summary>
		public static readonly List<PlaylistController> Instances = new List<PlaylistController>();

		private string m_currentPlaylist = string.Empty;
		private bool m_playing;

		public string CurrentPlaylistName { get { return m_currentPlaylist; } }

		public bool PlaylistIsPlaying { get { return m_playing; } }

		private void Awake()
		{
			Instances.Add(this);
		}

		private void OnDestroy()
		{
			Instances.Remove(this);
		}

		public void ChangePlaylist(string a_playlistName)
		{
			m_currentPlaylist = a_playlistName;
			m_playing = true;
		}

		public void StopPlaylist(bool a_onlyFadeOut = false)
		{
			m_playing = false;
		}
	}
}
