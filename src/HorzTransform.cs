/*
 * Picks the targeted tile and up to m_nLineSize tiles on each side of it along its row, from left
 * to right. A null target returns null.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


public class HorzTransform : BoardTransform {
	public int m_nLineSize = 2;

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
		// GetTileAt takes the column first, then the row. With size 2 the loop scans columns
		// nCol-2 through nCol+2, so at most 5 tiles.
		for (int i=nCol - m_nLineSize; i<=nCol + m_nLineSize; ++i)
		{
			TileBehavior pNextTile = a_pBoard.GetTileAt(i, nRow);
			if (pNextTile != null)
			{
				picked.Add(pNextTile);
			}
		}

		return picked;
	}
}
