using UnityEngine;


// Destroy a number of random tiles
public class DestroyTiles : AbilityAction
{
	public int m_nMinTiles;
	public int m_nRandomTiles; // Random amount between 0 and this value, added to min tiles
	public TileAlignment m_eAlignement = TileAlignment.BLUE; // the type of tile to be destroyed.
	public string m_destroyAnimation = "AbilityDestroy";

	public override void OnExecute(AbilityContext a_pContext)
	{
		int nTilesToDestroy = m_nMinTiles + Random.Range(0, m_nRandomTiles);

		BoardBehavior boardBehavior = TurnManager.sm_Instance.BoardBehaviorScript;
		boardBehavior.DestroyRandomTiles(m_eAlignement, nTilesToDestroy, m_destroyAnimation);
	}
}
