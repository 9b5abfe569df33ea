using UnityEngine;

/// <summary>
/// Tells what kind of launch this is, by comparing the app version with the one saved at the last
/// launch.
/// </summary>
public static class FirstRun
{
	private const string LAST_VERSION_KEY = "FirstRun.LastAppVersion";

	public enum FirstRunType
	{
		FirstLaunchAfterInstall,
		FirstLaunchAfterUpdate,
		NormalLaunch
	}

	/// <summary>Records a_appVersion as launched and says how this launch relates to the last one.</summary>
	public static FirstRunType GetLaunchType(string a_appVersion)
	{
		string lastVersion = PlayerPrefs.GetString(LAST_VERSION_KEY, string.Empty);
		PlayerPrefs.SetString(LAST_VERSION_KEY, a_appVersion);
		PlayerPrefs.Save();
		if (lastVersion.Length == 0)
		{
			return FirstRunType.FirstLaunchAfterInstall;
		}
		return lastVersion != a_appVersion ? FirstRunType.FirstLaunchAfterUpdate : FirstRunType.NormalLaunch;
	}
}
