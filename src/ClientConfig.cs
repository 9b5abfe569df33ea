using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// The client's settings, shipped as the JSON object in resources/infra/ClientConfig: service
/// URLs, the app version and switches. One lives at a time (Instance()).
/// </summary>
public class ClientConfig
{
	public const string RESOURCE_PATH = "infra/ClientConfig";

	private static ClientConfig sm_instance;

	private JObject m_settings;

	public static ClientConfig Instance()
	{
		if (sm_instance == null)
		{
			sm_instance = new ClientConfig();
			TextAsset file = Resources.Load<TextAsset>(RESOURCE_PATH);
			sm_instance.m_settings = file != null ? JObject.Parse(file.text) : new JObject();
		}
		return sm_instance;
	}

	/// <summary>
	/// The setting a_key as a T, or default(T) when it isn't set.
	/// </summary>
	public T Get<T>(string a_key)
	{
		return Get<T>(a_key, default(T));
	}

	/// <summary>
	/// The setting a_key as a T, or a_default when it isn't set.
	/// </summary>
	public T Get<T>(string a_key, T a_default)
	{
		JToken value;
		return m_settings.TryGetValue(a_key, out value) && value.Type != JTokenType.Null ? value.ToObject<T>() : a_default;
	}
}
