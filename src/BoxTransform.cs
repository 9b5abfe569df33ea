/*
 * Picks a square of tiles centred on the targeted tile. It works column by column, covering every
 * row within each column.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


public class BoxTransform : BoardTransform {
	public int m_nBoxSize = 2;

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
		// Each side is 2*m_nBoxSize+1 tiles long, so size 2 covers at most 25 tiles. A negative
		// size leaves both loops empty.
		for (int col=nCol - m_nBoxSize; col<=nCol + m_nBoxSize; ++col)
		{
			for (int row=nRow - m_nBoxSize; row<=nRow + m_nBoxSize; ++row)
			{
				TileBehavior pNextTile = a_pBoard.GetTileAt(col, row);
				if (pNextTile != null)
				{
					picked.Add(pNextTile);
				}
			}
		}

		return picked;
	}
}
