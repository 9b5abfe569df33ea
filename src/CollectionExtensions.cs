using System.Collections.Generic;
using System.Linq;

/// <summary>Null-safe checks on collections (strings and arrays included).</summary>
public static class CollectionExtensions
{
	public static bool IsNullOrEmpty<T>(this IEnumerable<T> a_items)
	{
		return a_items == null || !a_items.Any();
	}

	public static int CountOrZero<T>(this IEnumerable<T> a_items)
	{
		return a_items == null ? 0 : a_items.Count();
	}
}
