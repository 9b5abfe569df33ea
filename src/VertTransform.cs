/*
 * Picks the targeted tile and up to m_nLineSize tiles above and below it in its column. Lookups
 * that return null are skipped.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


public class VertTransform : BoardTransform {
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
		// With size 2 the loop scans rows nRow-2 through nRow+2, so at most 5 tiles. A negative
		// size returns an empty list.
		for (int i=nRow - m_nLineSize; i<=nRow + m_nLineSize; ++i)
		{
			TileBehavior pNextTile = a_pBoard.GetTileAt(nCol, i);
			if (pNextTile != null)
			{
				picked.Add(pNextTile);
			}
		}

		return picked;
	}
}
