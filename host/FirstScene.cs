// The objects of the game's first scene, as the scene file would hold them: the persistent
// _GlobalScripts object from its prefab, loaded as GlobalRules loads it, when the prefab is there,
// and the patch screen (SpaceCatsPatcher and its UI). The game's log also goes to Game.log under
// persistentDataPath, and the content server that the client config names is served here from
// the folder resources/infra/cdn.
using System;
using System.IO;
using UnityEngine;

public static class FirstScene
{
	public static void Build()
	{
		Platform.Logging.Logger.AddReactor(new FileLogReactor("Game"));
		GameObject globalScriptsPrefab = AssetFactory.Instance().LoadAsset<GameObject>("GlobalScripts.prefab");
		if (globalScriptsPrefab != null)
		{
			GameObject globalScripts = (GameObject)UnityEngine.Object.Instantiate(globalScriptsPrefab);
			globalScripts.name = "_GlobalScripts";
			UnityEngine.Object.DontDestroyOnLoad(globalScripts);
		}

		WWW.ServedFolders[new Uri(AssetFactory.BundleBaseURL).Host] = Path.Combine(Resources.RootPath, "infra", "cdn");
		GameObject patchScreen = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("infra/PatchScreen"));
		patchScreen.name = "PatchScreen";
	}
}
