/*
 * Scale sets the start scale at once and enables the component. Update then eases the scale toward
 * the target with MathUtility.EaseInOutCubic until the time runs out. On the last step the scale
 * snaps exactly to the target, the component disables itself so Update stops, and OnReachedTarget
 * fires. With a scale time of 0 this happens on the first Update. A new Scale call during a
 * running scale restarts it from the new start values.
 */
using UnityEngine;

/// <summary>
/// Scale helper - Used to perform a scale transition on an object.
/// </summary>
public class ScaleHelper : MonoBehaviour {
	public delegate void OnReachedTargetDelegate();
	public OnReachedTargetDelegate OnReachedTarget { get; set; }
	
	Vector3 m_vStartScale = Vector3.zero;
	Vector3 m_vEndScale = Vector3.zero;
	bool m_bScaleActive = false;
	float m_fElapsedTime = 0f;
	float m_fScaleTime = 0f;
	
	public void Scale(Vector3 a_vStartScale, Vector3 a_vEndScale, float a_fScaleTime) {
		m_vStartScale = a_vStartScale;
		m_vEndScale = a_vEndScale;
		m_bScaleActive = true;
		m_fElapsedTime = 0;
		m_fScaleTime = a_fScaleTime;
		
		enabled = true;
		
		transform.localScale = m_vStartScale;
	}
	
	void Update () {
		if (m_bScaleActive) {
			m_fElapsedTime += Time.deltaTime;
			if (m_fElapsedTime >= m_fScaleTime) {
				transform.localScale = m_vEndScale;
				m_bScaleActive = false;
				enabled = false;
				
				if (OnReachedTarget != null) {
					OnReachedTarget();
				}
			} else {
				transform.localScale = MathUtility.EaseInOutCubic(m_fElapsedTime, m_vStartScale, m_vEndScale - m_vStartScale, m_fScaleTime);
			}
		} else {
			// This turns the component off when no scale is running, so an idle helper costs no
			// Update calls.
			enabled = false;
		}
	}
}
