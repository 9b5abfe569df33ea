/*
 * Drives a sliding panel of rollout buttons through a small state machine: rolled in, rolled out,
 * forced roll out and disabled. Public calls move the panel with MoveHelper between two configured
 * offsets and flip the arrow image. An alert badge shows whenever any child button reports an
 * active alert while the panel is not disabled. Show rolls the panel out and schedules an
 * automatic roll-in, which is skipped if a child button was clicked or the roll-out was forced.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class RolloutButtonUI : MonoBehaviour 
{
    [SerializeField]
	private float m_rollTime = 0.5f;
	
	[SerializeField]
	private List<RolloutButton> m_rolloutButtons;
	
	[SerializeField]
	private Vector2 m_rolledInPosition;
	
	[SerializeField]
	private Vector2 m_rolledOutPosition;
	
	[SerializeField]
	private float m_rollInTime;
	
	[SerializeField]
	private MoveHelper m_moveHelper;
	
	[SerializeField]
	private GameObject m_alert;
	
	[SerializeField]
	private Button m_button;
	
	[SerializeField]
	private SpecificSoundGroup m_autoRollinSound;
	
	[SerializeField]
	private Image m_arrowImage;
	
	/// <summary>
	/// Starts as ROLLED_IN. RollIn and RollOut do nothing while this is DISABLED, so Enable and
	/// Disable order their state writes around those calls.
	/// </summary>
	private RolloutState m_rolloutState;
	
	public void Start()
    {
		m_rolloutState = RolloutState.ROLLED_IN;
	}
	
	public void Show()
    {
		RollOut();
		StartCoroutine(AutoRollIn());
	}
	
	public void Enable() 
    {
		// DISABLED has to be cleared first, otherwise the RollIn on the next line would be
		// ignored.
		m_rolloutState = RolloutState.ROLLED_IN;
		RollIn();
		m_button.interactable = true;
		CheckForAlerts();
    }
	
	public void Disable() 
    {
		// The panel must roll in before the state becomes DISABLED, because RollIn is a no-op
		// after that.
		if(m_rolloutState == RolloutState.ROLLED_OUT || m_rolloutState == RolloutState.FORCED_ROLL_OUT)
			RollIn();
		m_rolloutState = RolloutState.DISABLED;
		m_button.interactable = false;
		m_alert.SetActive(false);
    }
	
	public void RollOut() 
    {
		if(m_rolloutState != RolloutState.DISABLED)
        {
			m_rolloutState = RolloutState.ROLLED_OUT;
			m_alert.SetActive(false);
			m_moveHelper.Move(transform.position, this.transform.localToWorldMatrix * m_rolledOutPosition,  m_rollTime);
			Vector3 scale = m_arrowImage.transform.localScale;
			// A y scale of -1 mirrors the arrow so it points the other way; RollIn sets it back to
			// 1.
			scale.y = -1.0f;
			m_arrowImage.transform.localScale = scale;
		}
	}
	
	public void RollIn()
    {
		if(m_rolloutState != RolloutState.DISABLED) 
        {
			m_rolloutState = RolloutState.ROLLED_IN;
			m_moveHelper.Move(transform.position, this.transform.localToWorldMatrix * m_rolledInPosition, m_rollTime);
			Vector3 scale = m_arrowImage.transform.localScale;
			scale.y = 1.0f;
			m_arrowImage.transform.localScale = scale;
			// Rolling in re-evaluates the badge that RollOut hid.
			CheckForAlerts();
		}
	}
	
	public void OnRolloutButtonClicked() 
    {
		switch(m_rolloutState)
        {
		case RolloutState.DISABLED:
			break;
		case RolloutState.ROLLED_OUT:
			RollIn();
			break;
		case RolloutState.ROLLED_IN:
			RollOut();
			break;
        case RolloutState.FORCED_ROLL_OUT:
			RollIn();
			break;
		}
	}
    
    public void ForceRollOut()
    {
        m_autoRollinSound.Play();
        RollOut();
        // Set after RollOut, which leaves the state at ROLLED_OUT; FORCED_ROLL_OUT stops
        // AutoRollIn from closing the panel.
        m_rolloutState = RolloutState.FORCED_ROLL_OUT;
    }
	
	private IEnumerator AutoRollIn()
    {
		yield return new WaitForSeconds(m_rollInTime);
		// If any child button was clicked during the wait, the automatic roll-in is cancelled.
		bool rollin = true;
		foreach(RolloutButton button in m_rolloutButtons)
        {
			if(button.WasClicked())
				rollin = false;
		}
		
		if(rollin && m_rolloutState != RolloutState.FORCED_ROLL_OUT) 
        {
			m_autoRollinSound.Play();
			RollIn();
		}
	}
	
	public void UpdateAlerts()
    {
        CheckForAlerts();
	}
	
	private void CheckForAlerts()
    {
		// The badge is cleared first, so it stays hidden while disabled or when no button has an
		// active alert.
		m_alert.SetActive(false);
		if(m_rolloutState != RolloutState.DISABLED)
        {
			foreach(RolloutButton button in m_rolloutButtons)
            {
				if(button.IsAlertActive()) 
                {
					m_alert.SetActive(true);
				}
			}
		}
	}
}
