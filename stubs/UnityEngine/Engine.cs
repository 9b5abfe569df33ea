// Engine stand-in: the frame loop that plays Unity's part. It keeps the scene's objects, calls the
// MonoBehaviour messages in the engine's order, runs coroutines, Invoke timers, delayed destroys and
// scene loads. The host and the tests drive it with Frame() and Run(frames).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Seconds that one frame advances Time.time by (before Time.timeScale).</summary>
		public static float FrameTime = 1.0f / 60.0f;

		/// <summary>Exceptions thrown by game code inside engine callbacks; the engine logs them and goes on, as Unity does.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
		internal static AsyncOperation s_pendingScene;
		internal static string s_pendingSceneName;

		class InvokeEntry
		{
			public MonoBehaviour m_owner;
			public string m_method;
			public float m_time;
			public float m_repeat;
		}

		internal static void Register(GameObject a_gameObject)
		{
			if (!a_gameObject.m_isAsset)
			{
				s_objects.Add(a_gameObject);
			}
		}

		/// <summary>The objects of the running scene, in creation order.</summary>
		internal static List<GameObject> LiveObjects()
		{
			return s_objects.Where(go => go.IsLive).ToList();
		}

		internal static int RootIndex(Transform a_transform)
		{
			return s_objects.Where(go => go.transform.parent == null).ToList().IndexOf(a_transform.gameObject);
		}

		internal static IEnumerable<Object> FindObjectsOfType(Type a_type)
		{
			foreach (GameObject go in LiveObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (a_type.IsInstanceOfType(go))
				{
					yield return go;
				}
				foreach (Component component in go.m_components.ToArray())
				{
					if (!component.m_destroyed && a_type.IsInstanceOfType(component))
					{
						yield return component;
					}
				}
			}
		}

		// ---- the frame loop ----

		/// <summary>Runs frames until Application.Quit() is called or a_frames have run; returns the frames run.</summary>
		public static int Run(int a_frames)
		{
			int count = 0;
			while (count < a_frames && !Application.s_quitRequested)
			{
				Frame();
				++count;
			}
			return count;
		}

		/// <summary>Runs one frame: time, Start, Update, Invoke, coroutines, LateUpdate, end of frame, destroys, scene load.</summary>
		public static void Frame()
		{
			// Time moves by the fixed FrameTime each frame, not by real elapsed time, and no
			// FixedUpdate, physics step or rendering happens anywhere in this frame, unlike
			// Unity's player loop.
			Time.Advance(FrameTime);
			RunStarts();
			foreach (MonoBehaviour behaviour in ActiveBehaviours())
			{
				if (behaviour.m_started && behaviour.isActiveAndEnabled)
				{
					CallMessage(behaviour, "Update", null);
				}
			}
			RunInvokes();
			StepCoroutines(false);
			foreach (MonoBehaviour behaviour in ActiveBehaviours())
			{
				if (behaviour.m_started && behaviour.isActiveAndEnabled)
				{
					CallMessage(behaviour, "LateUpdate", null);
				}
			}
			StepCoroutines(true);
			ProcessDestroys();
			ProcessSceneLoad();
		}

		/// <summary>Destroys every object, stops all coroutines and timers and sets time back to zero.</summary>
		public static void Reset()
		{
			// Again while the OnDestroy handlers make new objects (a singleton asked for while going).
			for (int pass = 0; pass < 10 && s_objects.Any(go => go.IsLive); ++pass)
			{
				foreach (GameObject go in s_objects.ToArray())
				{
					if (go.IsLive && go.transform.parent == null)
					{
						DestroyNow(go);
					}
				}
			}
			s_objects.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_destroyQueue.Clear();
			s_pendingScene = null;
			s_pendingSceneName = null;
			Exceptions.Clear();
			Time.ResetClock();
			Application.s_quitRequested = false;
			Application.s_loadedLevelName = "";
		}

		static List<MonoBehaviour> ActiveBehaviours()
		{
			List<MonoBehaviour> result = new List<MonoBehaviour>();
			foreach (GameObject go in LiveObjects())
			{
				if (go.activeInHierarchy)
				{
					result.AddRange(go.m_components.OfType<MonoBehaviour>());
				}
			}
			return result;
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 100; ++pass)
			{
				List<MonoBehaviour> pending = ActiveBehaviours().Where(b => !b.m_started && b.m_awoken && b.isActiveAndEnabled && !b.m_destroyed).ToList();
				if (pending.Count == 0)
				{
					return;
				}
				foreach (MonoBehaviour behaviour in pending)
				{
					if (!behaviour.m_started && behaviour.isActiveAndEnabled && !behaviour.m_destroyed)
					{
						behaviour.m_started = true;
						CallMessage(behaviour, "Start", null);
					}
				}
			}
		}

		/// <summary>Sends a message to every behaviour of the running scene.</summary>
		internal static void SendToAll(string a_message)
		{
			foreach (MonoBehaviour behaviour in ActiveBehaviours())
			{
				CallMessage(behaviour, a_message, null);
			}
		}

		// ---- lifecycle ----

		internal static void OnComponentAdded(Component a_component)
		{
			MonoBehaviour behaviour = a_component as MonoBehaviour;
			if (behaviour != null && behaviour.gameObject.activeInHierarchy)
			{
				Awake(behaviour);
				if (behaviour.enabled && !behaviour.m_destroyed)
				{
					Enable(behaviour);
				}
			}
		}

		/// <summary>Calls Awake and OnEnable on every component of a freshly made or cloned tree that is active.</summary>
		internal static void AwakeTree(GameObject a_root)
		{
			foreach (GameObject go in Subtree(a_root))
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				foreach (MonoBehaviour behaviour in go.m_components.OfType<MonoBehaviour>().ToArray())
				{
					OnComponentAdded(behaviour);
				}
			}
		}

		static void Awake(MonoBehaviour a_behaviour)
		{
			if (!a_behaviour.m_awoken)
			{
				a_behaviour.m_awoken = true;
				CallMessage(a_behaviour, "Awake", null);
			}
		}

		static void Enable(MonoBehaviour a_behaviour)
		{
			if (!a_behaviour.m_onEnableCalled)
			{
				a_behaviour.m_onEnableCalled = true;
				CallMessage(a_behaviour, "OnEnable", null);
			}
		}

		static void Disable(MonoBehaviour a_behaviour)
		{
			if (a_behaviour.m_onEnableCalled)
			{
				a_behaviour.m_onEnableCalled = false;
				CallMessage(a_behaviour, "OnDisable", null);
			}
		}

		static List<GameObject> Subtree(GameObject a_root)
		{
			List<GameObject> result = new List<GameObject>();
			Stack<Transform> open = new Stack<Transform>();
			open.Push(a_root.transform);
			while (open.Count > 0)
			{
				Transform current = open.Pop();
				result.Add(current.gameObject);
				for (int i = current.m_children.Count - 1; i >= 0; --i)
				{
					open.Push(current.m_children[i]);
				}
			}
			return result;
		}

		internal static void OnHierarchyActiveChanged(GameObject a_root, bool a_active)
		{
			foreach (GameObject go in Subtree(a_root))
			{
				if (go != a_root && !go.activeSelf)
				{
					continue;
				}
				if (go.activeInHierarchy != a_active)
				{
					continue;
				}
				foreach (MonoBehaviour behaviour in go.m_components.OfType<MonoBehaviour>().ToArray())
				{
					if (behaviour.m_destroyed)
					{
						continue;
					}
					if (a_active)
					{
						Awake(behaviour);
						if (behaviour.enabled)
						{
							Enable(behaviour);
						}
					}
					else
					{
						Disable(behaviour);
						StopAllCoroutines(behaviour);
					}
				}
			}
		}

		internal static void OnEnabledChanged(Behaviour a_behaviour)
		{
			MonoBehaviour behaviour = a_behaviour as MonoBehaviour;
			if (behaviour == null || behaviour.gameObject == null || !behaviour.gameObject.IsLive || !behaviour.gameObject.activeInHierarchy)
			{
				return;
			}
			if (behaviour.enabled)
			{
				Awake(behaviour);
				Enable(behaviour);
			}
			else
			{
				Disable(behaviour);
			}
		}

		// ---- destroying ----

		internal static void QueueDestroy(Object a_obj, float a_delay)
		{
			s_destroyQueue.Add(new KeyValuePair<Object, float>(a_obj, Time.time + a_delay));
		}

		static void ProcessDestroys()
		{
			List<KeyValuePair<Object, float>> due = s_destroyQueue.Where(entry => entry.Value <= Time.time + 1e-5f).ToList();
			foreach (KeyValuePair<Object, float> entry in due)
			{
				s_destroyQueue.Remove(entry);
			}
			foreach (KeyValuePair<Object, float> entry in due)
			{
				if (Object.IsAlive(entry.Key))
				{
					DestroyNow(entry.Key);
				}
			}
		}

		internal static void DestroyNow(Object a_obj)
		{
			GameObject go = a_obj as GameObject;
			if (go != null)
			{
				DestroyGameObject(go);
				return;
			}
			Component component = a_obj as Component;
			if (component != null)
			{
				if (component is Transform)
				{
					Debug.LogError("Can't destroy the Transform of " + component.name);
					return;
				}
				MonoBehaviour behaviour = component as MonoBehaviour;
				if (behaviour != null && component.gameObject.IsLive)
				{
					Disable(behaviour);
					if (behaviour.m_awoken)
					{
						CallMessage(behaviour, "OnDestroy", null);
					}
					Forget(behaviour);
				}
				component.gameObject.m_components.Remove(component);
				component.OnEngineDestroy();
				return;
			}
			if (a_obj is ScriptableObject)
			{
				CallMessage(a_obj, "OnDisable", null);
				CallMessage(a_obj, "OnDestroy", null);
			}
			a_obj.OnEngineDestroy();
		}

		static void DestroyGameObject(GameObject a_root)
		{
			List<GameObject> tree = Subtree(a_root);
			if (a_root.IsLive)
			{
				foreach (GameObject go in tree)
				{
					foreach (MonoBehaviour behaviour in go.m_components.OfType<MonoBehaviour>().ToArray())
					{
						Disable(behaviour);
					}
				}
				foreach (GameObject go in tree)
				{
					foreach (MonoBehaviour behaviour in go.m_components.OfType<MonoBehaviour>().ToArray())
					{
						if (behaviour.m_awoken && !behaviour.m_destroyed)
						{
							CallMessage(behaviour, "OnDestroy", null);
						}
						Forget(behaviour);
					}
				}
			}
			Transform parent = a_root.transform.parent;
			if (parent != null)
			{
				parent.m_children.Remove(a_root.transform);
				a_root.transform.m_parent = null;
			}
			foreach (GameObject go in tree)
			{
				go.OnEngineDestroy();
				s_objects.Remove(go);
			}
		}

		static void Forget(MonoBehaviour a_behaviour)
		{
			StopAllCoroutines(a_behaviour);
			s_invokes.RemoveAll(entry => entry.m_owner == (object)a_behaviour);
		}

		// ---- scene loading ----

		internal static AsyncOperation QueueSceneLoad(string a_name, int a_index)
		{
			AsyncOperation operation = new AsyncOperation();
			s_pendingScene = operation;
			s_pendingSceneName = a_name;
			Application.s_pendingLevel = a_index;
			return operation;
		}

		/// <summary>
		/// A queued load finishes at the end of the frame it was asked for in, once activation is
		/// allowed, so progress only ever reads 0, 0.9 or 1; Unity's asynchronous load can take
		/// several frames and reports progress in between.
		/// </summary>
		static void ProcessSceneLoad()
		{
			AsyncOperation operation = s_pendingScene;
			if (operation == null)
			{
				return;
			}
			if (!operation.allowSceneActivation)
			{
				operation.m_progress = 0.9f;
				return;
			}
			s_pendingScene = null;
			LoadSceneNow(s_pendingSceneName, Application.s_pendingLevel);
			operation.m_progress = 1.0f;
			operation.m_isDone = true;
		}

		/// <summary>Unloads every root object not kept by DontDestroyOnLoad, then loads the named (empty) scene.</summary>
		internal static void LoadSceneNow(string a_name, int a_index)
		{
			foreach (GameObject go in LiveObjects())
			{
				if (go.transform.parent == null && !go.m_dontDestroyOnLoad && go.IsLive)
				{
					DestroyNow(go);
				}
			}
			Application.s_loadedLevelName = a_name ?? "";
			Time.s_levelLoadTime = Time.time;
			foreach (MonoBehaviour behaviour in ActiveBehaviours())
			{
				CallMessage(behaviour, "OnLevelWasLoaded", a_index);
			}
			SceneManagement.SceneManager.RaiseSceneLoaded(a_name, a_index);
		}

		// ---- messages ----

		static MethodInfo FindMethod(Type a_type, string a_name, bool a_withArgument)
		{
			string key = a_type.AssemblyQualifiedName + "|" + a_name + "|" + a_withArgument;
			MethodInfo method;
			if (s_methods.TryGetValue(key, out method))
			{
				return method;
			}
			for (Type type = a_type; type != null && method == null; type = type.BaseType)
			{
				foreach (MethodInfo candidate in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (candidate.Name != a_name || candidate.IsGenericMethodDefinition)
					{
						continue;
					}
					int count = candidate.GetParameters().Length;
					if (count == 0 || (count == 1 && a_withArgument))
					{
						method = candidate;
						if (count == 1 || !a_withArgument)
						{
							break;
						}
					}
				}
			}
			s_methods[key] = method;
			return method;
		}

		/// <summary>Calls the named method if the object has one; a method that returns IEnumerator starts as a coroutine.</summary>
		internal static bool CallMessage(Object a_target, string a_name, object a_argument)
		{
			MethodInfo method = FindMethod(a_target.GetType(), a_name, a_argument != null);
			if (method == null)
			{
				return false;
			}
			object result = Invoke(a_target, method, a_argument);
			IEnumerator routine = result as IEnumerator;
			MonoBehaviour behaviour = a_target as MonoBehaviour;
			// Any message that returns IEnumerator becomes a coroutine here, Update and LateUpdate
			// included; Unity lets Start be a coroutine but reports an error for Update,
			// LateUpdate and similar per-frame messages.
			if (routine != null && behaviour != null)
			{
				StartCoroutine(behaviour, routine);
			}
			return true;
		}

		static object Invoke(Object a_target, MethodInfo a_method, object a_argument)
		{
			object[] arguments = a_method.GetParameters().Length == 0 ? null : new object[] { a_argument };
			try
			{
				return a_method.Invoke(a_target, arguments);
			}
			catch (TargetInvocationException e)
			{
				ReportException(e.InnerException ?? e);
				return null;
			}
		}

		internal static void ReportException(Exception a_exception)
		{
			Exceptions.Add(a_exception);
			Debug.LogException(a_exception);
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour a_owner, string a_method, float a_time, float a_repeat)
		{
			s_invokes.Add(new InvokeEntry { m_owner = a_owner, m_method = a_method, m_time = Time.time + a_time, m_repeat = a_repeat });
		}

		internal static void CancelInvoke(MonoBehaviour a_owner, string a_method)
		{
			s_invokes.RemoveAll(entry => entry.m_owner == (object)a_owner && (a_method == null || entry.m_method == a_method));
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry entry in s_invokes.Where(e => e.m_time <= Time.time + 1e-5f).ToList())
			{
				if (!s_invokes.Contains(entry))
				{
					continue;
				}
				if (entry.m_repeat > 0)
				{
					entry.m_time += entry.m_repeat;
				}
				else
				{
					s_invokes.Remove(entry);
				}
				if (Object.IsAlive(entry.m_owner))
				{
					CallMessage(entry.m_owner, entry.m_method, null);
				}
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour a_owner, IEnumerator a_routine)
		{
			if (a_routine == null)
			{
				return null;
			}
			if (a_owner.gameObject == null || (a_owner.gameObject.IsLive && !a_owner.gameObject.activeInHierarchy))
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + a_owner.name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine(a_owner, a_routine);
			s_coroutines.Add(coroutine);
			Advance(coroutine);
			return coroutine;
		}

		static void Advance(Coroutine a_coroutine)
		{
			while (!a_coroutine.m_done)
			{
				IEnumerator top = a_coroutine.m_stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					ReportException(e);
					Finish(a_coroutine);
					return;
				}
				if (a_coroutine.m_done)
				{
					return;
				}
				if (!moved)
				{
					a_coroutine.m_stack.Pop();
					if (a_coroutine.m_stack.Count == 0)
					{
						Finish(a_coroutine);
						return;
					}
					continue;
				}
				object current = top.Current;
				IEnumerator nested = current as IEnumerator;
				if (nested != null)
				{
					a_coroutine.m_stack.Push(nested);
					continue;
				}
				a_coroutine.m_waitFor = current;
				a_coroutine.m_waitFrame = Time.frameCount;
				WaitForSeconds wait = current as WaitForSeconds;
				if (wait != null)
				{
					a_coroutine.m_resumeTime = Time.time + wait.m_Seconds;
				}
				return;
			}
		}

		static void Finish(Coroutine a_coroutine)
		{
			a_coroutine.m_done = true;
			s_coroutines.Remove(a_coroutine);
		}

		static bool IsReady(Coroutine a_coroutine, bool a_endOfFrame)
		{
			object wait = a_coroutine.m_waitFor;
			if (wait is WaitForEndOfFrame)
			{
				return a_endOfFrame;
			}
			if (a_endOfFrame)
			{
				return false;
			}
			if (wait is WaitForSeconds)
			{
				return Time.time + 1e-5f >= a_coroutine.m_resumeTime;
			}
			if (wait is Coroutine)
			{
				return ((Coroutine)wait).m_done;
			}
			if (wait is AsyncOperation)
			{
				return ((AsyncOperation)wait).isDone;
			}
			if (wait is CustomYieldInstruction)
			{
				return !((CustomYieldInstruction)wait).keepWaiting;
			}
			return Time.frameCount > a_coroutine.m_waitFrame;
		}

		static void StepCoroutines(bool a_endOfFrame)
		{
			foreach (Coroutine coroutine in s_coroutines.ToArray())
			{
				if (coroutine.m_done)
				{
					continue;
				}
				MonoBehaviour owner = coroutine.m_owner;
				if (!Object.IsAlive(owner) || (owner.gameObject.IsLive && !owner.gameObject.activeInHierarchy))
				{
					Finish(coroutine);
					continue;
				}
				if (IsReady(coroutine, a_endOfFrame))
				{
					Advance(coroutine);
				}
			}
		}

		internal static void StopCoroutine(MonoBehaviour a_owner, Coroutine a_coroutine)
		{
			if (a_coroutine != null && a_coroutine.m_owner == (object)a_owner)
			{
				Finish(a_coroutine);
			}
		}

		internal static void StopAllCoroutines(MonoBehaviour a_owner)
		{
			foreach (Coroutine coroutine in s_coroutines.Where(c => c.m_owner == (object)a_owner).ToList())
			{
				Finish(coroutine);
			}
		}
	}
}
