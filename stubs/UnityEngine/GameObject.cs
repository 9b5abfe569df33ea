// Engine stand-in: GameObject. Holds its components (the Transform first), the active flag, tag and
// layer; adding components and changing the active flag drive the lifecycle through Engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_isAsset;
		internal bool m_dontDestroyOnLoad;
		Transform m_transform;

		public string tag = "Untagged";
		public int layer;
		public bool isStatic;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string a_name) : this(a_name, false)
		{
		}

		public GameObject(string a_name, params Type[] a_components) : this(a_name, false)
		{
			foreach (Type type in a_components)
			{
				AddComponent(type);
			}
		}

		internal GameObject(string a_name, bool a_isAsset)
		{
			name = a_name;
			m_isAsset = a_isAsset;
			m_transform = new Transform();
			m_transform.Attach(this);
			m_components.Add(m_transform);
			Engine.Register(this);
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (!m_activeSelf || m_destroyed)
				{
					return false;
				}
				Transform parent = m_transform.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		/// <summary>True for objects of the running scene, false for loaded prefabs and their parts.</summary>
		internal bool IsLive
		{
			get { return !m_isAsset && !m_destroyed; }
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value)
			{
				return;
			}
			bool wasActive = activeInHierarchy;
			m_activeSelf = value;
			bool isActive = activeInHierarchy;
			if (wasActive != isActive && IsLive)
			{
				Engine.OnHierarchyActiveChanged(this, isActive);
			}
		}

		public void SetActiveRecursively(bool a_value)
		{
			foreach (Transform child in m_transform.m_children.ToArray())
			{
				child.gameObject.SetActiveRecursively(a_value);
			}
			SetActive(a_value);
		}

		public bool CompareTag(string a_tag)
		{
			return tag == a_tag;
		}

		internal void ReplaceTransform(Transform a_transform)
		{
			a_transform.CopyFrom(m_transform);
			a_transform.Attach(this);
			m_components[m_components.IndexOf(m_transform)] = a_transform;
			m_transform = a_transform;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type a_type)
		{
			if (a_type == typeof(Transform))
			{
				return m_transform;
			}
			if (typeof(RectTransform).IsAssignableFrom(a_type))
			{
				if (!(m_transform is RectTransform))
				{
					ReplaceTransform(new RectTransform());
				}
				return m_transform;
			}
			foreach (RequireComponent require in a_type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type needed in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
				{
					if (needed != null && GetComponent(needed) == null)
					{
						AddComponent(needed);
					}
				}
			}
			if (a_type.Namespace == "UnityEngine.UI" && !(m_transform is RectTransform))
			{
				ReplaceTransform(new RectTransform());
			}
			Component component = (Component)Activator.CreateInstance(a_type, true);
			component.name = name;
			component.Attach(this);
			m_components.Add(component);
			if (IsLive)
			{
				Engine.OnComponentAdded(component);
			}
			return component;
		}

		internal void AttachCloned(Component a_component)
		{
			if (a_component is Transform)
			{
				m_transform = (Transform)a_component;
				m_components.Insert(0, a_component);
			}
			else
			{
				m_components.Add(a_component);
			}
			a_component.Attach(this);
		}

		public Component GetComponent(Type a_type)
		{
			foreach (Component component in m_components)
			{
				if (!component.m_destroyed && a_type.IsInstanceOfType(component))
				{
					return component;
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(string a_typeName)
		{
			return m_components.FirstOrDefault(c => !c.m_destroyed && (c.GetType().Name == a_typeName || c.GetType().FullName == a_typeName));
		}

		public Component[] GetComponents(Type a_type)
		{
			return m_components.Where(c => !c.m_destroyed && a_type.IsInstanceOfType(c)).ToArray();
		}

		public T[] GetComponents<T>()
		{
			return GetComponents(typeof(T)).Cast<T>().ToArray();
		}

		public void GetComponents<T>(List<T> a_results)
		{
			a_results.Clear();
			a_results.AddRange(GetComponents<T>());
		}

		public Component GetComponentInChildren(Type a_type, bool a_includeInactive = false)
		{
			return GetComponentsInChildren(a_type, a_includeInactive).FirstOrDefault();
		}

		public T GetComponentInChildren<T>(bool a_includeInactive = false)
		{
			return (T)(object)GetComponentInChildren(typeof(T), a_includeInactive);
		}

		public Component[] GetComponentsInChildren(Type a_type, bool a_includeInactive = false)
		{
			List<Component> results = new List<Component>();
			CollectInChildren(a_type, a_includeInactive, results);
			return results.ToArray();
		}

		void CollectInChildren(Type a_type, bool a_includeInactive, List<Component> a_results)
		{
			if (!a_includeInactive && !activeInHierarchy)
			{
				return;
			}
			a_results.AddRange(GetComponents(a_type));
			foreach (Transform child in m_transform.m_children)
			{
				child.gameObject.CollectInChildren(a_type, a_includeInactive, a_results);
			}
		}

		public T[] GetComponentsInChildren<T>(bool a_includeInactive = false)
		{
			return GetComponentsInChildren(typeof(T), a_includeInactive).Cast<T>().ToArray();
		}

		public void GetComponentsInChildren<T>(bool a_includeInactive, List<T> a_results)
		{
			a_results.Clear();
			a_results.AddRange(GetComponentsInChildren<T>(a_includeInactive));
		}

		public Component GetComponentInParent(Type a_type)
		{
			for (Transform current = m_transform; current != null; current = current.parent)
			{
				Component found = current.gameObject.GetComponent(a_type);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component[] GetComponentsInParent(Type a_type, bool a_includeInactive = false)
		{
			List<Component> results = new List<Component>();
			for (Transform current = m_transform; current != null; current = current.parent)
			{
				if (a_includeInactive || current.gameObject.activeInHierarchy)
				{
					results.AddRange(current.gameObject.GetComponents(a_type));
				}
			}
			return results.ToArray();
		}

		public T[] GetComponentsInParent<T>(bool a_includeInactive = false)
		{
			return GetComponentsInParent(typeof(T), a_includeInactive).Cast<T>().ToArray();
		}

		/// <summary>Calls the named method on every MonoBehaviour of this object.</summary>
		public void SendMessage(string a_methodName, object a_value = null, SendMessageOptions a_options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (Component component in m_components.ToArray())
			{
				if (component is MonoBehaviour && !component.m_destroyed)
				{
					received |= Engine.CallMessage(component, a_methodName, a_value);
				}
			}
			if (!received && a_options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + a_methodName + " has no receiver on " + name);
			}
		}

		public void SendMessage(string a_methodName, SendMessageOptions a_options)
		{
			SendMessage(a_methodName, null, a_options);
		}

		public void SendMessageUpwards(string a_methodName, object a_value = null, SendMessageOptions a_options = SendMessageOptions.RequireReceiver)
		{
			for (Transform current = m_transform; current != null; current = current.parent)
			{
				current.gameObject.SendMessage(a_methodName, a_value, SendMessageOptions.DontRequireReceiver);
			}
		}

		public void BroadcastMessage(string a_methodName, object a_value = null, SendMessageOptions a_options = SendMessageOptions.RequireReceiver)
		{
			SendMessage(a_methodName, a_value, SendMessageOptions.DontRequireReceiver);
			foreach (Transform child in m_transform.m_children.ToArray())
			{
				child.gameObject.BroadcastMessage(a_methodName, a_value, a_options);
			}
		}

		public void BroadcastMessage(string a_methodName, SendMessageOptions a_options)
		{
			BroadcastMessage(a_methodName, null, a_options);
		}

		/// <summary>Finds an active scene object by name, or by a path of names split by '/'.</summary>
		public static GameObject Find(string a_name)
		{
			if (string.IsNullOrEmpty(a_name))
			{
				return null;
			}
			string path = a_name.TrimStart('/');
			string[] parts = path.Split('/');
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1])
				{
					continue;
				}
				if (parts.Length == 1)
				{
					return go;
				}
				Transform current = go.transform;
				bool matches = true;
				for (int i = parts.Length - 2; i >= 0 && matches; --i)
				{
					current = current.parent;
					matches = current != null && current.name == parts[i];
				}
				if (matches && (!a_name.StartsWith("/") || current.parent == null))
				{
					return go;
				}
			}
			return null;
		}

		public static GameObject FindWithTag(string a_tag)
		{
			return FindGameObjectWithTag(a_tag);
		}

		public static GameObject FindGameObjectWithTag(string a_tag)
		{
			return FindGameObjectsWithTag(a_tag).FirstOrDefault();
		}

		public static GameObject[] FindGameObjectsWithTag(string a_tag)
		{
			return Engine.LiveObjects().Where(go => go.activeInHierarchy && go.tag == a_tag).ToArray();
		}

		public static GameObject CreatePrimitive(PrimitiveType a_type)
		{
			return new GameObject(a_type.ToString());
		}

		internal override void OnEngineDestroy()
		{
			base.OnEngineDestroy();
			foreach (Component component in m_components)
			{
				component.m_destroyed = true;
			}
		}
	}

	public enum PrimitiveType
	{
		Sphere,
		Capsule,
		Cylinder,
		Cube,
		Plane,
		Quad
	}
}
