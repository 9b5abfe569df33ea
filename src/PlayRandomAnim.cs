using UnityEngine;
using System;
using System.Collections.Generic;

// used to play a random animation that is picked from a list from user of this ability.
[PropertyFlags(PropertyFlags.PF_SAVE)]
public class PlayRandomAnim : AbilityAction
{
	public bool					m_bPlayOnTarget		= false;	// Play animation on target instead.
	public List<string>			m_Animations		= new List<string>();	// Available Animations.
	public bool					m_bUseTrigger		=	true;	// If true plays the animation using a trigger.
	
	//*************
	// OnExecute
	// Performs this ability.
	public override void OnExecute(AbilityContext a_pContext)
	{
		if(m_Animations.Count > 0)
		{
			Character[]		pTargets	= GetTargetCharacters(a_pContext, m_bPlayOnTarget, true);
			foreach(Character pTarget in pTargets)
			{
				// pick one of the available animations.
				int			iPick		= UnityEngine.Random.Range(0, m_Animations.Count);
				if (m_bUseTrigger)
				{
					pTarget.PlayAnimation(m_Animations[iPick]);
				}
				else
				{
					pTarget.m_pAnimator.Play(m_Animations[iPick]);
				}
			}
		}
	}
}
