/*
 * Checks that asset lookup by template ID goes through the manifest and returns null for an
 * unknown ID. Also checks that the cacher keeps one prefab instance until its cache is cleared.
 */
using UnityEngine;
using Xunit;

public class CoreAssetsTests : SceneTest
{
	const int ANIMATION_CACHE_DATA_TID = 1209328999;

	[Fact]
	public void AssetFactoryLoadsAPrefabByTemplateIDThroughTheManifest()
	{
		CharacterAnimationCacheData data = AssetFactory.Instance().LoadAsset<CharacterAnimationCacheData>(ANIMATION_CACHE_DATA_TID);

		Assert.NotNull(data);
		Assert.Equal("CharacterAnimationCacheData", data.gameObject.name);
		// An ID that is not in the manifest gives null.
		Assert.Null(AssetFactory.Instance().LoadAsset<GameObject>(12345));
	}

	[Fact]
	public void AssetCacherKeepsAPrefabUntilTheCacheIsCleared()
	{
		GameObject cached = AssetCacher.Instance().CacheAsset(ANIMATION_CACHE_DATA_TID, 1, AssetCacher.FlushMethod.Remove);
		// Unloading between calls shows the cacher still holds the prefab. The "TID:" string form
		// reaches the same entry as the number.
		Resources.UnloadUnusedAssets();
		Assert.Same(cached, AssetCacher.Instance().CacheAsset("TID:" + ANIMATION_CACHE_DATA_TID, 1, AssetCacher.FlushMethod.Remove));

		AssetCacher.Instance().ClearCache();
		Resources.UnloadUnusedAssets();
		GameObject reloaded = AssetCacher.Instance().CacheAsset(ANIMATION_CACHE_DATA_TID);

		Assert.NotNull(reloaded);
		// After ClearCache the next call loads a new prefab object.
		Assert.NotSame(cached, reloaded);
	}
}
