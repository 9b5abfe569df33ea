using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Base of the serializers, which save the fields that a class marks with PropertyFlags and load
/// them back; holds the type and property tables and the conversions they share. Types go by
/// their full name, or by its DJB hash as a type ID; properties by field name or its hash.
/// </summary>
public abstract class Serializer
{
	/// <summary>
	/// The fields of a type that a serializer sees, base class fields first.
	/// </summary>
	public class PropertyList
	{
		private static readonly Dictionary<Type, PropertyList> sm_lists = new Dictionary<Type, PropertyList>();

		public Property[] m_Properties;
		public string m_sName;

		/// <summary>
		/// A field's flags come from its own PropertyFlags attribute, else from its class's (PF_NONE without).
		/// </summary>
		public static PropertyList GetOrCreate(Type a_type)
		{
			PropertyList list;
			if (sm_lists.TryGetValue(a_type, out list))
			{
				return list;
			}
			List<Property> properties = new List<Property>();
			Stack<Type> hierarchy = new Stack<Type>();
			for (Type type = a_type; type != null && type != typeof(object); type = type.BaseType)
			{
				hierarchy.Push(type);
			}
			foreach (Type type in hierarchy)
			{
				PropertyFlagsAttribute classFlags = (PropertyFlagsAttribute)type.GetCustomAttributes(typeof(PropertyFlagsAttribute), true).FirstOrDefault();
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsDefined(typeof(NonSerializedAttribute), false) || field.IsDefined(typeof(CompilerGeneratedAttribute), false))
					{
						continue;
					}
					PropertyFlagsAttribute fieldFlags = (PropertyFlagsAttribute)field.GetCustomAttributes(typeof(PropertyFlagsAttribute), true).FirstOrDefault() ?? classFlags;
					Property property = new Property();
					property.m_pField = field;
					property.m_eFlags = fieldFlags != null ? fieldFlags.m_nFlags : PropertyFlags.PF_NONE;
					property.m_nID = HashAlgorithms.DJBHash(field.Name);
					properties.Add(property);
				}
			}
			list = new PropertyList();
			list.m_Properties = properties.ToArray();
			list.m_sName = a_type.Name;
			sm_lists[a_type] = list;
			return list;
		}
	}

	public class Property
	{
		public FieldInfo m_pField;
		public PropertyFlags m_eFlags;
		public uint m_nID;
	}

	public const uint MAX_BINARY_SIZE = 4 * 1024 * 1024;
	public const string TID_PREFIX = "TID:";

	private static readonly Dictionary<string, Type> sm_typesByName = new Dictionary<string, Type>();
	private static readonly Dictionary<uint, Type> sm_typesByID = new Dictionary<uint, Type>();

	/// <summary>
	/// The GameObject that loaded MonoBehaviours are added to.
	/// </summary>
	public GameObject m_pGameObject;

	public abstract byte[] GetData();

	public abstract void SetData(byte[] a_Data);

	public abstract void Save(object a_pObject, PropertyFlags a_nFlags);

	public abstract object Load(PropertyFlags a_nFlags);

	/// <summary>
	/// Saves the PF_SAVE fields of a_pObject.
	/// </summary>
	public virtual void Save(object a_pObject)
	{
		Save(a_pObject, PropertyFlags.PF_SAVE);
	}

	public virtual object Load()
	{
		return Load(PropertyFlags.PF_SAVE);
	}

	public static string GetSerializedName(Type a_type, bool a_withAssembly)
	{
		return a_withAssembly ? a_type.AssemblyQualifiedName : a_type.FullName;
	}

	/// <summary>
	/// The type of a serialized name, looked up in every loaded assembly; null if none.
	/// </summary>
	public static Type GetTypeFromName(string a_name)
	{
		Type type;
		if (!sm_typesByName.TryGetValue(a_name, out type))
		{
			type = Type.GetType(a_name, false);
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = type ?? assembly.GetType(a_name, false);
			}
			sm_typesByName[a_name] = type;
		}
		return type;
	}

	public static IndexedValue<uint> GetTypeID(Type a_type)
	{
		uint id = HashAlgorithms.DJBHash(GetSerializedName(a_type, false));
		sm_typesByID[id] = a_type;
		return new IndexedValue<uint>(id);
	}

	/// <summary>
	/// The type whose ID is a_id, among the types seen or else all loaded; null if none.
	/// </summary>
	public static Type GetTypeFromID(uint a_id)
	{
		Type type;
		if (!sm_typesByID.TryGetValue(a_id, out type))
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				foreach (Type candidate in GetLoadableTypes(assembly))
				{
					if (candidate.FullName != null && HashAlgorithms.DJBHash(candidate.FullName) == a_id)
					{
						sm_typesByID[a_id] = type = candidate;
					}
				}
			}
		}
		return type;
	}

	public static IEnumerable<Type> GetLoadableTypes(Assembly a_assembly)
	{
		return a_assembly.GetCachedTypes();
	}

	/// <summary>
	/// A new object of a_type: a MonoBehaviour on a_owner, a ScriptableObject asset, or a plain object.
	/// </summary>
	public static object MakeObject(Type a_type, GameObject a_owner)
	{
		if (typeof(Component).IsAssignableFrom(a_type))
		{
			if (a_owner == null)
			{
				throw new Exception("No GameObject to add " + a_type.Name + " to");
			}
			return a_owner.AddComponent(a_type);
		}
		if (typeof(ScriptableObject).IsAssignableFrom(a_type))
		{
			return ScriptableObject.CreateInstance(a_type);
		}
		if (a_type.IsValueType || a_type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
		{
			return Activator.CreateInstance(a_type, true);
		}
		return RuntimeHelpers.GetUninitializedObject(a_type);
	}

	/// <summary>
	/// Calls a_pObject's parameterless method a_name (OnPreSave, OnPostLoad, ...) if it has one.
	/// </summary>
	public static void InvokeObjectFunction(object a_pObject, string a_name)
	{
		MethodInfo method = a_pObject.GetType().GetMethod(a_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
		if (method != null)
		{
			method.Invoke(a_pObject, null);
		}
	}

	public static Property GetPropertyByName(PropertyList a_list, string a_name)
	{
		return a_list.m_Properties.FirstOrDefault(p => p.m_pField.Name == a_name);
	}

	public static Property GetPropertyByID(PropertyList a_list, uint a_id)
	{
		return a_list.m_Properties.FirstOrDefault(p => p.m_nID == a_id);
	}

	/// <summary>
	/// The type of the items of an array or list (object for an untyped list).
	/// </summary>
	public static Type GetContainedType(Type a_type)
	{
		if (a_type.IsArray)
		{
			return a_type.GetElementType();
		}
		Type list = a_type.GetInterfaces().Concat(new Type[] { a_type }).FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IList<>));
		return list != null ? list.GetGenericArguments()[0] : typeof(object);
	}

	/// <summary>
	/// The template ID of a prefab or of a component on one; 0 for null or an object without.
	/// </summary>
	public static int GetUnityObjectID(UnityEngine.Object a_object)
	{
		GameObject go = a_object as GameObject;
		if (go == null && a_object is Component)
		{
			go = ((Component)a_object).gameObject;
		}
		return go != null ? (int)go.GetComponent<TemplateID>() : tid.NULL;
	}

	/// <summary>
	/// Whether values of a_type convert to and from a string: numbers, bools, strings, enums,
	/// DateTime and the float structs (vectors, quaternions, colors).
	/// </summary>
	public static bool CanCastToString(Type a_type)
	{
		return a_type.IsPrimitive || a_type.IsEnum || a_type == typeof(string) || a_type == typeof(decimal) || a_type == typeof(DateTime) || FloatFields(a_type) != null;
	}

	public static string CastPropertyToString(object a_value)
	{
		if (a_value == null)
		{
			return string.Empty;
		}
		if (a_value is DateTime)
		{
			return ((DateTime)a_value).Ticks.ToString(CultureInfo.InvariantCulture);
		}
		FieldInfo[] fields = FloatFields(a_value.GetType());
		if (fields != null)
		{
			return string.Join(",", fields.Select(f => ((float)f.GetValue(a_value)).ToString("R", CultureInfo.InvariantCulture)).ToArray());
		}
		return Convert.ToString(a_value, CultureInfo.InvariantCulture);
	}

	public static object CastPropertyToType(Type a_type, string a_value)
	{
		if (a_type == typeof(string))
		{
			return a_value;
		}
		if (a_type.IsEnum)
		{
			return Enum.Parse(a_type, a_value);
		}
		if (a_type == typeof(DateTime))
		{
			return new DateTime(long.Parse(a_value, CultureInfo.InvariantCulture));
		}
		FieldInfo[] fields = FloatFields(a_type);
		if (fields != null)
		{
			object value = Activator.CreateInstance(a_type);
			string[] parts = a_value.Split(',');
			for (int i = 0; i < fields.Length; ++i)
			{
				fields[i].SetValue(value, float.Parse(parts[i], CultureInfo.InvariantCulture));
			}
			return value;
		}
		return Convert.ChangeType(a_value, a_type, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The fields of a struct made only of public floats, or null.
	/// </summary>
	private static FieldInfo[] FloatFields(Type a_type)
	{
		if (!a_type.IsValueType || a_type.IsPrimitive || a_type.IsEnum)
		{
			return null;
		}
		FieldInfo[] fields = a_type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		return fields.Length > 0 && fields.All(f => f.IsPublic && f.FieldType == typeof(float)) ? fields : null;
	}
}
