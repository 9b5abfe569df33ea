// The objects of the game's first scene, as the scene file would hold them: the persistent
// _GlobalScripts object from its prefab, loaded as GlobalRules loads it, when the prefab is there.
using UnityEngine;

public static class FirstScene
{
	public static void Build()
	{
		GameObject globalScriptsPrefab = AssetFactory.Instance().LoadAsset<GameObject>("GlobalScripts.prefab");
		if (globalScriptsPrefab != null)
		{
			GameObject globalScripts = (GameObject)Object.Instantiate(globalScriptsPrefab);
			globalScripts.name = "_GlobalScripts";
			Object.DontDestroyOnLoad(globalScripts);
		}
	}
}
