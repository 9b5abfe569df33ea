/*
 * Becomes true once an EVENT_TAKE_DAMAGE event names the configured character, matched by its
 * plain name or its "(Clone)" instance name, and stays true. Start registers the handler on the
 * parent's EventManager and Cleanup removes it, so Start must run before Cleanup.
 */
using System;
using UnityEngine;

[Serializable]
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class CharacterHitCondition : PopupCondition
{
	public string m_characterName = string.Empty;

	private bool m_characterHit = false;

	private string m_characterNameClone = string.Empty;

	private static string CLONE_TEXT = "(Clone)";

	private EventManager m_eventManager = null;

	public override void Start(GameObject a_parent)
	{
		// The field starts empty, so a configured name "Boss" gives "Boss(Clone)".
		m_characterNameClone = m_characterNameClone + m_characterName + CLONE_TEXT;

		m_eventManager = a_parent.GetOrAddComponent<EventManager>();
		m_eventManager.RegisterForEvent(Events.EVENT_TAKE_DAMAGE, OnTakeDamage);
	}

	public override bool IsSatisfied()
	{
		return m_NOT ^ m_characterHit;
	}

	private void OnTakeDamage(EventParticipant a_participant, Events a_event)
	{
		UserData userData = a_participant.GetDataByType<UserData>();
		Character pChar = userData.m_pUser.GetComponent<Character>();
		if (pChar.name == m_characterName || pChar.name == m_characterNameClone)
		{
			m_characterHit = true;
		}
	}

	public override void Cleanup()
	{
		m_eventManager.UnregisterEvent(Events.EVENT_TAKE_DAMAGE, OnTakeDamage);
	}
}
