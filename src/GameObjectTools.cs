using UnityEngine;

/// <summary>
/// Searches of object trees, inactive objects included, and animator helpers.
/// </summary>
public static class GameObjectTools
{
	/// <summary>
	/// The first object named a_name below a_parent, at any depth; null if none.
	/// </summary>
	public static Transform FindChild(Transform a_parent, string a_name)
	{
		foreach (Transform child in a_parent)
		{
			Transform found = child.name == a_name ? child : FindChild(child, a_name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static Transform FindChild(GameObject a_parent, string a_name)
	{
		return FindChild(a_parent.transform, a_name);
	}

	/// <summary>
	/// The first T on a_object or below it, inactive objects included.
	/// </summary>
	public static T GetComponentInChildren<T>(GameObject a_object) where T : Component
	{
		return a_object != null ? a_object.GetComponentInChildren<T>(true) : null;
	}

	public static T GetComponentInChildren<T>(Transform a_object) where T : Component
	{
		return a_object != null ? GetComponentInChildren<T>(a_object.gameObject) : null;
	}

	/// <summary>
	/// The first T on a_object or its parents; inactive ones count when a_includeInactive.
	/// </summary>
	public static T GetComponentInParent<T>(Transform a_object, bool a_includeInactive) where T : Component
	{
		for (Transform current = a_object; current != null; current = current.parent)
		{
			T component = current.GetComponent<T>();
			if (component != null && (a_includeInactive || current.gameObject.activeInHierarchy))
			{
				return component;
			}
		}
		return null;
	}

	public static T GetComponentInParent<T>(GameObject a_object, bool a_includeInactive) where T : Component
	{
		return GetComponentInParent<T>(a_object.transform, a_includeInactive);
	}

	/// <summary>
	/// The first component on a_object that is a T (an interface or a base class).
	/// </summary>
	public static T GetComponentThatImplements<T>(GameObject a_object) where T : class
	{
		foreach (Component component in a_object.GetComponents<Component>())
		{
			T result = component as T;
			if (result != null)
			{
				return result;
			}
		}
		return null;
	}

	/// <summary>
	/// Sets a_trigger on a_animator; returns the seconds the state it leads to plays.
	/// </summary>
	public static float PlayTrigger(Animator a_animator, string a_trigger, int a_layer)
	{
		a_animator.SetTrigger(a_trigger);
		return GetAnimationTime(a_animator, a_layer);
	}

	/// <summary>
	/// PlayTrigger on the first Animator on or below a_object; 0 when there is none.
	/// </summary>
	public static float PlayTrigger(GameObject a_object, string a_trigger)
	{
		Animator animator = GetComponentInChildren<Animator>(a_object);
		return animator != null ? PlayTrigger(animator, a_trigger, 0) : 0.0f;
	}

	/// <summary>
	/// The seconds the current state of layer a_layer plays.
	/// </summary>
	public static float GetAnimationTime(Animator a_animator, int a_layer)
	{
		return a_animator.GetCurrentAnimatorStateInfo(a_layer).length;
	}

	/// <summary>
	/// Keeps a_object and every object below it through scene loads.
	/// </summary>
	public static void DontDestroyOnLoadRecursive(GameObject a_object)
	{
		foreach (Transform transform in a_object.GetComponentsInChildren<Transform>(true))
		{
			Object.DontDestroyOnLoad(transform.gameObject);
		}
	}

	/// <summary>
	/// The template ID of what the store SKU a_sku makes, or tid.NULL when no creator has it.
	/// </summary>
	public static uint GetTemplateIDFromSKU(string a_sku)
	{
		Store.Creator creator = Store.Manager.ItemFactory.GetCreator<Store.Creator>(a_sku);
		return creator != null ? creator.ID : (uint)tid.NULL;
	}
}
