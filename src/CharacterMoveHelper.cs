using UnityEngine;

/// <summary>
/// Moves a character for its abilities: to a target, level with a target, or back to where it stood
/// before its first move, in a straight line over a time, hopping by a jump height on the way.
/// </summary>
public class CharacterMoveHelper : MonoBehaviour
{
	private Vector3 m_origin;
	private bool m_bAwayFromOrigin;
	private Vector3 m_from;
	private Vector3 m_to;
	private float m_fMoveTime;
	private float m_fJumpHeight;
	private float m_fElapsed;
	private bool m_bMoving;

	public void MoveToTarget(Vector3 a_target, float a_fTime, float a_fJumpHeight)
	{
		StartMove(a_target, a_fTime, a_fJumpHeight);
	}

	/// <summary>
	/// Moves up or down to the height of a_target.
	/// </summary>
	public void AlignToTarget(Vector3 a_target, float a_fTime, float a_fJumpHeight)
	{
		StartMove(new Vector3(transform.position.x, a_target.y, transform.position.z), a_fTime, a_fJumpHeight);
	}

	public void MoveToOrigin(float a_fTime, float a_fJumpHeight)
	{
		if (m_bAwayFromOrigin)
		{
			StartMove(m_origin, a_fTime, a_fJumpHeight);
			m_bAwayFromOrigin = false;
		}
	}

	private void StartMove(Vector3 a_to, float a_fTime, float a_fJumpHeight)
	{
		if (!m_bAwayFromOrigin)
		{
			m_origin = transform.position;
			m_bAwayFromOrigin = true;
		}
		m_from = transform.position;
		m_to = a_to;
		m_fMoveTime = a_fTime;
		m_fJumpHeight = a_fJumpHeight;
		m_fElapsed = 0.0f;
		m_bMoving = true;
		Step(0.0f);
	}

	private void Update()
	{
		if (m_bMoving)
		{
			Step(Time.deltaTime);
		}
	}

	private void Step(float a_fDeltaTime)
	{
		m_fElapsed += a_fDeltaTime;
		float t = m_fMoveTime > 0.0f ? Mathf.Clamp01(m_fElapsed / m_fMoveTime) : 1.0f;
		Vector3 position = Vector3.Lerp(m_from, m_to, t);
		position.y += 4.0f * m_fJumpHeight * t * (1.0f - t);
		transform.position = position;
		m_bMoving = t < 1.0f;
	}
}
