using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The privacy policy that players in some regions must accept before playing. Its URL, version
/// and regions (country code to opt-in age) are ClientConfig settings; the version the player
/// accepted is kept in PlayerPrefs, so a new version asks again.
/// </summary>
public class PrivacyPolicy
{
	private const string OPT_IN_KEY = "PrivacyPolicyOptIn";

	private static PrivacyPolicy sm_instance;

	public static PrivacyPolicy Instance()
	{
		return sm_instance ?? (sm_instance = new PrivacyPolicy());
	}

	private static string CurrentVersion
	{
		get { return ClientConfig.Instance().Get<string>("PrivacyPolicyVersion", ""); }
	}

	/// <summary>
	/// The regions that require opt-in, by country code, with the age of opt-in.
	/// </summary>
	public Dictionary<string, int> GetRequiredRegionsInfo()
	{
		return ClientConfig.Instance().Get<Dictionary<string, int>>("PrivacyPolicyRegions", new Dictionary<string, int>());
	}

	/// <summary>
	/// Whether the player accepted a version of the policy; a_updateRequired when not the current one.
	/// </summary>
	public static bool HasOptedIn(out bool a_updateRequired)
	{
		string accepted = PlayerPrefs.GetString(OPT_IN_KEY, "");
		a_updateRequired = accepted != CurrentVersion;
		return PlayerPrefs.HasKey(OPT_IN_KEY);
	}

	public static string GetPrivacyPolicyURL()
	{
		return ClientConfig.Instance().Get<string>("PrivacyPolicyURL");
	}

	public static void OptIn()
	{
		PlayerPrefs.SetString(OPT_IN_KEY, CurrentVersion);
	}

	public static void OptOut()
	{
		PlayerPrefs.DeleteKey(OPT_IN_KEY);
	}
}
