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

		public static ScriptableObject CreateInstance(string a_typeName)
		{
			return CreateInstance(ResourceLoader.FindType(a_typeName));
		}
	}

	public class TextAsset : Object
	{
		byte[] m_bytes;

		public TextAsset()
		{
			m_bytes = new byte[0];
		}

		public TextAsset(string a_text)
		{
			m_bytes = Encoding.UTF8.GetBytes(a_text ?? "");
		}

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

	public enum TextureFormat
	{
		Alpha8 = 1,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public class Texture2D : Texture
	{
		public Texture2D()
		{
		}

		public Texture2D(int a_width, int a_height)
		{
			width = a_width;
			height = a_height;
		}

		public Texture2D(int a_width, int a_height, TextureFormat a_format, bool a_mipmap) : this(a_width, a_height)
		{
		}

		/// <summary>Takes the size of a PNG image; other data leaves the texture as it was.</summary>
		public bool LoadImage(byte[] a_data)
		{
			if (a_data == null || a_data.Length < 24 || a_data[1] != 'P' || a_data[2] != 'N' || a_data[3] != 'G')
			{
				return false;
			}
			width = (a_data[16] << 24) | (a_data[17] << 16) | (a_data[18] << 8) | a_data[19];
			height = (a_data[20] << 24) | (a_data[21] << 16) | (a_data[22] << 8) | a_data[23];
			return true;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public Vector2 pivot;

		public Bounds bounds
		{
			get { return new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0)); }
		}

		public static Sprite Create(Texture2D a_texture, Rect a_rect, Vector2 a_pivot)
		{
			Sprite sprite = new Sprite();
			sprite.texture = a_texture;
			sprite.rect = a_rect;
			sprite.pivot = a_pivot;
			sprite.name = a_texture == null ? "" : a_texture.name;
			return sprite;
		}

		public static Sprite Create(Texture2D a_texture, Rect a_rect, Vector2 a_pivot, float a_pixelsPerUnit)
		{
			return Create(a_texture, a_rect, a_pivot);
		}
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class Font : Object
	{
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;

		public Material()
		{
		}

		public Material(Material a_source)
		{
			color = a_source.color;
			mainTexture = a_source.mainTexture;
			name = a_source.name;
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Vector3[] normals = new Vector3[0];
		public int[] triangles = new int[0];
		public Color[] colors = new Color[0];

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			normals = new Vector3[0];
			triangles = new int[0];
			colors = new Color[0];
		}
	}

	/// <summary>A bundle is a local folder holding files in the resources format; assets load from it by name.</summary>
	public class AssetBundle : Object
	{
		static readonly List<AssetBundle> s_loaded = new List<AssetBundle>();

		internal string m_folder;
		readonly Dictionary<string, Object> m_assets = new Dictionary<string, Object>();

		public Object mainAsset
		{
			get { return Load(name); }
		}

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
			s_loaded.Add(bundle);
			return bundle;
		}

		public static AssetBundle CreateFromFile(string a_path)
		{
			return LoadFromFile(a_path);
		}

		public bool Contains(string a_name)
		{
			return ResourceLoader.FindFile(m_folder, a_name) != null;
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

		public T Load<T>(string a_name) where T : Object
		{
			return (T)Load(a_name, typeof(T));
		}

		public Object LoadAsset(string a_name, Type a_type)
		{
			return Load(a_name, a_type);
		}

		public T LoadAsset<T>(string a_name) where T : Object
		{
			return Load<T>(a_name);
		}

		public AssetBundleRequest LoadAsync(string a_name, Type a_type)
		{
			return new AssetBundleRequest(Load(a_name, a_type));
		}

		public AssetBundleRequest LoadAssetAsync(string a_name, Type a_type)
		{
			return LoadAsync(a_name, a_type);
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
			s_loaded.Remove(this);
			OnEngineDestroy();
		}
	}

	/// <summary>Remembers which bundle versions have been downloaded into the cache, by file name:
	/// domain and path are stripped from the URL, as Unity does.</summary>
	public static class Caching
	{
		static readonly Dictionary<string, int> s_cached = new Dictionary<string, int>();

		public static bool enabled = true;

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
