/*
 * True when the player's tile, converted to chunk coordinates for the current level, equals
 * m_chunkCoordinates, inverted by m_NOT. It returns false whatever m_NOT holds when the turn
 * manager, map UI, map or level info is missing.
 */
using System;
using UnityEngine;
using UI;
using EncounterMap;

[Serializable]
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class PlayerEnteredChunkCondition : PopupCondition
{
    [SerializeField]
    private Vector2 m_chunkCoordinates = new Vector2();
    
    public override void Start(GameObject a_parent)
    {
    }

    public override bool IsSatisfied()
    {
        if (TurnManager.sm_Instance != null && TurnManager.sm_Instance.MapUI != null && TurnManager.sm_Instance.MapUI.Map != null)
        {
            Map map = TurnManager.sm_Instance.MapUI.Map;

            // With no player or parent tile, the default Point is converted instead, so the result
            // depends on whichever chunk that point maps to.
            Point playerMapPoint = new Point();
            if (map.PlayerComponent != null && map.PlayerComponent.ParentTile != null)
            {
                playerMapPoint = map.PlayerComponent.ParentTile.MapPoint;
            }

            LevelInfo info = map.GetLevelInfo(map.CurrentLevel);
            if (info != null)
            {
                playerMapPoint = info.GetChunkPointFromMapPoint(playerMapPoint);
                
                return m_NOT ^ (playerMapPoint.x == m_chunkCoordinates.x && playerMapPoint.y == m_chunkCoordinates.y);
            }
        }

        return false;
    }

    public override void Cleanup()
    {
    }
}
