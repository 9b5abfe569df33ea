/*
 * Each frame formats the remaining time of the arc passed to InitQuestArcTimeUI into a countdown
 * label, shows an alert image when fewer than m_ShowAlertImageNumHours whole hours remain, and
 * raises m_onMissionExpired once time runs out.
 */
using UnityEngine;
using Platform.Logging;
using UI.UIAnimations;

public class QuestArcTimeUI : MonoBehaviour 
{
	public delegate void OnMissionExpired();
	public event OnMissionExpired m_onMissionExpired;
	
	public UnityEngine.UI.Text m_pTimeRemaining;
	public UnityEngine.UI.Image m_AlertImage;
	public int m_ShowAlertImageNumHours = 2;
	private Platform.MissionSystem.MissionArcProgress m_pBonusMission;
	
	public void InitQuestArcTimeUI( Platform.MissionSystem.MissionArcProgress a_BonusMission )
    {
        m_pBonusMission = a_BonusMission;
    }
	
    void Update() 
    {
        if(m_pTimeRemaining != null)
		{
			if(m_pBonusMission != null)
			{
				int remainingTime = m_pBonusMission.GetSecondsRemaining();
				// Fires on every frame while the time is at or below zero, not once.
				if(remainingTime <= 0 && m_onMissionExpired != null )
				{
					m_onMissionExpired();
				}
				// Example: 3725 seconds gives 1 hour, 2 minutes, 5 seconds and displays 01:02:05;
				// 125 seconds drops the hour field and displays 02:05.
				int hours = remainingTime / 3600;
				int minutes = (remainingTime/60)%60;
				int seconds = remainingTime%60;
				if(hours > 0)
				{
					m_pTimeRemaining.text = hours.ToString("D2") + ":" + minutes.ToString("D2") + ":" + seconds.ToString("D2");
				}
				else
				{
					m_pTimeRemaining.text = minutes.ToString("D2") + ":" + seconds.ToString("D2");
				}
				
				// Hours are truncated, so 7199 seconds counts as 1 hour and shows the alert with
				// the default of 2.
				if(hours < m_ShowAlertImageNumHours)
				{
					m_AlertImage.gameObject.SetActive(true);
				}
				else
				{
					m_AlertImage.gameObject.SetActive(false);
				}
			}
			else if(!string.IsNullOrEmpty(m_pTimeRemaining.text))
			{
				m_pTimeRemaining.text = string.Empty;
			}
		}
    }
}
