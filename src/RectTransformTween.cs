/*
 * Moves and scales the object in a straight line from where it is to m_EndPos and m_EndScale over
 * m_TweenTime seconds, then destroys it. If m_startTweenTime is positive, Start does nothing and
 * Update counts down that delay first. The start position and scale are captured only when the
 * delay ends, so changes made during the delay are kept. The finished callback runs just before
 * destruction, and only when destruction is enabled.
 */
using UnityEngine;
using Platform.Logging;

/// <summary>
/// Simple script that causes a object to move and or scale after a period of time
/// </summary>
public class RectTransformTween : MonoBehaviour
{
	public float m_TweenTime = 1.5f;

	public Vector3 m_EndPos = new Vector3(0,100,0);
	public Vector3 m_EndScale = new Vector3(1,1,1);


	// Value that the framework can use to control when the tween starts. This is
	// supposed to allow more complicated animation scripts to be made while still being to use this tween script as a building block
	public float m_startTweenTime;

	public float m_Elapsed;

	private Vector3 m_StartingPos;
	private Vector3 m_StartingScale;

	private float m_elapsedStartTime;

	public delegate void OnFinishedTweenDelegate();
	public OnFinishedTweenDelegate OnFinishedTween { get; set; }

	public bool m_destroyObjectOnCompletion = true;

	private void Start()
	{
		if (m_startTweenTime > 0.0f)
		{
			return;
		}

		SetupValues();
		Tween(0.0f);
	}

	void SetupValues()
	{
		m_StartingPos = transform.localPosition;
		m_StartingScale = transform.localScale;
	}

	void Tween(float a_time)
	{
		transform.localPosition = m_StartingPos + (m_EndPos - m_StartingPos) * a_time;
		transform.localScale = m_StartingScale + (m_EndScale - m_StartingScale) * a_time;
	}

	void Update ()
	{
		if (m_elapsedStartTime < m_startTweenTime)
		{
			m_elapsedStartTime += Time.deltaTime;
			if (m_elapsedStartTime >= m_startTweenTime)
			{
				SetupValues();
			}

			return;
		}

		m_Elapsed += Time.deltaTime;

		if (m_Elapsed < m_TweenTime)
		{
			// This is the fraction of the tween done: 0.75 s elapsed of 1.5 s gives 0.5, halfway
			// to the end values.
			float time = m_Elapsed / m_TweenTime;

			Tween(time);
		}
		else
		{
			if (m_Elapsed - Time.deltaTime < m_TweenTime)
			{
				Tween(1.0f);
			}

			if (m_destroyObjectOnCompletion)
			{
				if (OnFinishedTween != null)
				{
					OnFinishedTween();
				}

				Destroy(gameObject);
			}
		}
	}
}
