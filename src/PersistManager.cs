using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Platform.Logging;
using Platform.Utility;
using UnityEngine;

/// <summary>
/// Owns the player's save. On waking it loads the PlayerData from a file under
/// Application.persistentDataPath, or starts a new player when there is none, and then runs the
/// ready delegates. SavePlayerData writes the fields whose PropertyFlags hold PF_SAVE.
/// </summary>
public partial class PersistManager : MonoSingleton<PersistManager>
{
	private const string SUBSYSTEM = "PersistManager";
	private const string SAVE_FILE = "PlayerData.json";

	private static readonly JsonSerializerSettings sm_settings = new JsonSerializerSettings
	{
		ContractResolver = new SavedFieldResolver(),
		ObjectCreationHandling = ObjectCreationHandling.Replace
	};

	private PlayerData m_playerData;
	private string m_savePath;
	private bool m_isInitialized;
	private bool m_isLoaded;
	private bool m_saveQueued;
	private List<Action> m_onPersistReady = new List<Action>();

	public static new PersistManager Instance()
	{
		return MonoSingleton<PersistManager>.Instance;
	}

	public bool IsInitialized
	{
		get { return m_isInitialized; }
	}

	public bool IsLoaded
	{
		get { return m_isLoaded; }
	}

	public bool PlayerLoaded
	{
		get { return m_isLoaded && m_playerData != null; }
	}

	public PlayerData GetPlayerData()
	{
		return m_playerData;
	}

	/// <summary>
	/// a_onReady runs each time the data is loaded, and at once when it is loaded already.
	/// </summary>
	public void AddOnPersistReadyDelegate(Action a_onReady)
	{
		m_onPersistReady.Add(a_onReady);
		if (m_isLoaded)
		{
			a_onReady();
		}
	}

	public void RemoveOnPersistReadyDelegate(Action a_onReady)
	{
		m_onPersistReady.Remove(a_onReady);
	}

	/// <summary>
	/// Writes the player data now, or with a_immediate false at the end of the frame, so that the
	/// changes of one frame make one write.
	/// </summary>
	public void SavePlayerData(bool a_immediate = true)
	{
		if (a_immediate)
		{
			WritePlayerData();
		}
		else
		{
			m_saveQueued = true;
		}
	}

	private void Awake()
	{
		VerifyCreate();
		m_savePath = Path.Combine(Application.persistentDataPath, SAVE_FILE);
		m_isInitialized = true;
		LoadPlayerData();
	}

	private void LateUpdate()
	{
		if (m_saveQueued)
		{
			WritePlayerData();
		}
	}

	protected override void OnApplicationQuit()
	{
		if (m_saveQueued)
		{
			WritePlayerData();
		}
		base.OnApplicationQuit();
	}

	private void LoadPlayerData()
	{
		if (File.Exists(m_savePath))
		{
			m_playerData = JsonConvert.DeserializeObject<PlayerData>(File.ReadAllText(m_savePath), sm_settings);
			Logger.LogStatus(SUBSYSTEM, "Loaded the player data from " + m_savePath);
		}
		else
		{
			m_playerData = new PlayerData();
			Logger.LogStatus(SUBSYSTEM, "No saved player data: a new player starts.");
		}
		m_isLoaded = true;
		foreach (Action onReady in m_onPersistReady.ToArray())
		{
			onReady();
		}
	}

	/// <summary>Writes the player data to the file and, with remote storage on, to the cloud save.</summary>
	private void WritePlayerData()
	{
		m_saveQueued = false;
		string data = JsonConvert.SerializeObject(m_playerData, sm_settings);
		File.WriteAllText(m_savePath, data);
		if (PersistClient.Instance().RemoteStorageEnabled)
		{
			PersistClient.Instance().SaveObject(PersistenceLoginManager.PLAYER_DATA_CONTEXT, data);
		}
	}

	/// <summary>
	/// Lets the serializer see the fields, public or not, whose PropertyFlags hold PF_SAVE; a field
	/// without its own PropertyFlags takes its class's.
	/// </summary>
	private class SavedFieldResolver : DefaultContractResolver
	{
		protected override List<MemberInfo> GetSerializableMembers(Type a_type)
		{
			List<MemberInfo> saved = new List<MemberInfo>();
			for (Type type = a_type; type != null; type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					PropertyFlags? flags = GetFlags(field) ?? GetFlags(type);
					if (flags.HasValue && (flags.Value & PropertyFlags.PF_SAVE) != 0)
					{
						saved.Add(field);
					}
				}
			}
			return saved;
		}

		protected override JsonProperty CreateProperty(MemberInfo a_member, MemberSerialization a_memberSerialization)
		{
			JsonProperty property = base.CreateProperty(a_member, a_memberSerialization);
			property.Readable = true;
			property.Writable = true;
			return property;
		}

		private static PropertyFlags? GetFlags(MemberInfo a_member)
		{
			object[] attributes = a_member.GetCustomAttributes(typeof(PropertyFlagsAttribute), true);
			if (attributes.Length == 0)
			{
				return null;
			}
			PropertyFlags flags = PropertyFlags.PF_NONE;
			foreach (PropertyFlagsAttribute attribute in attributes)
			{
				flags |= attribute.m_nFlags;
			}
			return flags;
		}
	}
}
