// Stand-in for the audio plugin (DarkTonic MasterAudio): its sound groups are the child objects of
// the MasterAudio object, and a sound played or a custom event fired is recorded, no sound is made.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class MasterAudio : MonoBehaviour
	{
		private static MasterAudio s_instance;

		/// <summary>The sound groups played, in order.</summary>
		public readonly List<string> PlayedSounds = new List<string>();

		/// <summary>The custom events fired, in order.</summary>
		public readonly List<string> FiredEvents = new List<string>();

		/// <summary>The MasterAudio of the scene, or null when there is none.</summary>
		public static MasterAudio Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = (MasterAudio)FindObjectOfType(typeof(MasterAudio));
				}
				return s_instance;
			}
		}

		public static MasterAudio SafeInstance
		{
			get { return Instance; }
		}

		/// <summary>The playlist controller when the scene holds exactly one, else null.</summary>
		public static PlaylistController OnlyPlaylistController
		{
			get
			{
				if (PlaylistController.Instances.Count != 1)
				{
					Debug.LogError("MasterAudio: there is not exactly one PlaylistController (" + PlaylistController.Instances.Count + ").");
					return null;
				}
				return PlaylistController.Instances[0];
			}
		}

		/// <summary>Plays a variation of the named sound group; false when there is no such group.</summary>
		public static bool PlaySound(string a_soundGroupName)
		{
			MasterAudio instance = Instance;
			if (instance == null || instance.transform.Find(a_soundGroupName) == null)
			{
				Debug.LogWarning("MasterAudio: no sound group named '" + a_soundGroupName + "'.");
				return false;
			}
			instance.PlayedSounds.Add(a_soundGroupName);
			return true;
		}

		public static void FireCustomEvent(string a_eventName, Transform a_origin)
		{
			MasterAudio instance = Instance;
			if (instance != null)
			{
				instance.FiredEvents.Add(a_eventName);
			}
		}

		/// <summary>Adds an empty sound group of that name, unless there is one already.</summary>
		public static Transform CreateSoundGroup(string a_soundGroupName)
		{
			MasterAudio instance = Instance;
			if (instance == null)
			{
				return null;
			}
			Transform group = instance.transform.Find(a_soundGroupName);
			if (group == null)
			{
				group = new GameObject(a_soundGroupName).transform;
				group.SetParent(instance.transform, false);
			}
			return group;
		}

		public static void RemoveSoundGroup(Transform a_soundGroup)
		{
			if (a_soundGroup != null)
			{
				a_soundGroup.SetParent(null, false);
				Destroy(a_soundGroup.gameObject);
			}
		}

		private void OnDestroy()
		{
			if (s_instance == this)
			{
				s_instance = null;
			}
		}
	}
}
