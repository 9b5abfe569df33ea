// Engine stand-in: UnityEvent and UnityAction. An event holds listeners added at run time and
// persistent calls (a target object and a method name) that a prefab or scene wires; Invoke calls both.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	/// <summary>A call wired in a prefab: the method named m_MethodName on m_Target.</summary>
	[Serializable]
	public class PersistentCall
	{
		public Object m_Target;
		public string m_MethodName;

		internal void Invoke(object[] a_arguments)
		{
			if (!Object.IsAlive(m_Target) || string.IsNullOrEmpty(m_MethodName))
			{
				return;
			}
			for (Type type = m_Target.GetType(); type != null; type = type.BaseType)
			{
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					int count = method.GetParameters().Length;
					if (method.Name == m_MethodName && (count == 0 || count == a_arguments.Length))
					{
						method.Invoke(m_Target, count == 0 ? null : a_arguments);
						return;
					}
				}
			}
			Debug.LogError("No method " + m_MethodName + " on " + m_Target.name);
		}
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField]
		List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

		public void AddPersistentCall(Object a_target, string a_methodName)
		{
			m_PersistentCalls.Add(new PersistentCall { m_Target = a_target, m_MethodName = a_methodName });
		}

		protected void InvokePersistent(params object[] a_arguments)
		{
			foreach (PersistentCall call in m_PersistentCalls.ToArray())
			{
				call.Invoke(a_arguments);
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		[NonSerialized]
		List<UnityAction> m_listeners = new List<UnityAction>();

		List<UnityAction> Listeners
		{
			get { return m_listeners ?? (m_listeners = new List<UnityAction>()); }
		}

		public void AddListener(UnityAction a_call)
		{
			Listeners.Add(a_call);
		}

		public void RemoveListener(UnityAction a_call)
		{
			Listeners.Remove(a_call);
		}

		public void RemoveAllListeners()
		{
			Listeners.Clear();
		}

		public void Invoke()
		{
			InvokePersistent();
			foreach (UnityAction listener in Listeners.ToArray())
			{
				listener();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void Invoke(T0 a_arg0)
		{
			InvokePersistent(a_arg0);
		}
	}
}
