// Engine stand-in: Component, Behaviour and MonoBehaviour. A MonoBehaviour's Awake/OnEnable/Start/
// Update/LateUpdate/OnDisable/OnDestroy, coroutines and Invoke are run by Engine's frame loop.
using System.Collections;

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

		public Rigidbody2D rigidbody2D
		{
			get { return GetComponent<Rigidbody2D>(); }
		}

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return m_gameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>(bool a_includeInactive = false)
		{
			return m_gameObject.GetComponentInChildren<T>(a_includeInactive);
		}

		public T[] GetComponentsInChildren<T>(bool a_includeInactive = false)
		{
			return m_gameObject.GetComponentsInChildren<T>(a_includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return m_gameObject.GetComponentInParent<T>();
		}

		public void SendMessage(string a_methodName, object a_value = null)
		{
			m_gameObject.SendMessage(a_methodName, a_value);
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

		public Coroutine StartCoroutine(IEnumerator a_routine)
		{
			return Engine.StartCoroutine(this, a_routine);
		}

		public void StopCoroutine(Coroutine a_routine)
		{
			Engine.StopCoroutine(this, a_routine);
		}

		public void StopAllCoroutines()
		{
			Engine.StopAllCoroutines(this);
		}

		/// <summary>Calls the named method of this behaviour a_time seconds from now.</summary>
		public void Invoke(string a_methodName, float a_time)
		{
			// A name with no matching method does nothing when the time comes, as
			// Engine.CallMessage just returns false, whereas Unity logs an error that the invoked
			// method couldn't be called.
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
	}
}
