/// <summary>
/// What template assets are loaded for.
/// </summary>
public static class Template
{
	/// <summary>The context an asset is cached for; Base is the game's own (1).</summary>
	public enum CacheContext
	{
		Base = 1
	}
}
