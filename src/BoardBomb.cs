/*
 * Has the turn manager's board behaviour create bomb tiles with a randomised turn count, and skips
 * this when no board behaviour exists.
 */
using UnityEngine;

[PropertyFlags(PropertyFlags.PF_SAVE)]

public class BoardBomb : AbilityAction
{
    [TemplateIDField(typeof(GameObject), "Spawn on Destroy ability", "Spawn on Destroy ability")]
    public int m_spawnOnDestroyAbility = 0;
    public int m_nRandomTurns = 0;
    public int m_numBombs = 1;
    public TileAlignment m_color = TileAlignment.RED;
    public int m_minTurns = 1;

    public override void OnExecute( AbilityContext a_pContext )
    {
        BoardBehavior pBoardBehavior = TurnManager.sm_Instance.BoardBehaviorScript;
        if (pBoardBehavior != null)
        {
            // Unity's integer Random.Range excludes its max, so min 1 and random 3 give 1 to 3
            // turns, and random 0 gives exactly the minimum.
            int numTurns = m_minTurns + Random.Range(0, m_nRandomTurns);
            pBoardBehavior.CreateBombTiles(m_numBombs, m_color, m_spawnOnDestroyAbility, numTurns);
        }
    }
}
