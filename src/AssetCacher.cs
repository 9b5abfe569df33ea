using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the prefabs loaded by template ID, so that each loads from the AssetFactory once.
/// ClearCache flushes the entries by the FlushMethod each was cached with, so that their assets
/// can be unloaded (LevelLoader does so between scenes).
/// </summary>
public class AssetCacher : Singleton<AssetCacher>
{
	/// <summary>
	/// What a flush does with an entry. Remove: drops it; the next CacheAsset loads the asset again.
	/// </summary>
	public enum FlushMethod
	{
		Remove,
	}

	/// <summary>
	/// The kind of item cached.
	/// </summary>
	public enum ItemType
	{
		GUI,
	}

	private class Entry
	{
		public GameObject	m_asset;
		public FlushMethod	m_flushMethod;
		public bool			m_bStay;
	}

	private const string TID_PREFIX = "TID:";

	private Dictionary<int, Entry> m_entries = new Dictionary<int, Entry>();

	private AssetCacher()
	{
	}

	public GameObject CacheAsset(int a_tid)
	{
		return CacheAsset(a_tid, 1, FlushMethod.Remove);
	}

	/// <summary>
	/// As CacheAsset(int, int, FlushMethod); items of every type share the one cache.
	/// </summary>
	public GameObject CacheAsset(int a_tid, ItemType a_itemType, FlushMethod a_flushMethod)
	{
		return CacheAsset(a_tid, 1, a_flushMethod);
	}

	/// <summary>
	/// As CacheAsset(int, int, FlushMethod); with CACHE_STAY the entry is never flushed.
	/// </summary>
	public GameObject CacheAsset(int a_tid, AdvAssetTracker.CacheState a_cacheState, FlushMethod a_flushMethod)
	{
		GameObject asset = CacheAsset(a_tid, 1, a_flushMethod);
		if (asset != null)
		{
			m_entries[a_tid].m_bStay = a_cacheState == AdvAssetTracker.CacheState.CACHE_STAY;
		}
		return asset;
	}

	public GameObject CacheAsset(int a_tid, Template.CacheContext a_cacheContext, FlushMethod a_flushMethod)
	{
		return CacheAsset(a_tid, (int)a_cacheContext, a_flushMethod);
	}

	/// <summary>
	/// As CacheAsset(int, int, FlushMethod) for an ID in the form "TID:n".
	/// </summary>
	public GameObject CacheAsset(string a_id, int a_cacheContext, FlushMethod a_flushMethod)
	{
		return CacheAsset(ParseTID(a_id), a_cacheContext, a_flushMethod);
	}

	/// <summary>
	/// The prefab with template ID a_tid, loaded on the first call and kept until a flush; null if
	/// there is none. a_cacheContext is the context it is cached for (1, the base one); one entry
	/// serves all contexts.
	/// </summary>
	public GameObject CacheAsset(int a_tid, int a_cacheContext, FlushMethod a_flushMethod)
	{
		Entry entry;
		if (!m_entries.TryGetValue(a_tid, out entry) || entry.m_asset == null)
		{
			GameObject asset = AssetFactory.Instance().LoadAsset<GameObject>(a_tid);
			if (asset == null)
			{
				return null;
			}
			entry = new Entry();
			entry.m_asset = asset;
			entry.m_flushMethod = a_flushMethod;
			m_entries[a_tid] = entry;
		}
		return entry.m_asset;
	}

	/// <summary>
	/// Loads the prefab of a_id ("TID:n") in the background into the cache; a later CacheAsset
	/// returns it at once.
	/// </summary>
	public IEnumerator CacheAssetAsync(string a_id, int a_cacheContext)
	{
		int templateID = ParseTID(a_id);
		if (m_entries.ContainsKey(templateID))
		{
			yield break;
		}
		AssetPath path = AssetFactory.Instance().FindAssetPath(templateID, true);
		if (path == null)
		{
			yield break;
		}
		GameObject loaded = null;
		yield return AssetFactory.Instance().AsyncLoadAsset<GameObject>(path, delegate(Object a_asset) { loaded = a_asset as GameObject; });
		if (loaded != null && !m_entries.ContainsKey(templateID))
		{
			Entry entry = new Entry();
			entry.m_asset = loaded;
			entry.m_flushMethod = FlushMethod.Remove;
			m_entries[templateID] = entry;
		}
	}

	/// <summary>
	/// A new instance of the prefab a_tid, and its T; null when either is missing.
	/// </summary>
	public T InstantiateComponent<T>(int a_tid) where T : Component
	{
		GameObject prefab = CacheAsset(a_tid);
		return prefab != null ? ((GameObject)Object.Instantiate(prefab)).GetComponent<T>() : null;
	}

	/// <summary>
	/// Flushes every entry by its FlushMethod, but for those cached with CACHE_STAY.
	/// </summary>
	public void ClearCache()
	{
		List<int> removed = new List<int>();
		foreach (KeyValuePair<int, Entry> entry in m_entries)
		{
			if (entry.Value.m_flushMethod == FlushMethod.Remove && !entry.Value.m_bStay)
			{
				removed.Add(entry.Key);
			}
		}
		foreach (int templateID in removed)
		{
			m_entries.Remove(templateID);
		}
	}

	private static int ParseTID(string a_id)
	{
		uint templateID;
		string number = a_id != null && a_id.StartsWith(TID_PREFIX) ? a_id.Substring(TID_PREFIX.Length) : a_id;
		return uint.TryParse(number, out templateID) ? (int)templateID : tid.NULL;
	}
}
