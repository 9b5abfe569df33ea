/// <summary>
/// How the assets that ability effects load stay in the AssetCacher.
/// </summary>
public static class AdvAssetTracker
{
	/// <summary>
	/// CACHE_STAY: the entry outlives AssetCacher.ClearCache.
	/// </summary>
	public enum CacheState
	{
		CACHE_STAY,
	}
}
