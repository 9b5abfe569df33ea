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

		/// <summary>Forgets the values in memory, so the next read loads the saved file.</summary>
		public static void Reload()
		{
			s_values = null;
		}

		public static bool HasKey(string a_key)
		{
			return Values.ContainsKey(a_key);
		}

		public static void SetInt(string a_key, int a_value)
		{
			Values[a_key] = JsonSerializer.SerializeToElement(a_value);
		}

		public static void SetFloat(string a_key, float a_value)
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

		public static float GetFloat(string a_key, float a_default = 0.0f)
		{
			JsonElement value;
			return Values.TryGetValue(a_key, out value) && value.ValueKind == JsonValueKind.Number ? value.GetSingle() : a_default;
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
		readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
		public readonly Dictionary<string, string> headers = new Dictionary<string, string>();

		public void AddField(string a_fieldName, string a_value)
		{
			m_fields.Add(new KeyValuePair<string, string>(a_fieldName, a_value ?? ""));
		}

		public void AddField(string a_fieldName, int a_value)
		{
			AddField(a_fieldName, a_value.ToString());
		}

		public void AddBinaryData(string a_fieldName, byte[] a_contents)
		{
			AddField(a_fieldName, Convert.ToBase64String(a_contents));
		}

		/// <summary>The fields url-encoded, as the form is posted.</summary>
		public byte[] data
		{
			get
			{
				StringBuilder builder = new StringBuilder();
				foreach (KeyValuePair<string, string> entry in m_fields)
				{
					if (builder.Length > 0)
					{
						builder.Append('&');
					}
					builder.Append(Uri.EscapeDataString(entry.Key)).Append("=").Append(Uri.EscapeDataString(entry.Value));
				}
				return Encoding.UTF8.GetBytes(builder.ToString());
			}
		}
	}

	/// <summary>Reads a local file or a served folder at once; isDone is true when the constructor returns.</summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		/// <summary>http(s) hosts served from local folders: host name to folder.</summary>
		public static readonly Dictionary<string, string> ServedFolders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		readonly string m_url;
		readonly byte[] m_bytes;
		readonly string m_error;
		readonly string m_path;

		public WWW(string a_url) : this(a_url, (byte[])null)
		{
		}

		public WWW(string a_url, WWWForm a_form) : this(a_url, a_form == null ? null : a_form.data)
		{
		}

		public WWW(string a_url, byte[] a_postData)
		{
			m_url = a_url;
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

		public WWW(string a_url, byte[] a_postData, Dictionary<string, string> a_headers) : this(a_url, a_postData)
		{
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

		public string url { get { return m_url; } }
		public bool isDone { get { return true; } }
		public float progress { get { return 1.0f; } }
		public float uploadProgress { get { return 1.0f; } }
		public int bytesDownloaded { get { return m_bytes == null ? 0 : m_bytes.Length; } }
		public string error { get { return m_error; } }
		public byte[] bytes { get { return m_bytes; } }
		public string text { get { return m_bytes == null ? "" : Encoding.UTF8.GetString(m_bytes); } }
		public Dictionary<string, string> responseHeaders { get { return new Dictionary<string, string>(); } }

		public override bool keepWaiting
		{
			get { return false; }
		}

		/// <summary>A folder at the URL is the bundle itself.</summary>
		public AssetBundle assetBundle
		{
			get { return m_error == null && Directory.Exists(m_path) ? AssetBundle.LoadFromFile(m_path) : null; }
		}

		public Texture2D texture
		{
			get
			{
				Texture2D result = new Texture2D();
				result.LoadImage(m_bytes);
				return result;
			}
		}

		public void Dispose()
		{
		}
	}
}
