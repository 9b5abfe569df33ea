// Engine stand-in: Time (advanced by Engine.Frame), Random (seedable), Input (settable by a test or
// host), Screen, Application (scene loads, Quit) and Debug (writes to standard output).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		static float s_time;
		static float s_deltaTime;
		static float s_realtime;
		static int s_frameCount;
		internal static float s_levelLoadTime;

		public static float timeScale = 1.0f;

		public static float time { get { return s_time; } }
		public static float deltaTime { get { return s_deltaTime; } }
		public static float unscaledDeltaTime { get { return Engine.FrameTime; } }
		public static float realtimeSinceStartup { get { return s_realtime; } }
		public static float timeSinceLevelLoad { get { return s_time - s_levelLoadTime; } }
		public static int frameCount { get { return s_frameCount; } }

		internal static void Advance(float a_frameTime)
		{
			++s_frameCount;
			s_deltaTime = a_frameTime * timeScale;
			s_time += s_deltaTime;
			s_realtime += a_frameTime;
		}

		internal static void ResetClock()
		{
			s_time = 0;
			s_deltaTime = 0;
			s_realtime = 0;
			s_frameCount = 0;
			s_levelLoadTime = 0;
			timeScale = 1.0f;
		}
	}

	public static class Random
	{
		static System.Random s_random = new System.Random();
		static int s_seed = Environment.TickCount;

		public static int seed
		{
			get { return s_seed; }
			set
			{
				s_seed = value;
				s_random = new System.Random(value);
			}
		}

		public static float value
		{
			get { return (float)s_random.NextDouble(); }
		}

		/// <summary>An int from a_min up to but not including a_max (a_min when they are equal).</summary>
		public static int Range(int a_min, int a_max)
		{
			if (a_max <= a_min)
			{
				return a_min;
			}
			return s_random.Next(a_min, a_max);
		}

		/// <summary>A float from a_min to a_max, both included.</summary>
		public static float Range(float a_min, float a_max)
		{
			return a_min + (float)s_random.NextDouble() * (a_max - a_min);
		}
	}

	public enum KeyCode
	{
		Escape = 27
	}

	/// <summary>
	/// Holds no fields in this stub, unlike Unity's Touch, which carries a finger id, a position
	/// and a phase.
	/// </summary>
	public struct Touch
	{
	}

	/// <summary>Input as state: a test or the host sets the keys, touches and mouse that the game reads.</summary>
	public static class Input
	{
		public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
		public static readonly List<Touch> Touches = new List<Touch>();
		public static Vector3 mousePosition;

		public static int touchCount
		{
			get { return Touches.Count; }
		}

		/// <summary>
		/// True for as long as the key stays in KeysDown, on every frame; Unity returns true only
		/// in the frame the key is first pressed.
		/// </summary>
		public static bool GetKeyDown(KeyCode a_key)
		{
			return KeysDown.Contains(a_key);
		}
	}

	public enum ScreenOrientation
	{
		Portrait = 1,
		AutoRotation = 5
	}

	public enum ThreadPriority
	{
		Normal = 2,
		High = 4
	}

	public static class SystemInfo
	{
		/// <summary>The memory of this machine in megabytes.</summary>
		public static int systemMemorySize
		{
			get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Plain fields with fixed defaults that a test may overwrite; Unity's width and height are
		/// read-only and report the real screen.
		/// </summary>
		public static int width = 640;
		public static int height = 1136;
		public static bool autorotateToPortrait = true;
		public static bool autorotateToPortraitUpsideDown = true;
		public static bool autorotateToLandscapeLeft = true;
		public static bool autorotateToLandscapeRight = true;
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public static class Application
	{
		internal static bool s_quitRequested;
		internal static string s_loadedLevelName = "";
		internal static int s_pendingLevel;
		static string s_persistentDataPath;

		public static readonly List<string> OpenedURLs = new List<string>();

		public static ThreadPriority backgroundLoadingPriority = ThreadPriority.Normal;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage systemLanguage = SystemLanguage.English;

		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isQuitRequested { get { return s_quitRequested; } }
		public static string loadedLevelName { get { return s_loadedLevelName; } }
		/// <summary>StreamingAssets ships in the resources folder.</summary>
		public static string streamingAssetsPath { get { return System.IO.Path.Combine(Resources.RootPath, "StreamingAssets"); } }

		/// <summary>Where saved player files go; a test may point it at a folder of its own.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (s_persistentDataPath == null)
				{
					s_persistentDataPath = System.IO.Path.Combine(AppContext.BaseDirectory, "persistent");
				}
				System.IO.Directory.CreateDirectory(s_persistentDataPath);
				return s_persistentDataPath;
			}
			set { s_persistentDataPath = value; }
		}

		public static bool HasProLicense()
		{
			return false;
		}

		/// <summary>
		/// Only logs, sets the flag and sends OnApplicationQuit once; the process keeps running,
		/// unlike a Unity player, which closes.
		/// </summary>
		public static void Quit()
		{
			Debug.Log("Application.Quit()");
			if (!s_quitRequested)
			{
				s_quitRequested = true;
				Engine.SendToAll("OnApplicationQuit");
			}
		}

		public static void OpenURL(string a_url)
		{
			Debug.Log("Application.OpenURL(" + a_url + ")");
			OpenedURLs.Add(a_url);
		}

		public static void LoadLevel(string a_name)
		{
			Engine.QueueSceneLoad(a_name, SceneManagement.SceneManager.BuildIndexOf(a_name));
		}

		public static AsyncOperation LoadLevelAsync(string a_name)
		{
			return Engine.QueueSceneLoad(a_name, SceneManagement.SceneManager.BuildIndexOf(a_name));
		}
	}

	public enum SystemLanguage
	{
		English = 10
	}

	public static class Debug
	{
		public static void Log(object a_message)
		{
			Console.WriteLine(a_message);
		}

		public static void LogWarning(object a_message)
		{
			Console.WriteLine("Warning: " + a_message);
		}

		public static void LogError(object a_message)
		{
			Console.WriteLine("Error: " + a_message);
		}

		public static void LogException(Exception a_exception)
		{
			Console.WriteLine("Exception: " + a_exception);
		}
	}
}
