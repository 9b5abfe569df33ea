/*
 * Looks up the types of each assembly once and keeps them for later calls; the assemblies
 * themselves are not stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

/// <summary>The loaded assemblies and their types, looked up once.</summary>
public static class ReflectionExtensions
{
	private static readonly Dictionary<Assembly, Type[]> sm_types = new Dictionary<Assembly, Type[]>();

	public static Assembly[] GetCachedAssemblies(this AppDomain a_domain)
	{
		// Asked of the domain anew on every call.
		return a_domain.GetAssemblies();
	}

	public static Type[] GetCachedTypes(this Assembly a_assembly)
	{
		Type[] types;
		if (!sm_types.TryGetValue(a_assembly, out types))
		{
			try
			{
				types = a_assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				// When some types fail to load, the ones that did load are kept, and they are
				// cached like a full result.
				types = e.Types.Where(t => t != null).ToArray();
			}
			sm_types[a_assembly] = types;
		}
		return types;
	}
}
