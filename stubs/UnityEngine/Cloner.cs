// Engine stand-in: Object.Instantiate. Copies a GameObject tree with its components' serialized
// fields (public or [SerializeField], of serializable types), points references inside the tree at
// the copies, then wakes the copy up as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

		/// <summary>The fields the engine serializes: public or [SerializeField], not static, const or [NonSerialized].</summary>
		internal static FieldInfo[] SerializedFields(Type a_type)
		{
			FieldInfo[] fields;
			if (s_fields.TryGetValue(a_type, out fields))
			{
				return fields;
			}
			List<FieldInfo> result = new List<FieldInfo>();
			for (Type type = a_type; type != null && !IsEngineBase(type); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsDefined(typeof(NonSerializedAttribute), false) || field.IsInitOnly || typeof(Delegate).IsAssignableFrom(field.FieldType))
					{
						continue;
					}
					if (field.IsPublic || field.IsDefined(typeof(SerializeField), true))
					{
						result.Add(field);
					}
				}
			}
			fields = result.ToArray();
			s_fields[a_type] = fields;
			return fields;
		}

		static bool IsEngineBase(Type a_type)
		{
			return a_type == typeof(Object) || a_type == typeof(Component) || a_type == typeof(Behaviour) || a_type == typeof(MonoBehaviour)
				|| a_type == typeof(ScriptableObject) || a_type == typeof(Transform) || a_type == typeof(object);
		}

		internal static Object Instantiate(Object a_original, Transform a_parent)
		{
			if (!Object.IsAlive(a_original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject sourceRoot = a_original as GameObject;
			if (sourceRoot == null && a_original is Component)
			{
				sourceRoot = ((Component)a_original).gameObject;
			}
			if (sourceRoot == null)
			{
				Object copy = (Object)CreateInstance(a_original.GetType());
				copy.name = a_original.name + "(Clone)";
				CopyFields(a_original, copy, new Dictionary<object, object>());
				return copy;
			}

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree(sourceRoot, map);
			foreach (KeyValuePair<object, object> pair in map.ToArray())
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields(pair.Key, pair.Value, map);
				}
			}
			root.name = sourceRoot.name + "(Clone)";
			if (a_parent != null)
			{
				root.transform.SetParent(a_parent, false);
			}
			Engine.AwakeTree(root);
			return (Object)map[a_original];
		}

		static GameObject CopyTree(GameObject a_source, Dictionary<object, object> a_map)
		{
			GameObject copy = new GameObject(a_source.name, false);
			copy.tag = a_source.tag;
			copy.layer = a_source.layer;
			copy.m_activeSelf = a_source.m_activeSelf;
			a_map[a_source] = copy;
			foreach (Component component in a_source.m_components)
			{
				if (component is Transform)
				{
					if (component is RectTransform && !(copy.transform is RectTransform))
					{
						copy.ReplaceTransform(new RectTransform());
					}
					Transform target = copy.transform;
					Transform source = (Transform)component;
					target.localPosition = source.localPosition;
					target.localRotation = source.localRotation;
					target.localScale = source.localScale;
					if (source is RectTransform)
					{
						RectTransform from = (RectTransform)source;
						RectTransform to = (RectTransform)target;
						to.anchorMin = from.anchorMin;
						to.anchorMax = from.anchorMax;
						to.pivot = from.pivot;
						to.sizeDelta = from.sizeDelta;
					}
					a_map[component] = target;
					continue;
				}
				Component clone = (Component)CreateInstance(component.GetType());
				copy.AttachCloned(clone);
				if (component is Behaviour)
				{
					((Behaviour)clone).SetEnabledSilently(((Behaviour)component).enabled);
				}
				a_map[component] = clone;
			}
			foreach (Transform child in a_source.transform.m_children)
			{
				GameObject childCopy = CopyTree(child.gameObject, a_map);
				childCopy.transform.m_parent = copy.transform;
				copy.transform.m_children.Add(childCopy.transform);
			}
			return copy;
		}

		internal static object CreateInstance(Type a_type)
		{
			if (a_type.IsValueType)
			{
				return Activator.CreateInstance(a_type);
			}
			ConstructorInfo ctor = a_type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(a_type);
		}

		/// <summary>[Serializable] on the class or a base: the game's polymorphic data (results,
		/// requirements in a SerializedList) carries it on the base class alone.</summary>
		static bool IsSerializable(Type a_type)
		{
			for (Type type = a_type; type != null; type = type.BaseType)
			{
				if (type.IsDefined(typeof(SerializableAttribute), false))
				{
					return true;
				}
			}
			return false;
		}

		static void CopyFields(object a_source, object a_target, Dictionary<object, object> a_map)
		{
			foreach (FieldInfo field in SerializedFields(a_source.GetType()))
			{
				object value;
				if (TryCopyValue(field.GetValue(a_source), field.FieldType, a_map, 0, out value))
				{
					field.SetValue(a_target, value);
				}
			}
		}

		static bool TryCopyValue(object a_value, Type a_type, Dictionary<object, object> a_map, int a_depth, out object a_result)
		{
			a_result = null;
			if (a_value == null)
			{
				// A null stays null in the copy. Unity's serializer gives the clone an empty array
				// or list, or a new instance of a serializable class, in place of null.
				return !a_type.IsValueType;
			}
			Object engineObject = a_value as Object;
			if (engineObject != null)
			{
				object mapped;
				a_result = a_map.TryGetValue(engineObject, out mapped) ? mapped : a_value;
				return true;
			}
			Type type = a_value.GetType();
			if (type.IsPrimitive || type.IsEnum || a_value is string || a_value is decimal)
			{
				a_result = a_value;
				return true;
			}
			if (a_depth > 10)
			{
				return false;
			}
			// This stub also copies arrays of arrays and lists of lists. Unity does not serialize
			// these and leaves such fields at their default.
			if (type.IsArray)
			{
				Array source = (Array)a_value;
				Type elementType = type.GetElementType();
				Array copy = Array.CreateInstance(elementType, source.Length);
				for (int i = 0; i < source.Length; ++i)
				{
					object element;
					if (TryCopyValue(source.GetValue(i), elementType, a_map, a_depth + 1, out element))
					{
						copy.SetValue(element, i);
					}
				}
				a_result = copy;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList source = (IList)a_value;
				Type elementType = type.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in source)
				{
					object element;
					if (TryCopyValue(item, elementType, a_map, a_depth + 1, out element))
					{
						copy.Add(element);
					}
				}
				a_result = copy;
				return true;
			}
			if (type.IsValueType)
			{
				// Any struct is copied whole here, private fields included. Unity copies only the
				// serialized fields of a custom struct marked [Serializable] and leaves other
				// custom structs at their default.
				a_result = a_value;
				return true;
			}
			if (!IsSerializable(type))
			{
				return false;
			}
			object target = CreateInstance(type);
			foreach (FieldInfo field in SerializedFields(type))
			{
				object value;
				if (TryCopyValue(field.GetValue(a_value), field.FieldType, a_map, a_depth + 1, out value))
				{
					field.SetValue(target, value);
				}
			}
			a_result = target;
			return true;
		}
	}
}
