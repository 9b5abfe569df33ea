using UnityEngine;

namespace Platform.Utility
{
	/// <summary>
	/// A MonoBehaviour of which one lives at a time. Instance finds it among the scene's objects, or
	/// makes it on a GameObject of its own that survives scene loads.
	/// </summary>
	public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T s_instance;

		public static T Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = FindObjectOfType<T>();
				}
				if (s_instance == null && !Application.isQuitRequested)
				{
					// Made inactive so that Awake, which may read Instance, runs once the instance is known.
					GameObject owner = new GameObject(typeof(T).Name);
					owner.SetActive(false);
					s_instance = owner.AddComponent<T>();
					DontDestroyOnLoad(owner);
					owner.SetActive(true);
				}
				return s_instance;
			}
		}

		public static bool HasInstance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = FindObjectOfType<T>();
				}
				return s_instance != null;
			}
		}

		/// <summary>
		/// Whether quitting the application destroys the singleton's GameObject.
		/// </summary>
		protected virtual bool DestroyGameObjectOnQuit
		{
			get { return false; }
		}

		/// <summary>
		/// Makes sure this object is the instance and that it survives scene loads.
		/// </summary>
		public void VerifyCreate()
		{
			if (s_instance == null)
			{
				s_instance = this as T;
			}
			DontDestroyOnLoad(gameObject);
		}

		protected virtual void OnDestroy()
		{
			if (s_instance == this)
			{
				s_instance = null;
			}
		}

		protected virtual void OnApplicationQuit()
		{
			if (DestroyGameObjectOnQuit)
			{
				Destroy(gameObject);
			}
		}
	}
}
