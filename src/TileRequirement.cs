/*
 * Counts the tiles in the participant's selected combo that match an optional tile ID and color.
 * It passes when the count is at least m_MinTileCount and, if m_MaxTileCount is positive, no more
 * than that.
 */
using UnityEngine;
using localization;
using System;

public class TileRequirement : Requirement
{
    public string       m_TileID;
	public TileAlignment m_TileAlignment;
	/// <summary>
	/// A value of 0 or less disables the upper bound.
	/// </summary>
	public Int32        m_MaxTileCount;
    public Int32        m_MinTileCount  = 3;


	public TileRequirement()
	{
	}

	public override bool ValidateRequirement(EventParticipant a_participant)
	{
		ComboData comboData = a_participant.GetDataByType<ComboData>();
		return (null != comboData);
	}
	
	public override bool TestRequirement(EventParticipant a_participant)
	{
		ComboData comboData = a_participant.GetRequiredDataByType<ComboData>();
		int tileCount = 0;
        if (comboData.m_SelectedTiles != null)
        {
            foreach (GameObject tile in comboData.m_SelectedTiles)
            {
                if (tile != null)
                {
                    TileBehavior tileBehavior = tile.GetComponent<TileBehavior>();
                    // A null or empty m_TileID matches any tile ID.
                    if (!string.IsNullOrEmpty(m_TileID) && tileBehavior.TileID != m_TileID)
                    {
                        continue;
                    }

                    // An alignment of 0 matches every color; e.g. 4 selected tiles with 3 of the
                    // wanted color and a minimum of 3 passes.
                    if ((m_TileAlignment == 0) || (tileBehavior.TileColor == m_TileAlignment))
                    {
                        tileCount++;
                    }
                }
            }
        }

        if (m_MaxTileCount > 0 && tileCount > m_MaxTileCount)
        {
            return false;
        }

        return (tileCount >= m_MinTileCount);
	}
}
