// Engine stand-in: asset types. Art (Sprite, Texture2D, AudioClip, Font, Material, Mesh) is a blank
// placeholder with a name and sizes; TextAsset holds a file's text and bytes; ScriptableObject is a
// data asset; AssetBundle is a local folder of resource files; Caching remembers cached versions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type a_type)
		{
			ScriptableObject asset = (ScriptableObject)Cloner.CreateInstance(a_type);
			asset.name = "";
			Engine.CallMessage(asset, "Awake", null);
			Engine.CallMessage(asset, "OnEnable", null);
			return asset;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}
	}

	public class TextAsset : Object
	{
		byte[] m_bytes;

		internal TextAsset(string a_name, byte[] a_bytes)
		{
			name = a_name;
			m_bytes = a_bytes;
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(m_bytes); }
		}

		/// <summary>A fresh copy of the file's bytes, as the engine gives.</summary>
		public byte[] bytes
		{
			get { return (byte[])m_bytes.Clone(); }
		}

		public override string ToString()
		{
			return text;
		}
	}

	public class Texture : Object
	{
		public int width = 1;
		public int height = 1;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int a_width, int a_height)
		{
			width = a_width;
			height = a_height;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public Vector2 pivot;

		public static Sprite Create(Texture2D a_texture, Rect a_rect, Vector2 a_pivot)
		{
			Sprite sprite = new Sprite();
			sprite.texture = a_texture;
			sprite.rect = a_rect;
			sprite.pivot = a_pivot;
			sprite.name = a_texture == null ? "" : a_texture.name;
			return sprite;
		}
	}

	public class AudioClip : Object
	{
	}

	public class Font : Object
	{
	}

	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Vector3[] normals = new Vector3[0];
		public int[] triangles = new int[0];
	}

	/// <summary>A bundle is a local folder holding files in the resources format; assets load from it by name.</summary>
	public class AssetBundle : Object
	{
		internal string m_folder;
		readonly Dictionary<string, Object> m_assets = new Dictionary<string, Object>();

		public static AssetBundle LoadFromFile(string a_path)
		{
			if (!Directory.Exists(a_path))
			{
				Debug.LogError("Unable to open archive file: " + a_path);
				return null;
			}
			AssetBundle bundle = new AssetBundle();
			bundle.m_folder = a_path;
			bundle.name = Path.GetFileName(a_path.TrimEnd('/', '\\'));
			return bundle;
		}

		public Object Load(string a_name)
		{
			return Load(a_name, typeof(Object));
		}

		public Object Load(string a_name, Type a_type)
		{
			if (m_destroyed)
			{
				return null;
			}
			string key = a_name + "|" + a_type.FullName;
			Object asset;
			if (!m_assets.TryGetValue(key, out asset) || !IsAlive(asset))
			{
				asset = ResourceLoader.Load(m_folder, a_name, a_type);
				m_assets[key] = asset;
			}
			return asset;
		}

		public AssetBundleRequest LoadAsync(string a_name, Type a_type)
		{
			return new AssetBundleRequest(Load(a_name, a_type));
		}

		public void Unload(bool a_unloadAllLoadedObjects)
		{
			if (a_unloadAllLoadedObjects)
			{
				foreach (Object asset in m_assets.Values)
				{
					if (IsAlive(asset))
					{
						Engine.DestroyNow(asset);
					}
				}
			}
			m_assets.Clear();
			OnEngineDestroy();
		}
	}

	/// <summary>Remembers which bundle versions have been downloaded into the cache, by file name:
	/// domain and path are stripped from the URL, as Unity does.</summary>
	public static class Caching
	{
		static readonly Dictionary<string, int> s_cached = new Dictionary<string, int>();

		static string Key(string a_url, int a_version)
		{
			return a_url.Substring(a_url.LastIndexOf('/') + 1) + "#" + a_version;
		}

		public static bool IsVersionCached(string a_url, int a_version)
		{
			return s_cached.ContainsKey(Key(a_url, a_version));
		}

		/// <summary>Marks a cached version as used now; false when it isn't cached.</summary>
		public static bool MarkAsUsed(string a_url, int a_version)
		{
			string key = Key(a_url, a_version);
			if (!s_cached.ContainsKey(key))
			{
				return false;
			}
			s_cached[key] = Time.frameCount;
			return true;
		}

		internal static void Add(string a_url, int a_version)
		{
			s_cached[Key(a_url, a_version)] = Time.frameCount;
		}

		public static bool CleanCache()
		{
			s_cached.Clear();
			return true;
		}
	}
}
