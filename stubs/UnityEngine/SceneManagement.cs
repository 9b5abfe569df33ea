// Engine stand-in: SceneManager (scene loads go through Engine: the objects not kept by
// DontDestroyOnLoad are unloaded; scenes themselves hold nothing) and the Social API's front,
// whose platform a sign-in stand-in sets.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0
	}

	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager
	{
		/// <summary>The scene names in build order, as the build settings list them.</summary>
		public static readonly List<string> BuildScenes = new List<string>();

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		internal static int BuildIndexOf(string a_name)
		{
			return BuildScenes.IndexOf(a_name);
		}

		internal static void RaiseSceneLoaded(string a_name, int a_index)
		{
			if (sceneLoaded != null)
			{
				sceneLoaded(new Scene { name = a_name, buildIndex = a_index }, LoadSceneMode.Single);
			}
		}

		public static void LoadScene(string a_name)
		{
			Application.LoadLevel(a_name);
		}

		public static AsyncOperation LoadSceneAsync(string a_name)
		{
			return Application.LoadLevelAsync(a_name);
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public enum UserState
	{
		Online = 0,
		Offline = 3
	}

	public interface IUserProfile
	{
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		IUserProfile[] friends { get; }
		bool authenticated { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		/// <summary>The social platform in use; a sign-in stand-in sets it.</summary>
		public static ISocialPlatform Active { get; set; }

		public static ILocalUser localUser
		{
			get { return Active == null ? null : Active.localUser; }
		}
	}
}
