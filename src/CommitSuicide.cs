/*
 * Makes either every ability target or the ability's user commit suicide, as m_UseOnTarget
 * selects. The XP and death-animation flags are passed on to Character.CommitSuicide.
 */
using UnityEngine;

[PropertyFlags(PropertyFlags.PF_SAVE)]
public class CommitSuicide : AbilityAction
{
	public bool m_AwardXP = false;
	public bool m_RunDeathAnimation = false;
	public bool m_UseOnTarget = true;
	
	public override void OnExecute( AbilityContext a_pContext )
	{
		if( m_UseOnTarget)
		{
			foreach(GameObject target in a_pContext.m_pTargets)
			{
				Character pTargetPCtm =	target.GetComponent<Character>();
				// Targets without a Character component are skipped.
				if(pTargetPCtm != null)
				{
					pTargetPCtm.CommitSuicide( m_AwardXP, m_RunDeathAnimation );
				}
			}
		}
		else
		{
			Character pPlayerCharacter = a_pContext.m_pUserOfAbility;
			if(pPlayerCharacter != null)
			{
				pPlayerCharacter.CommitSuicide( m_AwardXP, m_RunDeathAnimation );
			}
		}
	}
}
