// Engine stand-in: Component, Behaviour and MonoBehaviour. A MonoBehaviour's Awake/OnEnable/Start/
// Update/LateUpdate/OnDisable/OnDestroy, coroutines and Invoke are run by Engine's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		GameObject m_gameObject;

		internal void Attach(GameObject a_gameObject)
		{
			m_gameObject = a_gameObject;
		}

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public Transform transform
		{
			get { return m_gameObject == null ? null : m_gameObject.transform; }
		}

		public override string name
		{
			get { return m_gameObject == null ? base.name : m_gameObject.name; }
			set
			{
				base.name = value;
				if (m_gameObject != null)
				{
					m_gameObject.name = value;
				}
			}
		}

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		public bool CompareTag(string a_tag)
		{
			return m_gameObject.CompareTag(a_tag);
		}

		public Rigidbody2D rigidbody2D
		{
			get { return GetComponent<Rigidbody2D>(); }
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public Component GetComponent(Type a_type)
		{
			return m_gameObject.GetComponent(a_type);
		}

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}

		public Component GetComponent(string a_typeName)
		{
			return m_gameObject.GetComponent(a_typeName);
		}

		public Component[] GetComponents(Type a_type)
		{
			return m_gameObject.GetComponents(a_type);
		}

		public T[] GetComponents<T>()
		{
			return m_gameObject.GetComponents<T>();
		}

		public void GetComponents<T>(List<T> a_results)
		{
			m_gameObject.GetComponents(a_results);
		}

		public Component GetComponentInChildren(Type a_type, bool a_includeInactive = false)
		{
			return m_gameObject.GetComponentInChildren(a_type, a_includeInactive);
		}

		public T GetComponentInChildren<T>(bool a_includeInactive = false)
		{
			return m_gameObject.GetComponentInChildren<T>(a_includeInactive);
		}

		public Component[] GetComponentsInChildren(Type a_type, bool a_includeInactive = false)
		{
			return m_gameObject.GetComponentsInChildren(a_type, a_includeInactive);
		}

		public T[] GetComponentsInChildren<T>(bool a_includeInactive = false)
		{
			return m_gameObject.GetComponentsInChildren<T>(a_includeInactive);
		}

		public void GetComponentsInChildren<T>(bool a_includeInactive, List<T> a_results)
		{
			m_gameObject.GetComponentsInChildren(a_includeInactive, a_results);
		}

		public Component GetComponentInParent(Type a_type)
		{
			return m_gameObject.GetComponentInParent(a_type);
		}

		public T GetComponentInParent<T>()
		{
			return m_gameObject.GetComponentInParent<T>();
		}

		public T[] GetComponentsInParent<T>(bool a_includeInactive = false)
		{
			return m_gameObject.GetComponentsInParent<T>(a_includeInactive);
		}

		public void SendMessage(string a_methodName, object a_value = null, SendMessageOptions a_options = SendMessageOptions.RequireReceiver)
		{
			m_gameObject.SendMessage(a_methodName, a_value, a_options);
		}

		public void SendMessage(string a_methodName, SendMessageOptions a_options)
		{
			m_gameObject.SendMessage(a_methodName, null, a_options);
		}

		public void SendMessageUpwards(string a_methodName, object a_value = null, SendMessageOptions a_options = SendMessageOptions.RequireReceiver)
		{
			m_gameObject.SendMessageUpwards(a_methodName, a_value, a_options);
		}

		public void BroadcastMessage(string a_methodName, object a_value = null, SendMessageOptions a_options = SendMessageOptions.RequireReceiver)
		{
			m_gameObject.BroadcastMessage(a_methodName, a_value, a_options);
		}
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
				{
					return;
				}
				m_enabled = value;
				Engine.OnEnabledChanged(this);
			}
		}

		internal void SetEnabledSilently(bool a_enabled)
		{
			m_enabled = a_enabled;
		}

		public bool isActiveAndEnabled
		{
			get { return m_enabled && gameObject != null && gameObject.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_started;
		internal bool m_onEnableCalled;

		public bool useGUILayout { get; set; }

		public Coroutine StartCoroutine(IEnumerator a_routine)
		{
			return Engine.StartCoroutine(this, a_routine, null);
		}

		public Coroutine StartCoroutine(string a_methodName, object a_value = null)
		{
			IEnumerator routine = Engine.CallMessageForResult(this, a_methodName, a_value) as IEnumerator;
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + a_methodName + "' couldn't be started on " + name);
				return null;
			}
			return Engine.StartCoroutine(this, routine, a_methodName);
		}

		public Coroutine StartCoroutine_Auto(IEnumerator a_routine)
		{
			return StartCoroutine(a_routine);
		}

		public void StopCoroutine(Coroutine a_routine)
		{
			Engine.StopCoroutine(this, a_routine);
		}

		public void StopCoroutine(IEnumerator a_routine)
		{
			Engine.StopCoroutine(this, a_routine);
		}

		public void StopCoroutine(string a_methodName)
		{
			Engine.StopCoroutine(this, a_methodName);
		}

		public void StopAllCoroutines()
		{
			Engine.StopAllCoroutines(this);
		}

		/// <summary>Calls the named method of this behaviour a_time seconds from now.</summary>
		public void Invoke(string a_methodName, float a_time)
		{
			Engine.AddInvoke(this, a_methodName, a_time, -1.0f);
		}

		public void InvokeRepeating(string a_methodName, float a_time, float a_repeatRate)
		{
			Engine.AddInvoke(this, a_methodName, a_time, a_repeatRate);
		}

		public void CancelInvoke()
		{
			Engine.CancelInvoke(this, null);
		}

		public void CancelInvoke(string a_methodName)
		{
			Engine.CancelInvoke(this, a_methodName);
		}

		public bool IsInvoking()
		{
			return Engine.IsInvoking(this, null);
		}

		public bool IsInvoking(string a_methodName)
		{
			return Engine.IsInvoking(this, a_methodName);
		}

		public static void print(object a_message)
		{
			Debug.Log(a_message);
		}
	}
}
