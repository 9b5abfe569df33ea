/*
 * On each EVENT_TILES_DESTROYED event, counts the board's destroyed tiles whose color matches
 * m_TileAlignment. It sets the flag when the count lies between m_MinTileCount and m_MaxTileCount
 * inclusive. IsSatisfied reports that flag inverted by m_NOT. Start registers on the parent's
 * EventManager and Cleanup unregisters.
 */
using System;
using Platform;
using UnityEngine;

[Serializable]
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class TilesDestroyedCondition : PopupCondition
{
	public TileAlignment m_TileAlignment;

	public bool m_tilesDestroyed;

	public int m_MinTileCount = 1;
	public int m_MaxTileCount = 30;

	private EventManager m_eventManager = null;

	public override void Start(GameObject a_parent)
	{
		m_eventManager = a_parent.GetOrAddComponent<EventManager>();
		m_eventManager.RegisterForEvent(Events.EVENT_TILES_DESTROYED, OnTilesDestroyed);
	}

	public override bool IsSatisfied()
	{
		return m_NOT ^ m_tilesDestroyed;
	}

	private void OnTilesDestroyed(EventParticipant a_participant, Events a_event)
	{
		var tileCount = 0;

		if (TurnManager.sm_Instance == null)
		{
			return;
		}

		var board = TurnManager.sm_Instance.BoardObject;

		// Events that arrive without an active board and an enabled BoardBehavior leave the
		// previous result untouched.
		if (!board || !board.activeInHierarchy)
		{
			return;
		}

		var boardBeh = board.GetComponent<BoardBehavior>();

		if (!boardBeh || !boardBeh.isActiveAndEnabled)
		{
			return;
		}

		foreach (var tile in boardBeh.GetDestroyTiles())
		{
			var tileBeh = (tile.GetComponent(typeof(TileBehavior)) as TileBehavior);

			if (tileBeh != null && tileBeh.TileColor == m_TileAlignment)
			{
				++tileCount;
			}
		}

		// Each event overwrites the flag. With the defaults 1 and 30, an event with 3 matching
		// tiles sets it true and a later one with 0 sets it false.
		m_tilesDestroyed = tileCount >= m_MinTileCount && tileCount <= m_MaxTileCount;
	}

	public override void Cleanup()
	{
		m_eventManager.UnregisterEvent(Events.EVENT_TILES_DESTROYED, OnTilesDestroyed);
	}
}
