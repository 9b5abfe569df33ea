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
		public static float fixedDeltaTime = 0.02f;
		public static float maximumDeltaTime = 0.3333333f;

		public static float time { get { return s_time; } }
		public static float deltaTime { get { return s_deltaTime; } }
		public static float smoothDeltaTime { get { return s_deltaTime; } }
		public static float unscaledDeltaTime { get { return Engine.FrameTime; } }
		public static float unscaledTime { get { return s_realtime; } }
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

		public static void InitState(int a_seed)
		{
			seed = a_seed;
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

		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = Range(0.0f, Mathf.PI * 2.0f);
				float radius = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1.0f, 1.0f);
				float angle = Range(0.0f, Mathf.PI * 2.0f);
				float r = Mathf.Sqrt(1 - z * z);
				return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
			}
		}

		public static Vector3 insideUnitSphere
		{
			get { return onUnitSphere * Mathf.Pow(value, 1.0f / 3.0f); }
		}

		public static Quaternion rotation
		{
			get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); }
		}
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		A = 97,
		D = 100,
		S = 115,
		W = 119,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Mouse0 = 323,
		Mouse1 = 324
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	/// <summary>Input as state: a test or the host sets the keys, touches and mouse that the game reads.</summary>
	public static class Input
	{
		public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
		public static readonly HashSet<KeyCode> KeysHeld = new HashSet<KeyCode>();
		public static readonly List<Touch> Touches = new List<Touch>();
		public static Vector3 mousePosition;
		public static bool multiTouchEnabled = true;

		public static int touchCount
		{
			get { return Touches.Count; }
		}

		public static Touch GetTouch(int a_index)
		{
			return Touches[a_index];
		}

		public static bool GetKeyDown(KeyCode a_key)
		{
			return KeysDown.Contains(a_key);
		}

		public static bool GetKey(KeyCode a_key)
		{
			return KeysHeld.Contains(a_key) || KeysDown.Contains(a_key);
		}

		public static bool GetKeyUp(KeyCode a_key)
		{
			return false;
		}

		public static bool GetMouseButton(int a_button)
		{
			return GetKey(a_button == 0 ? KeyCode.Mouse0 : KeyCode.Mouse1);
		}

		public static bool GetMouseButtonDown(int a_button)
		{
			return GetKeyDown(a_button == 0 ? KeyCode.Mouse0 : KeyCode.Mouse1);
		}
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
		Landscape = 3
	}

	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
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
		public static int width = 640;
		public static int height = 1136;
		public static float dpi = 326;
		public static bool autorotateToPortrait = true;
		public static bool autorotateToPortraitUpsideDown = true;
		public static bool autorotateToLandscapeLeft = true;
		public static bool autorotateToLandscapeRight = true;
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
		public static bool fullScreen = true;
		public static int sleepTimeout = -1;
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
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
		internal static int s_loadedLevel;
		internal static int s_pendingLevel;
		static string s_persistentDataPath;

		public static readonly List<string> OpenedURLs = new List<string>();

		public static ThreadPriority backgroundLoadingPriority = ThreadPriority.Normal;
		public static int targetFrameRate = 60;
		public static bool runInBackground;
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string version = "1.0";
		public static string bundleIdentifier = "com.game.app";
		public static string unityVersion = "4.6.0";
		public static SystemLanguage systemLanguage = SystemLanguage.English;

		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.IPhonePlayer || platform == RuntimePlatform.Android; } }
		public static bool isQuitRequested { get { return s_quitRequested; } }
		public static string loadedLevelName { get { return s_loadedLevelName; } }
		public static int loadedLevel { get { return s_loadedLevel; } }
		public static bool isLoadingLevel { get { return Engine.s_pendingScene != null; } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		/// <summary>StreamingAssets ships in the resources folder.</summary>
		public static string streamingAssetsPath { get { return System.IO.Path.Combine(Resources.RootPath, "StreamingAssets"); } }
		public static string temporaryCachePath { get { return System.IO.Path.GetTempPath(); } }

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

		public static void LoadLevel(int a_index)
		{
			Engine.QueueSceneLoad(SceneManagement.SceneManager.NameOf(a_index), a_index);
		}

		public static AsyncOperation LoadLevelAsync(string a_name)
		{
			return Engine.QueueSceneLoad(a_name, SceneManagement.SceneManager.BuildIndexOf(a_name));
		}

		public static AsyncOperation LoadLevelAsync(int a_index)
		{
			return Engine.QueueSceneLoad(SceneManagement.SceneManager.NameOf(a_index), a_index);
		}
	}

	public enum SystemLanguage
	{
		English = 10,
		French = 14,
		German = 15,
		Spanish = 34,
		Unknown = 42
	}

	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Debug
	{
		public static bool isDebugBuild = true;

		public static void Log(object a_message)
		{
			Console.WriteLine(a_message);
		}

		public static void Log(object a_message, Object a_context)
		{
			Log(a_message);
		}

		public static void LogWarning(object a_message)
		{
			Console.WriteLine("Warning: " + a_message);
		}

		public static void LogWarning(object a_message, Object a_context)
		{
			LogWarning(a_message);
		}

		public static void LogError(object a_message)
		{
			Console.WriteLine("Error: " + a_message);
		}

		public static void LogError(object a_message, Object a_context)
		{
			LogError(a_message);
		}

		public static void LogException(Exception a_exception)
		{
			Console.WriteLine("Exception: " + a_exception);
		}

		public static void LogFormat(string a_format, params object[] a_args)
		{
			Log(string.Format(a_format, a_args));
		}

		public static void LogErrorFormat(string a_format, params object[] a_args)
		{
			LogError(string.Format(a_format, a_args));
		}

		public static void LogWarningFormat(string a_format, params object[] a_args)
		{
			LogWarning(string.Format(a_format, a_args));
		}

		public static void Assert(bool a_condition, object a_message = null)
		{
			if (!a_condition)
			{
				LogError("Assertion failed: " + a_message);
			}
		}
	}
}
