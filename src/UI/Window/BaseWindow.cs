using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Window
{
	/// <summary>
	/// A window that animates in and out through the "Show" and "Hide" triggers of its Animator.
	/// OnHideComplete is called once the hide animation (m_hideTime seconds) has played, at once
	/// for a window with no Animator.
	/// </summary>
	public class BaseWindow : MonoBehaviour
	{
		[SerializeField]
		protected Animator m_animator;
		[SerializeField]
		protected float m_hideTime = 0.25f;

		private bool m_visible;
		private Coroutine m_hideRoutine;

		public bool Visible { get { return m_visible; } }

		protected virtual void Awake()
		{
			if (m_animator == null)
			{
				m_animator = GetComponent<Animator>();
			}
		}

		/// <summary>
		/// Activates the window and plays its show animation, or jumps to the shown state.
		/// </summary>
		public void AnimateShow(bool a_immediately = false)
		{
			gameObject.SetActive(true);
			StopHide();
			m_visible = true;
			if (m_animator != null)
			{
				m_animator.ResetTrigger("Hide");
				if (a_immediately)
				{
					m_animator.Play("Shown");
				}
				else
				{
					m_animator.SetTrigger("Show");
				}
			}
		}

		/// <summary>
		/// Plays the hide animation, then calls OnHideComplete; at once when a_immediately.
		/// </summary>
		public void AnimateHide(bool a_immediately = false)
		{
			StopHide();
			m_visible = false;
			if (m_animator != null)
			{
				m_animator.ResetTrigger("Show");
				m_animator.SetTrigger("Hide");
			}
			if (a_immediately || m_animator == null || m_hideTime <= 0.0f || !gameObject.activeInHierarchy)
			{
				OnHideComplete();
			}
			else
			{
				m_hideRoutine = StartCoroutine(HideCR());
			}
		}

		private IEnumerator HideCR()
		{
			yield return new WaitForSeconds(m_hideTime);
			m_hideRoutine = null;
			OnHideComplete();
		}

		private void StopHide()
		{
			if (m_hideRoutine != null)
			{
				StopCoroutine(m_hideRoutine);
				m_hideRoutine = null;
			}
		}

		/// <summary>
		/// Called when the hide animation has completed; the window is deactivated.
		/// </summary>
		public virtual void OnHideComplete()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Scrolls every scroll view of the window back to its top.
		/// </summary>
		public void ForceScrollRectsToTop()
		{
			foreach (ScrollRect scrollRect in GetComponentsInChildren<ScrollRect>(true))
			{
				scrollRect.verticalNormalizedPosition = 1.0f;
			}
		}
	}
}
