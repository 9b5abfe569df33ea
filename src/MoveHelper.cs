using UnityEngine;

/// <summary>
/// Moves an object in world space from one point to another over a time, after an optional delay,
/// eased in and out; it snaps to the end and disables itself when done.
/// </summary>
public class MoveHelper : MonoBehaviour
{
	private Vector3 m_vStart;
	private Vector3 m_vEnd;
	private float m_fElapsedTime;
	private float m_fMoveTime;
	private bool m_bMoveActive;

	public void Move(Vector3 a_vStart, Vector3 a_vEnd, float a_fMoveTime, float a_fDelay = 0f)
	{
		m_vStart = a_vStart;
		m_vEnd = a_vEnd;
		m_fMoveTime = a_fMoveTime;
		m_fElapsedTime = -a_fDelay;
		m_bMoveActive = true;
		enabled = true;

		transform.position = m_vStart;
	}

	private void Update()
	{
		if (!m_bMoveActive)
		{
			enabled = false;
			return;
		}
		m_fElapsedTime += Time.deltaTime;
		if (m_fElapsedTime >= m_fMoveTime)
		{
			transform.position = m_vEnd;
			m_bMoveActive = false;
			enabled = false;
		}
		else if (m_fElapsedTime > 0f)
		{
			transform.position = MathUtility.EaseInOutCubic(m_fElapsedTime, m_vStart, m_vEnd - m_vStart, m_fMoveTime);
		}
	}
}
