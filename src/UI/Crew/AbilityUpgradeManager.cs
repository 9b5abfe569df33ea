using UnityEngine;

namespace UI.Crew
{
	/// <summary>
	/// Animates the ability cards of the upgrade window: the current card moves over to the next
	/// card's place, then the current card plays its upgraded animation.
	/// </summary>
	public class AbilityUpgradeManager : MonoBehaviour
	{
		[SerializeField] private Animator m_animator;
		[SerializeField] private GameObject m_nextAbility;
		[SerializeField] private float m_currentAnimationTime = 0.5f;

		public void MoveCurrentToNext()
		{
			if (m_animator != null)
			{
				m_animator.SetTrigger("MoveCurrentToNext");
			}
		}

		/// <summary>
		/// Plays the current card's animation and returns how long it takes.
		/// </summary>
		public float AnimateCurrentAbility()
		{
			if (m_animator != null)
			{
				m_animator.SetTrigger("AnimateCurrent");
			}
			return m_currentAnimationTime;
		}

		public void EnableNext(bool a_enable)
		{
			if (m_nextAbility != null)
			{
				m_nextAbility.SetActive(a_enable);
			}
		}
	}
}
