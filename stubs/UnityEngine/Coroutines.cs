// Engine stand-in: what a coroutine can yield on. Engine decides when each one is done waiting.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_waitFor;
		internal int m_waitFrame;
		internal float m_resumeTime;
		internal bool m_done;

		internal Coroutine(MonoBehaviour a_owner, IEnumerator a_routine)
		{
			m_owner = a_owner;
			m_stack.Push(a_routine);
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float a_seconds)
		{
			m_Seconds = a_seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public void Reset()
		{
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_isDone;
		internal float m_progress;

		public AsyncOperation()
		{
			allowSceneActivation = true;
		}

		internal AsyncOperation(bool a_done) : this()
		{
			m_isDone = a_done;
			m_progress = a_done ? 1.0f : 0.0f;
		}

		public bool isDone
		{
			get { return m_isDone; }
		}

		public float progress
		{
			get { return m_progress; }
		}

		public bool allowSceneActivation { get; set; }
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_asset;

		/// <summary>
		/// Made finished at once with progress 1, unlike Unity's asynchronous resource load, which
		/// completes in a later frame.
		/// </summary>
		internal ResourceRequest(Object a_asset) : base(true)
		{
			m_asset = a_asset;
		}

		public Object asset
		{
			get { return m_asset; }
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal Object m_asset;

		/// <summary>
		/// Also finished at once, unlike Unity's asynchronous bundle load.
		/// </summary>
		internal AssetBundleRequest(Object a_asset) : base(true)
		{
			m_asset = a_asset;
		}

		public Object asset
		{
			get { return m_asset; }
		}
	}
}
