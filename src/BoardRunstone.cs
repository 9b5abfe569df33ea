/*
 * Has the turn manager's board behaviour create m_numRunstones runestones, passing the visual
 * template ID and the two ability template IDs through unchanged. Nothing happens when the board
 * behaviour is null.
 */
using UnityEngine;

[PropertyFlags(PropertyFlags.PF_SAVE)]
public class BoardRunstone : AbilityAction
{
    [TemplateIDField( typeof( GameObject ), "Runestone ability", "Runestone ability" )]
    public int m_runstoneAbility = 0;
    [TemplateIDField(typeof(GameObject), "Runestone OnDestroy ability", "Runestone OnDestroy ability")]
    public int m_runestoneOnDestroyAbility = 0;
    [TemplateIDField(typeof(GameObject), "Runestone visual prefab", "Runestone visual prefab")]
    public int m_runstoneVisualTID = 0;
    public int m_numRunstones = 1;

    public override void OnExecute(AbilityContext a_pContext)
    {
        BoardBehavior pBoardBehavior = TurnManager.sm_Instance.BoardBehaviorScript;
        if (pBoardBehavior != null)
        {
            // The argument order differs from the field order: the visual ID comes before the two
            // ability IDs.
            pBoardBehavior.CreateRunestone(m_numRunstones, m_runstoneVisualTID, m_runstoneAbility, m_runestoneOnDestroyAbility);
        }
    }
}
