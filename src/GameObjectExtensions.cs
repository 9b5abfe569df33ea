using UnityEngine;

/// <summary>
/// Helpers on GameObject that the engine lacks.
/// </summary>
public static class GameObjectExtensions
{
	/// <summary>The object's T, added when it has none.</summary>
	public static T GetOrAddComponent<T>(this GameObject a_object) where T : Component
	{
		T component = a_object.GetComponent<T>();
		return component != null ? component : a_object.AddComponent<T>();
	}

	/// <summary>The T on the descendant named a_name, or null.</summary>
	public static T GetComponentWithName<T>(this GameObject a_object, string a_name) where T : Component
	{
		Transform child = GameObjectTools.FindChild(a_object, a_name);
		return child != null ? child.GetComponent<T>() : null;
	}
}
