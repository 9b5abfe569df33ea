using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Loads the game's assets from the resources: by template ID through the asset manifest, or by
/// path. One lives at a time (Instance()); it starts, loading the manifest, on first use.
/// AssetFactoryPatcher derives from it to load from patched asset bundles first.
/// </summary>
public partial class AssetFactory : MonoBehaviour
{
	private const string SUBSYSTEM = "AssetFactory";

	public delegate void LoadDelegate(UnityEngine.Object a_asset);

	private static AssetFactory sm_instance;

	private bool m_bStarted;

	public AssetManifest Assets { get; protected set; }

	public virtual bool BundlesEnabled
	{
		get { return false; }
	}

	/// <summary>
	/// The factory in the scene, or a new patcher on an object that survives scene loads.
	/// </summary>
	public static AssetFactory Instance()
	{
		if (sm_instance == null)
		{
			sm_instance = FindObjectOfType<AssetFactory>();
			if (sm_instance == null)
			{
				GameObject owner = new GameObject(SUBSYSTEM);
				DontDestroyOnLoad(owner);
				sm_instance = owner.AddComponent<AssetFactoryPatcher>();
			}
			sm_instance.Start();
		}
		return sm_instance;
	}

	/// <summary>
	/// Initializes the factory once, whether Unity or a caller starts it.
	/// </summary>
	public void Start()
	{
		if (!m_bStarted)
		{
			m_bStarted = true;
			Initialize();
		}
	}

	/// <summary>
	/// Loads the asset manifest that the resources hold.
	/// </summary>
	public virtual void Initialize()
	{
		TextAsset assetList = Resources.Load<TextAsset>(ToResourcePath(AssetManifest.MANIFEST_FILES[(int)ManifestType.JSON]));
		if (assetList == null)
		{
			ReportErrorToLog("Failed to load asset manifests");
			return;
		}
		AssetManifest manifest = new AssetManifest();
		manifest.Load(assetList, Resources.Load<TextAsset>(ToResourcePath(AssetManifest.REF_MANIFEST_FILES[(int)ManifestType.JSON])), ManifestType.JSON);
		Assets = manifest;
	}

	public void ReportErrorToLog(string a_message)
	{
		LogError(a_message);
	}

	/// <summary>
	/// The path of the asset with template ID a_id, or null (logged when a_logError).
	/// </summary>
	public AssetPath FindAssetPath(int a_id, bool a_logError)
	{
		AssetPath path = Assets != null ? Assets.GetAssetPath(a_id) : null;
		if (path == null && a_logError)
		{
			LogError("No asset with template ID {0} in the asset manifest", a_id);
		}
		return path;
	}

	/// <summary>
	/// The template ID that reference ID a_refID stands for, or tid.NULL (logged when a_logError).
	/// </summary>
	public int FindIDByRefID(int a_refID, bool a_logError)
	{
		int id = Assets != null ? Assets.GetIDByRefID(a_refID) : tid.NULL;
		if (tid.IsNull(id) && a_logError)
		{
			LogError("No asset with reference ID {0} in the asset manifest", a_refID);
		}
		return id;
	}

	public T LoadAsset<T>(int a_id) where T : UnityEngine.Object
	{
		AssetPath path = FindAssetPath(a_id, true);
		return path != null ? LoadAsset<T>(path.FileName) : null;
	}

	public T LoadAsset<T>(string a_path) where T : UnityEngine.Object
	{
		AssetPath path = new AssetPath(a_path);
		ValidateLoadAssetPath(path);
		return LoadAssetNoValidate<T>(path, "LoadAsset");
	}

	/// <summary>
	/// Throws when a_assetPath names no file.
	/// </summary>
	public static void ValidateLoadAssetPath(AssetPath a_assetPath)
	{
		if (a_assetPath == null || string.IsNullOrEmpty(a_assetPath.FileName))
		{
			throw new ArgumentException("An asset load needs a file name.");
		}
	}

	/// <summary>
	/// The variant of the asset for the device language, &lt;folder&gt;/&lt;Language&gt;/&lt;file&gt;,
	/// when the manifest lists one; else a_assetPath.
	/// </summary>
	protected AssetPath GetLocalizedAssetPath(AssetPath a_assetPath)
	{
		string localized = Path.Combine(Path.GetDirectoryName(a_assetPath.FileName), Application.systemLanguage.ToString(), Path.GetFileName(a_assetPath.FileName)).Replace('\\', '/');
		return Assets != null && Assets.Contains(localized) ? new AssetPath(localized) : a_assetPath;
	}

	protected virtual T LoadAssetNoValidate<T>(AssetPath a_assetPath, string a_callerName, bool localize = true) where T : UnityEngine.Object
	{
		if (localize)
		{
			a_assetPath = GetLocalizedAssetPath(a_assetPath);
		}
		T asset = ConvertToType<T>(Resources.Load(ToResourcePath(a_assetPath.FileName)), false);
		if (asset == null)
		{
			LogError("{0} found no {1} at {2}", a_callerName, typeof(T).Name, a_assetPath);
		}
		return asset;
	}

	/// <summary>
	/// Loads the asset in the background, then hands it (null if none) to a_delegate.
	/// </summary>
	public virtual IEnumerator AsyncLoadAsset<T>(AssetPath a_assetPath, LoadDelegate a_delegate = null) where T : UnityEngine.Object
	{
		ValidateLoadAssetPath(a_assetPath);
		AsyncOperation request = AsyncLoadAssetNoValidate<T>(a_assetPath);
		yield return request;
		T asset = GetAssetFromAsyncRequest<T>(request);
		if (asset == null)
		{
			LogStatus("AsyncLoadAsset found no asset named {0}", a_assetPath);
		}
		if (a_delegate != null)
		{
			a_delegate(asset);
		}
	}

	protected virtual AsyncOperation AsyncLoadAssetNoValidate<T>(AssetPath a_assetPath, bool localize = true) where T : UnityEngine.Object
	{
		if (localize)
		{
			a_assetPath = GetLocalizedAssetPath(a_assetPath);
		}
		return Resources.LoadAsync(ToResourcePath(a_assetPath.FileName));
	}

	protected virtual T GetAssetFromAsyncRequest<T>(AsyncOperation a_request) where T : UnityEngine.Object
	{
		ResourceRequest request = a_request as ResourceRequest;
		return request != null ? ConvertToType<T>(request.asset, true) : null;
	}

	/// <summary>
	/// a_asset as a T: itself, or for a component type the T on the loaded GameObject; null (logged
	/// when a_logFailure) when it is neither.
	/// </summary>
	public static T ConvertToType<T>(UnityEngine.Object a_asset, bool a_logFailure) where T : UnityEngine.Object
	{
		T result = a_asset as T;
		GameObject go = a_asset as GameObject;
		if (result == null && go != null && typeof(Component).IsAssignableFrom(typeof(T)))
		{
			result = go.GetComponent(typeof(T)) as T;
		}
		if (result == null && a_asset != null && a_logFailure)
		{
			LogError("{0} is not a {1}", a_asset.name, typeof(T).Name);
		}
		return result;
	}

	/// <summary>
	/// The resources path of a file: the file name without its extension.
	/// </summary>
	private static string ToResourcePath(string a_fileName)
	{
		return Path.ChangeExtension(a_fileName, null);
	}

	public static void LogStatus(string a_format, params object[] a_args)
	{
		Platform.Logging.Logger.LogStatus(SUBSYSTEM, Format(a_format, a_args));
	}

	public static void LogWarning(string a_format, params object[] a_args)
	{
		Platform.Logging.Logger.LogWarning(SUBSYSTEM, Format(a_format, a_args));
	}

	public static void LogError(string a_format, params object[] a_args)
	{
		Platform.Logging.Logger.LogError(SUBSYSTEM, Format(a_format, a_args));
	}

	/// <summary>
	/// Logs a_message as a warning when a_condition fails.
	/// </summary>
	public static void LogAssert(bool a_condition, string a_message)
	{
		if (!a_condition)
		{
			LogWarning(a_message);
		}
	}

	/// <summary>
	/// Logs the message as an error when a_condition fails.
	/// </summary>
	public static void LogErrorAssert(bool a_condition, string a_format, params object[] a_args)
	{
		if (!a_condition)
		{
			LogError(a_format, a_args);
		}
	}

	private static string Format(string a_format, object[] a_args)
	{
		return a_args == null || a_args.Length == 0 ? a_format : string.Format(a_format, a_args);
	}
}
