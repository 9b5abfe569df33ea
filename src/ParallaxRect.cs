using UnityEngine;

/// <summary>
/// Follows the scrolling of a target rect at a fraction of its speed, for layers behind it.
/// </summary>
public class ParallaxRect : MonoBehaviour
{
	public RectTransform m_pTargetRect;

	[SerializeField]
	private float m_factor = 0.5f;

	private Vector3 m_startPosition;

	private void Start()
	{
		m_startPosition = transform.localPosition;
	}

	private void LateUpdate()
	{
		if (m_pTargetRect != null)
		{
			transform.localPosition = m_startPosition + m_pTargetRect.localPosition * m_factor;
		}
	}
}
