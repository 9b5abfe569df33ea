// Engine stand-in: UnityEngine.Object, the base of every engine object. Keeps names, instance IDs and
// the destroyed state that makes `obj == null` true; Instantiate deep-copies through Cloner.
using System;
using System.Linq;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		DontSave = 52
	}

	public class Object
	{
		static int s_nextInstanceID;

		internal bool m_destroyed;
		int m_instanceID = System.Threading.Interlocked.Increment(ref s_nextInstanceID);
		string m_name = "";

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value ?? ""; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID()
		{
			return m_instanceID;
		}

		internal static bool IsAlive(Object a_obj)
		{
			return !ReferenceEquals(a_obj, null) && !a_obj.m_destroyed;
		}

		public static implicit operator bool(Object a_obj)
		{
			return IsAlive(a_obj);
		}

		public static bool operator ==(Object a_lhs, Object a_rhs)
		{
			bool lhsNull = !IsAlive(a_lhs);
			bool rhsNull = !IsAlive(a_rhs);
			if (lhsNull || rhsNull)
			{
				return lhsNull && rhsNull;
			}
			return ReferenceEquals(a_lhs, a_rhs);
		}

		public static bool operator !=(Object a_lhs, Object a_rhs)
		{
			return !(a_lhs == a_rhs);
		}

		public override bool Equals(object a_other)
		{
			if (a_other == null)
			{
				return !IsAlive(this);
			}
			return ReferenceEquals(this, a_other);
		}

		public override int GetHashCode()
		{
			return m_instanceID;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public static Object Instantiate(Object a_original)
		{
			return Cloner.Instantiate(a_original, null);
		}

		public static Object Instantiate(Object a_original, Transform a_parent)
		{
			return Cloner.Instantiate(a_original, a_parent);
		}

		public static T Instantiate<T>(T a_original) where T : Object
		{
			return (T)Instantiate((Object)a_original);
		}

		public static T Instantiate<T>(T a_original, Transform a_parent) where T : Object
		{
			return (T)Instantiate((Object)a_original, a_parent);
		}

		/// <summary>Destroys the object at the end of this frame, or a_delay seconds later.</summary>
		public static void Destroy(Object a_obj, float a_delay = 0.0f)
		{
			if (!IsAlive(a_obj))
			{
				return;
			}
			Engine.QueueDestroy(a_obj, a_delay);
		}

		public static void DestroyImmediate(Object a_obj, bool a_allowDestroyingAssets = false)
		{
			if (!IsAlive(a_obj))
			{
				return;
			}
			Engine.DestroyNow(a_obj);
		}

		public static void DontDestroyOnLoad(Object a_target)
		{
			GameObject go = a_target as GameObject;
			if (go == null && a_target is Component)
			{
				go = ((Component)a_target).gameObject;
			}
			if (go != null)
			{
				go.transform.root.gameObject.m_dontDestroyOnLoad = true;
			}
		}

		public static Object FindObjectOfType(Type a_type)
		{
			return Engine.FindObjectsOfType(a_type).FirstOrDefault();
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type a_type)
		{
			return Engine.FindObjectsOfType(a_type).ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Engine.FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		}

		/// <summary>Called by the engine when the object is destroyed.</summary>
		internal virtual void OnEngineDestroy()
		{
			m_destroyed = true;
		}
	}
}
