/*
 * Becomes true on the first EVENT_ON_TREASURE_COLLECTED event that the parent's EventManager
 * delivers and is never reset; IsSatisfied inverts it by m_NOT. Start registers the handler and
 * Cleanup removes it, so Start must run before Cleanup.
 */
using System;
using UnityEngine;

[Serializable]
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class TreasureCollectedCondition : PopupCondition
{
	private bool m_treasureCollected = false;

	private EventManager m_eventManager = null;

	public override void Start(GameObject a_parent)
	{
		m_eventManager = a_parent.GetOrAddComponent<EventManager>();
		m_eventManager.RegisterForEvent(Events.EVENT_ON_TREASURE_COLLECTED, OnTreasureCollected);
	}

	public override bool IsSatisfied()
	{
		return m_NOT ^ m_treasureCollected;
	}

	private void OnTreasureCollected(EventParticipant a_participant, Events a_event)
	{
		m_treasureCollected = true;
	}

	public override void Cleanup()
	{
		m_eventManager.UnregisterEvent(Events.EVENT_ON_TREASURE_COLLECTED, OnTreasureCollected);
	}
}
