using UnityEngine;
using System.Collections;
using Platform.Logging;
using Platform.Utility;
using System.Diagnostics;
using System.Collections.Generic;
using DarkTonic.MasterAudio;


public class LevelLoader : MonoBehaviour
{
	private const int LOADING_LOGO_TID = 752636067;

	private const int LOADING_SCREEN_ANIM_TID = 1932477737;

    private const float WAIT_FOR_LOAD_PERCENT = 0.75f;

    /// <summary>
    /// A list of SoundGroups that are kept when purging the Audio Manager / Master audio state.
    /// </summary>
    private static readonly string[] m_DontUnloadSoundGroups =
    { 
        "UI_TitleScreen_StartButton",
        "UI_StarMap_Meowish_View",
    };


	private GameObject m_loadingAnimObject;

    [SerializeField] float m_autoHideTime = 0.5f;

	private bool m_loadingScreenActive;

	public bool LoadingScreenActive { get { return m_loadingScreenActive; } }

	public static LevelLoader Instance
    {
		get
        {
			return Singleton<LevelLoader>.Instance();
		}
	}

	private void PurgeSoundGroups()
    {
        if (GlobalMethods.IsLowMemDevice() == false)
        {
            return;
        }

        if (AudioManager.Instance() != null)
        {
            AudioManager.Instance().UnloadItems = true;
            AudioManager.Instance().DontRemoveGroups = new System.Collections.Generic.List<string>(m_DontUnloadSoundGroups);        
            AudioManager.Instance().RemoveUnneededSoundGroups();
        }

        //remove unneeded sound groups, set the list of unaffected sound groups and the resources will be unloaded as well on remove
        if (MasterAudio.SafeInstance != null)
        {
            List<Transform> soundGroup = new List<Transform>();

            foreach (Transform bus in MasterAudio.SafeInstance.gameObject.transform)
            {
                soundGroup.Add(bus);
            }

            foreach (Transform bus in soundGroup)
            {
                bool removeSoundGroup = true;
                if (bus != null)
                {
                    for (int index = 0; index < m_DontUnloadSoundGroups.Length && removeSoundGroup != false; ++index)
                    {
                        if (m_DontUnloadSoundGroups[index].CompareTo(bus.name) == 0)
                        {
                            removeSoundGroup = false;
                        }
                    }
                }
                if (removeSoundGroup)
                {
                    AudioSource[] sources = bus.GetComponentsInChildren<AudioSource>();
                    if (sources != null)
                    {
                        foreach (AudioSource source in sources)
                        {
                            Resources.UnloadAsset(source.clip);
                        }
                    }

                    //remove the sound group along with the loaded resources because they won't be needed after the scene is loaded
                    MasterAudio.RemoveSoundGroup(bus);
                }
            }
        }
    }

	public void ShowLoadingAnimation()
	{
		if (m_loadingAnimObject == null)
		{
			m_loadingAnimObject = AssetCacher.Instance().CacheAsset(LOADING_SCREEN_ANIM_TID, 1, AssetCacher.FlushMethod.Remove);

			if (m_loadingAnimObject != null)
			{
				GameObject globalScript = GameObject.Find("_GlobalScripts");
				m_loadingAnimObject = Instantiate(m_loadingAnimObject) as GameObject;
				if (globalScript != null)
				{
					m_loadingAnimObject.transform.SetParent(globalScript.transform);
				}
				m_loadingAnimObject.transform.SetAsLastSibling();
			}
		}
	}

    //let's disable the Raycast during the loading, should the top view not block the mouse events.
    public void DisableTapping()
    {
		GameObject canvasRoot = GameObject.Find("Root");
		if (canvasRoot != null)
        {
			//disable graphic raycast
			UnityEngine.UI.GraphicRaycaster graphRaycast = canvasRoot.GetComponent<UnityEngine.UI.GraphicRaycaster>();
			if (graphRaycast != null)
			{
                graphRaycast.enabled = false;
            }
		}
    }
	
	public void HideLoadingAnimation(float time = 0.0f)
	{
		if (m_loadingAnimObject != null)
		{
			StartCoroutine(HideLoadingAnimationCR(time));
		}
	}

	private IEnumerator HideLoadingAnimationCR(float time = 0.0f)
	{
		yield return new WaitForSeconds(time);
		m_loadingScreenActive = false;

		if (m_loadingAnimObject != null)
		{
			ImageTextureUnloader imageUnloader = m_loadingAnimObject.GetComponent<ImageTextureUnloader>();
			if (imageUnloader != null)
			{
				imageUnloader.UnloadImages();
			}
			
			Destroy(m_loadingAnimObject);
		}
	}

	public void LoadLevel(string level, bool autoShowLoadingAnim = true, bool autoHideLoadingAnim = true) 
	{
		Stopwatch sw = Stopwatch.StartNew();
		DisableTapping();
		sw.Stop();
		Logger.LogStatus("LevelLoader", "DisableTapping op time = " + sw.ElapsedMilliseconds);
		sw = Stopwatch.StartNew();
		PurgeSoundGroups();
		sw.Stop();
		Logger.LogStatus("LevelLoader", "PurgeSoundGroups op time = " + sw.ElapsedMilliseconds);
		StartCoroutine(DoLoadLevel(level, autoShowLoadingAnim, autoHideLoadingAnim));
	}

	private IEnumerator DoLoadLevel(string a_sLevel, bool a_autoShowLoadingAnim, bool a_autoHideLoadingAnim)
	{
		Stopwatch opTime = Stopwatch.StartNew();
		ThreadPriority currPriority = Application.backgroundLoadingPriority;
		Application.backgroundLoadingPriority = ThreadPriority.High;

		Logger.LogStatus("LevelLoader", string.Format("loading scene {0}", a_sLevel));

		if (a_autoShowLoadingAnim)
		{
			ShowLoadingAnimation();
		}
		m_loadingScreenActive = true;

		if (LoginManager.HasInstance)
		{
			LoginManager.Instance.ResetTokens();
		}

		opTime.Stop();
		Logger.LogStatus("LevelLoader", "Showing loading screen op time = " + opTime.ElapsedMilliseconds);

#if !UNITY_EDITOR
		yield return new WaitForEndOfFrame();
#else
		yield return null;
#endif

		if (GlobalMethods.IsLowMemDevice())
		{
			//destroy old scene so we unload memory asap. Fixes memory issues on android when going from star map to dungeon scene
			//use a UI prefab that has nothing but sceneloaded as the scene root. this ensures all other objects are destroyed.
			opTime = Stopwatch.StartNew();
			GameObject sceneRoot = GameObject.Find("Root");
			while (sceneRoot != null)
			{
				Destroy(sceneRoot);
				yield return null;
				sceneRoot = GameObject.Find("Root");
			}
			opTime.Stop();
			Logger.LogStatus("LevelLoader", "Old scene destroy op time = " + opTime.ElapsedMilliseconds);
		}
		else
		{
			Logger.LogStatus("LevelLoader", "skipping old scene destroy due to high mem device");
		}

		opTime = Stopwatch.StartNew();
		System.GC.Collect();
		AssetCacher.Instance().ClearCache();
		AsyncOperation asyncOp = Resources.UnloadUnusedAssets();
		if (asyncOp != null)
		{
			yield return asyncOp;
		}
		System.GC.Collect();
		opTime.Stop();
		Logger.LogStatus("LevelLoader", "Unload Unused assets op time = " + opTime.ElapsedMilliseconds);

		//load bundle
		opTime = Stopwatch.StartNew();
		AssetFactoryPatcher pFactory = AssetFactory.Instance() as AssetFactoryPatcher;
		if (pFactory != null && pFactory.BundlesEnabled && pFactory.Bundles != null)
		{
			yield return StartCoroutine(pFactory.Bundles.LoadBundleForScene(a_sLevel));
		}
		opTime.Stop();
		Logger.LogStatus("LevelLoader", "loading asset bundles op time = " + opTime.ElapsedMilliseconds);

		//load next level
		opTime = Stopwatch.StartNew();
		if (Application.HasProLicense())
		{
			AsyncOperation pOp = Application.LoadLevelAsync(a_sLevel);
			pOp.allowSceneActivation = false;
			while (pOp.progress < WAIT_FOR_LOAD_PERCENT)
			{
				yield return null;
			}

			pOp.allowSceneActivation = true;
			yield return pOp;
		}
		else
		{
			Application.LoadLevel(a_sLevel);
		}
		opTime.Stop();
		Logger.LogStatus("LevelLoader", "Unity scene load op time = " + opTime.ElapsedMilliseconds);

		//hide the animation
		opTime = Stopwatch.StartNew();
		if (a_autoHideLoadingAnim)
		{
			HideLoadingAnimation(m_autoHideTime);
		}
	    Application.backgroundLoadingPriority = currPriority;

		Logger.LogStatus("LevelLoader", "LevelLoad complete");

		StartCoroutine(ResetAudioVolume());
	}

	private IEnumerator ResetAudioVolume()
	{
		if (PersistManager.Instance() != null && PersistManager.Instance().IsInitialized && PersistManager.Instance().IsLoaded)
		{
			for (int i = 0; i < 240; ++i)
			{
				PersistManager.Instance().SetSoundValuesFromSavedData();
				yield return null;
			}
		}
	}
}
