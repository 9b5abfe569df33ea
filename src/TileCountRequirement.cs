/*
 * Counts the tiles of one color on the current board and passes when that count lies between
 * m_MinTileCount and m_MaxTileCount inclusive.
 */
using localization;
using System;


public class TileCountRequirement : Requirement
{
    public TileAlignment m_TileAlignment;
	public int m_MinTileCount  = 1;
    /// <summary>
    /// The defaults of 1 to 30 accept every nonzero count that the 6 by 5 scan below can produce.
    /// </summary>
    public int m_MaxTileCount  = 30;

	public TileCountRequirement()
	{
	}

	public override bool ValidateRequirement(EventParticipant a_participant)
	{
		return (TurnManager.sm_Instance != null && TurnManager.sm_Instance.BoardObject != null);
	}
	
	public override bool TestRequirement(EventParticipant a_participant)
	{
		if (TurnManager.sm_Instance == null)
		{
			return(false);
		}

        BoardBehavior pBoardBehavior = TurnManager.sm_Instance.BoardBehaviorScript;
        if (pBoardBehavior == null)
        {
            return (false);
        }

        Int32 nCount = 0;
        // Scans a fixed 6 columns by 5 rows, 30 tiles in all, through GetTileAt.
        for (int nCol = 0; nCol < 6; nCol++)
        {
            for (int nRow = 0; nRow < 5; nRow++)
            {
                TileBehavior pTile = pBoardBehavior.GetTileAt(nCol, nRow);
                if (pTile.TileColor == m_TileAlignment)
                {
                    nCount++;
                }
            }
        }

        return (nCount >= m_MinTileCount) && (nCount <= m_MaxTileCount);
	}
}
