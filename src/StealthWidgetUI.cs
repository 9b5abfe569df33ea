using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// UI that displays the number of active stealth fields.
/// </summary>
public class StealthWidgetUI: MonoBehaviour
{
    /// <summary>
    /// Links to UI components
    /// </summary>
    public Text m_CountText;

    /// <summary>
    /// UI Animator
    /// </summary>
	private Animator m_pAnimator = null;

    /// <summary>
    /// Record the last number of active stealth fields, so we can tell if it changed.
    /// </summary>
	private int m_nLastCount = -1;

    /// <summary>
    /// On start, grab the Animator component.
    /// </summary>
    private void Start()
	{
		m_pAnimator = GetComponent<Animator>();
	}

    /// <summary>
    /// Update the number of active stealth fields.
    /// </summary>
    public void Update()
	{
		// m_nLastCount starts at -1, so the first Update always counts as a change, even when the
		// count is 0.
		int nCurCount = TurnManager.sm_Instance.ActiveStealthFields;
		if ( nCurCount != m_nLastCount )
        {
			m_nLastCount = nCurCount;
			// A count of 0 hides the widget and does not reactivate it here; while it is inactive,
			// Update no longer runs.
			if ( nCurCount > 0 )
            {
				if ( m_CountText != null )
					m_CountText.text = nCurCount.ToString();
				if ( m_pAnimator != null )
					m_pAnimator.SetTrigger( "Pulse" );
			} else if ( gameObject.activeSelf )
				gameObject.SetActive( false );
		}
	}
}
