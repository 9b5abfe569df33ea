/*
 * Reports the result of the latest server ping, inverted by m_NOT, and starts as offline. Start
 * pings once and records only a success. Each IsSatisfied call adds the frame time and pings again
 * after more than 30 seconds, this time recording success or failure. Results arrive through
 * callbacks, so the reported state can lag.
 */
using System;
using UnityEngine;

[Serializable]
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class IsOnlineCondition : PopupCondition
{
	private bool m_wasOnlineLastCheck = false;

	private const float CHECK_ONLINE_TIME = 30;
	private float m_timeSinceLastCheck = 0;

	public override void Start(GameObject a_parent)
	{
		base.Start(a_parent);

        GameUtils.PingServer((bool a_success) => 
        {
			if (a_success)
			{
            	m_wasOnlineLastCheck = a_success;
			}
        }, false, "IsOnlineCondition::Start");
	}

	public override bool IsSatisfied()
	{
		m_timeSinceLastCheck += Time.deltaTime;
		if (m_timeSinceLastCheck > CHECK_ONLINE_TIME)
		{
			m_timeSinceLastCheck = 0;
            GameUtils.PingServer((bool a_success) => 
            {
				m_wasOnlineLastCheck = a_success;
            }, false, "IsOnlineCondition::IsSatisfied");
		}

		return m_NOT ^ m_wasOnlineLastCheck;
	}
}
