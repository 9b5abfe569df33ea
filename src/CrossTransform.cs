/*
 * Picks a plus shape of tiles around the targeted tile. The column arm is gathered first and the
 * row arm second, and lookups that return null are dropped.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


public class CrossTransform : BoardTransform {
	/// <summary>
	/// Arm length on each side of the centre. A value of 0 picks only the centre.
	/// </summary>
	public int m_nCrossSize = 2;

	public override List<TileBehavior> PickTiles (BoardBehavior a_pBoard, GameObject a_pTarget)
	{
		if (a_pTarget == null)
		{
			return null;
		}

		TileBehavior pTile = a_pTarget.GetComponent<TileBehavior>();
		if (pTile == null)
		{
			throw new Exception("TileBehavior missing from target.");
		}

		int nRow = pTile.Row;
		int nCol = pTile.Col;

		List<TileBehavior> picked = new List<TileBehavior>();
		for (int i=nRow - m_nCrossSize; i<=nRow + m_nCrossSize; ++i)
		{
			TileBehavior pNextTile = a_pBoard.GetTileAt(nCol, i);
			if (pNextTile != null)
			{
				picked.Add(pNextTile);
			}
		}

		for (int i=nCol - m_nCrossSize; i<=nCol + m_nCrossSize; ++i)
		{
			// The centre was already added in the column pass, so skipping it here avoids a
			// duplicate. With size 2 this gives at most 5 + 4 = 9 tiles.
			if (i == nCol)
			{
				continue;
			}

			TileBehavior pNextTile = a_pBoard.GetTileAt(i, nRow);
			if (pNextTile != null)
			{
				picked.Add(pNextTile);
			}

		}

		return picked;
	}
}
