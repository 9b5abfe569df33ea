/*
 * Records the hash of the animator's base-layer state every frame. When the object is re-enabled
 * it plays that state again, so the animator goes back to it.
 */
using UnityEngine;
using Platform.Logging;

/// <summary>
/// Class that causes an object to restart it's animation were it left off if it gets disabled.
/// </summary>
public	class	RememberAnimationState : MonoBehaviour
{
	Animator	m_animator;
	int			m_currentState;
	int			m_previousState;

	void	Awake()
	{
		m_animator	= GameObjectTools.GetComponentInChildren<Animator>(gameObject);
		if (m_animator == null)
		{
			Logger.LogError("RememberAnimationState", "Animator is null!");
		}
	}

	void	OnEnable()
	{
		// A stored hash of 0 means nothing has been recorded yet, so nothing is played.
		if (m_previousState != 0)
		{
			m_animator.Play(m_previousState);
		}
	}

	void	Update()
	{
		m_currentState	= m_animator.GetCurrentAnimatorStateInfo(0).nameHash;
	}

	void	OnDisable()
	{
		m_previousState	= m_currentState;
	}
}
