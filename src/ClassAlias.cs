using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Marks a class saved as its parent: its data carries the parent's type, and loads back as this
/// class, the parent's alias.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class ClassAlias : Attribute
{
	private static Dictionary<Type, Type> sm_children;

	public Type Parent { get; private set; }

	public ClassAlias(Type a_parent)
	{
		Parent = a_parent;
	}

	/// <summary>
	/// The type a_type is saved as: its alias parent, or itself.
	/// </summary>
	public static Type ResolveParent(Type a_type)
	{
		ClassAlias alias = (ClassAlias)GetCustomAttribute(a_type, typeof(ClassAlias), false);
		return alias != null ? alias.Parent : a_type;
	}

	/// <summary>
	/// The type that data saved as a_type loads as: the class that aliases it, or itself.
	/// </summary>
	public static Type ResolveChild(Type a_type)
	{
		if (sm_children == null)
		{
			sm_children = new Dictionary<Type, Type>();
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				foreach (Type type in Serializer.GetLoadableTypes(assembly))
				{
					ClassAlias alias = (ClassAlias)GetCustomAttribute(type, typeof(ClassAlias), false);
					if (alias != null)
					{
						sm_children[alias.Parent] = type;
					}
				}
			}
		}
		Type child;
		return sm_children.TryGetValue(a_type, out child) ? child : a_type;
	}
}
