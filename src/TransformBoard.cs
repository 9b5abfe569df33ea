using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reshapes the board: the tiles that m_transform picks around the targeted tile (a random tile when
/// no tile is targeted) play the transform animation and become tiles of m_TransformTilePrefabs.
/// </summary>
[PropertyFlags(PropertyFlags.PF_SAVE)]
public class TransformBoard : AbilityAction
{
	public BoardTransformObject m_transform = new BoardTransformObject();

	public override void OnExecute(AbilityContext a_pContext)
	{
		BoardBehavior board = TurnManager.sm_Instance.BoardBehaviorScript;
		BoardTransform boardTransform = m_transform.GetObject() as BoardTransform;
		GameObject target = null;
		if (a_pContext.m_pTargets != null)
		{
			target = System.Array.Find(a_pContext.m_pTargets, a_target => a_target != null && a_target.GetComponent<TileBehavior>() != null);
		}
		if (target == null)
		{
			target = board.BoardObjects[Random.Range(0, board.BoardObjects.Length)].gameObject;
		}
		List<TileBehavior> tiles = boardTransform.PickTiles(board, target);
		m_success = tiles != null && tiles.Count > 0 && boardTransform.m_TransformTilePrefabs.Count > 0;
		if (!m_success)
		{
			return;
		}
		foreach (TileBehavior tile in tiles)
		{
			GameObject prefab = boardTransform.m_TransformTilePrefabs[Random.Range(0, boardTransform.m_TransformTilePrefabs.Count)];
			board.ReplaceTile(tile, prefab).ChangeState(TileState.TRANSFORM, boardTransform.m_sTransformAnim);
		}
	}

	public override void CacheGameObjects()
	{
		BoardTransform boardTransform = m_transform.GetObject() as BoardTransform;
		if (boardTransform != null)
		{
			boardTransform.CacheGameObjects();
		}
	}
}
