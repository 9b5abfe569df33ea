using UnityEngine;

// used to play an animation on the user of this ability.
[PropertyFlags(PropertyFlags.PF_SAVE)]
public class PlayAnim : AbilityAction
{
	private const string sDEFAULT_COUNTER_SUFFIX = "_counter";
	private const string sDEFAULT_FORCE_SUFFIX = "_force";

	public string			m_sAnimation;											// Animation to play.
	public bool				m_bPlayOnTarget					= false;				// Play animation on target instead.
	public bool				m_bUseTrigger					= true;					// If true plays the animation using a trigger.
	public bool 			m_bAliveOnly 					= true;					// If true ensures the target is a live and will not play animation if dead.

	//*************
	// OnExecute
	// Performs this ability.
	public override void OnExecute(AbilityContext a_pContext)
	{
		Character[]		pTargets	= GetTargetCharacters(a_pContext, m_bPlayOnTarget, true);
		foreach(Character pTarget in pTargets)
		{
			// don't play the animation on a dead target.
			if (m_bAliveOnly && !pTarget.IsAlive())
			{
				continue;
			}
			
			// must have an animator.
			if (pTarget.m_pAnimator != null)
			{
				if (m_bUseTrigger)
				{
					string		sTrigger		= m_sAnimation;
					
					if(a_pContext.m_pUserOfAbility.m_eFaction != FactionType.PLAYER)
					{
						if(a_pContext.m_pUserOfAbility.IsCounterAttacking)	sTrigger += sDEFAULT_COUNTER_SUFFIX;
						else if(a_pContext.m_pUserOfAbility.IsForceAttacking) 	sTrigger += sDEFAULT_FORCE_SUFFIX;
					}
					
					pTarget.PlayAnimation(sTrigger);
				}
				else
				{
					string		sAnim			= m_sAnimation;
					
					if(a_pContext.m_pUserOfAbility.m_eFaction != FactionType.PLAYER)
					{
						if(a_pContext.m_pUserOfAbility.IsCounterAttacking)	sAnim += sDEFAULT_COUNTER_SUFFIX;
						else if(a_pContext.m_pUserOfAbility.IsForceAttacking) 	sAnim += sDEFAULT_FORCE_SUFFIX;
					}
					
					pTarget.m_pAnimator.Play(sAnim);
				}
			}
		}
	}
}
