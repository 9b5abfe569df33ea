// Engine stand-in: PlayerPrefs (kept in memory, saved to PlayerPrefs.json under
// Application.persistentDataPath), WWW (local files, and http(s) hosts that a test or the host
// serves from a folder; nothing goes on the network) and WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> s_values;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (s_values == null)
				{
					s_values = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
						: new Dictionary<string, JsonElement>();
				}
				return s_values;
			}
		}

		public static bool HasKey(string a_key)
		{
			return Values.ContainsKey(a_key);
		}

		public static void SetInt(string a_key, int a_value)
		{
			Values[a_key] = JsonSerializer.SerializeToElement(a_value);
		}

		public static void SetString(string a_key, string a_value)
		{
			Values[a_key] = JsonSerializer.SerializeToElement(a_value ?? "");
		}

		public static int GetInt(string a_key, int a_default = 0)
		{
			JsonElement value;
			return Values.TryGetValue(a_key, out value) && value.ValueKind == JsonValueKind.Number && value.TryGetInt32(out int result) ? result : a_default;
		}

		public static string GetString(string a_key, string a_default = "")
		{
			JsonElement value;
			return Values.TryGetValue(a_key, out value) && value.ValueKind == JsonValueKind.String ? value.GetString() : a_default;
		}

		public static void DeleteKey(string a_key)
		{
			Values.Remove(a_key);
		}

		public static void DeleteAll()
		{
			Values.Clear();
		}

		public static void Save()
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
	}

	public sealed class WWWForm
	{
	}

	/// <summary>Reads a local file or a served folder at once, in the constructor.</summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		/// <summary>http(s) hosts served from local folders: host name to folder.</summary>
		public static readonly Dictionary<string, string> ServedFolders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		readonly byte[] m_bytes;
		readonly string m_error;
		readonly string m_path;

		public WWW(string a_url) : this(a_url, (byte[])null)
		{
		}

		public WWW(string a_url, byte[] a_postData)
		{
			m_path = LocalPath(a_url, out m_error);
			if (m_error == null)
			{
				if (File.Exists(m_path))
				{
					m_bytes = File.ReadAllBytes(m_path);
				}
				else if (!Directory.Exists(m_path))
				{
					m_error = "404 Not Found";
				}
			}
		}

		public static WWW LoadFromCacheOrDownload(string a_url, int a_version)
		{
			WWW request = new WWW(a_url);
			if (request.error == null)
			{
				Caching.Add(a_url, a_version);
			}
			return request;
		}

		public static WWW LoadFromCacheOrDownload(string a_url, int a_version, uint a_crc)
		{
			return LoadFromCacheOrDownload(a_url, a_version);
		}

		static string LocalPath(string a_url, out string a_error)
		{
			a_error = null;
			Uri uri;
			if (!Uri.TryCreate(a_url, UriKind.Absolute, out uri))
			{
				return a_url;
			}
			if (uri.IsFile)
			{
				return uri.LocalPath;
			}
			string folder;
			if (!ServedFolders.TryGetValue(uri.Host, out folder))
			{
				a_error = "Cannot resolve destination host: " + uri.Host;
				return null;
			}
			return Path.Combine(folder, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
		}

		public string error { get { return m_error; } }
		public string text { get { return m_bytes == null ? "" : Encoding.UTF8.GetString(m_bytes); } }

		public override bool keepWaiting
		{
			get { return false; }
		}

		/// <summary>A folder at the URL is the bundle itself.</summary>
		public AssetBundle assetBundle
		{
			get { return m_error == null && Directory.Exists(m_path) ? AssetBundle.LoadFromFile(m_path) : null; }
		}

		public void Dispose()
		{
		}
	}
}
