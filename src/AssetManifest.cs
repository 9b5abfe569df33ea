using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The list of the game's assets: the AssetPath of each template ID, and the template ID that each
/// reference ID stands for. JSON lists are objects { "id": value }; binary lists are a count
/// followed by that many pairs.
/// </summary>
public class AssetManifest
{
	public static readonly string[] MANIFEST_FILES = { "AssetManifest.bytes", "AssetManifestJSON.txt" };
	public static readonly string[] REF_MANIFEST_FILES = { "RefAssetManifest.bytes", "RefAssetManifestJSON.txt" };

	private Dictionary<int, AssetPath> m_assetPaths = new Dictionary<int, AssetPath>();
	private Dictionary<int, int> m_refIDs = new Dictionary<int, int>();
	private HashSet<string> m_fileNames = new HashSet<string>();

	/// <summary>
	/// The CRC-32 of the asset list loaded, to tell whether another list differs.
	/// </summary>
	public uint AssetCrc { get; private set; }

	/// <summary>
	/// Reads the asset list and the reference list (which may be null) in the form a_type.
	/// </summary>
	public void Load(TextAsset a_assetList, TextAsset a_refList, ManifestType a_type)
	{
		Dictionary<int, string> paths;
		m_refIDs = new Dictionary<int, int>();
		AssetCrc = (uint)new Ionic.Crc.CRC32().GetCrc32(new MemoryStream(a_assetList.bytes));
		if (a_type == ManifestType.JSON)
		{
			paths = JsonConvert.DeserializeObject<Dictionary<int, string>>(a_assetList.text);
			if (a_refList != null)
			{
				m_refIDs = JsonConvert.DeserializeObject<Dictionary<int, int>>(a_refList.text);
			}
		}
		else
		{
			paths = new Dictionary<int, string>();
			BinaryReader reader = new BinaryReader(new MemoryStream(a_assetList.bytes));
			for (int count = reader.ReadInt32(); count > 0; --count)
			{
				paths[reader.ReadInt32()] = reader.ReadString();
			}
			if (a_refList != null)
			{
				reader = new BinaryReader(new MemoryStream(a_refList.bytes));
				for (int count = reader.ReadInt32(); count > 0; --count)
				{
					m_refIDs[reader.ReadInt32()] = reader.ReadInt32();
				}
			}
		}
		m_assetPaths.Clear();
		m_fileNames.Clear();
		foreach (KeyValuePair<int, string> entry in paths)
		{
			m_assetPaths[entry.Key] = new AssetPath(entry.Value);
			m_fileNames.Add(entry.Value);
		}
	}

	/// <summary>
	/// The path of the asset with template ID a_id, or null when the list has none.
	/// </summary>
	public AssetPath GetAssetPath(int a_id)
	{
		AssetPath path;
		return m_assetPaths.TryGetValue(a_id, out path) ? path : null;
	}

	/// <summary>
	/// The template ID that reference ID a_refID stands for, or tid.NULL.
	/// </summary>
	public int GetIDByRefID(int a_refID)
	{
		int id;
		return m_refIDs.TryGetValue(a_refID, out id) ? id : tid.NULL;
	}

	public bool Contains(string a_fileName)
	{
		return m_fileNames.Contains(a_fileName);
	}
}
