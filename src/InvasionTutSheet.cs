/*
 * Shows a start-in countdown every frame from a timed destroy, as whole seconds in the TIME
 * argument (4.7 seconds left shows 4), and lets a skip jump that timer ahead.
 */
using UnityEngine;

public class InvasionTutSheet : MonoBehaviour
{
	[SerializeField] 
    private TimedDestroy m_timedDestroy;
	[SerializeField] 
    private LocalizedText m_startInText;

	private void Update()
    {
		UpdateStartInText();
	}

	private void UpdateStartInText()
    {
		if (m_startInText != null)
        {
            if (m_startInText.m_madLibs == null)
            {
                m_startInText.m_madLibs = new L10N.MadlibBlock();
            }
			m_startInText.m_madLibs.Clear();
			m_startInText.m_madLibs.AddArg("TIME", (int)m_timedDestroy.TimeLeft);
			m_startInText.RefreshText();
		}
	}

	public void OnSkip()
    {
		if (m_timedDestroy != null)
        {
			// Adding the full destroy time to the elapsed time pushes elapsed time to at least the
			// destroy time.
			m_timedDestroy.ElapsedTime += m_timedDestroy.m_DestroyTime;
		}
	}
}
