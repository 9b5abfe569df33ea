// Engine stand-in: GameObject. Holds its components (the Transform first), the active flag, tag and
// layer; adding components and changing the active flag drive the lifecycle through Engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_isAsset;
		internal bool m_dontDestroyOnLoad;
		Transform m_transform;

		public string tag = "Untagged";
		public int layer;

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
				if (GetComponent(require.m_Type0) == null)
				{
					AddComponent(require.m_Type0);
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

		public Component[] GetComponents(Type a_type)
		{
			return m_components.Where(c => !c.m_destroyed && a_type.IsInstanceOfType(c)).ToArray();
		}

		public T[] GetComponents<T>()
		{
			return GetComponents(typeof(T)).Cast<T>().ToArray();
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

		/// <summary>Calls the named method on every MonoBehaviour of this object; an error when none has it.</summary>
		public void SendMessage(string a_methodName, object a_value = null)
		{
			bool received = false;
			foreach (Component component in m_components.ToArray())
			{
				if (component is MonoBehaviour && !component.m_destroyed)
				{
					received |= Engine.CallMessage(component, a_methodName, a_value);
				}
			}
			if (!received)
			{
				Debug.LogError("SendMessage " + a_methodName + " has no receiver on " + name);
			}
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

		public static GameObject FindGameObjectWithTag(string a_tag)
		{
			return FindGameObjectsWithTag(a_tag).FirstOrDefault();
		}

		public static GameObject[] FindGameObjectsWithTag(string a_tag)
		{
			return Engine.LiveObjects().Where(go => go.activeInHierarchy && go.tag == a_tag).ToArray();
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
}
