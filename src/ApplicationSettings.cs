using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The build's settings ("proj.PackageName", ...), shipped as a JSON object of strings in
/// resources/infra/ApplicationSettings. One lives at a time (Instance()).
/// </summary>
public class ApplicationSettings
{
	public const string RESOURCE_PATH = "infra/ApplicationSettings";

	private static ApplicationSettings sm_instance;

	private Dictionary<string, string> m_settings = new Dictionary<string, string>();

	public static ApplicationSettings Instance()
	{
		if (sm_instance == null)
		{
			sm_instance = new ApplicationSettings();
			TextAsset file = Resources.Load<TextAsset>(RESOURCE_PATH);
			if (file != null)
			{
				sm_instance.m_settings = JsonConvert.DeserializeObject<Dictionary<string, string>>(file.text);
			}
		}
		return sm_instance;
	}

	/// <summary>
	/// The setting a_key, or null when the build has none.
	/// </summary>
	public string this[string a_key]
	{
		get
		{
			string value;
			return m_settings.TryGetValue(a_key, out value) ? value : null;
		}
	}
}
