/*
 * Two requirements test the participant's TargetData list and pass as soon as one target passes
 * every active filter. A filter left at INVALID is skipped. An active faction, character type or
 * rarity filter rejects targets that have no Character. TargetRequirement adds an optional
 * template ID whitelist that is checked before the Character filters.
 */
using UnityEngine;

public class TargetAnyRequirement : Requirement
{
	public FactionType m_eFaction		= FactionType.INVALID;
	public CharacterType m_eCharacterType	= CharacterType.INVALID;
	public RarityTier m_eRarity			= RarityTier.INVALID;

	public TargetAnyRequirement()
	{
	}

	/// <summary>
	/// Checks only that TargetData is present; TestRequirement then fetches it through
	/// GetRequiredDataByType.
	/// </summary>
	public override bool ValidateRequirement(EventParticipant a_participant)
	{
		TargetData pTargetData = a_participant.GetDataByType<TargetData>();
		return (null != pTargetData);
	}
	
	public override bool TestRequirement(EventParticipant a_participant)
	{
		TargetData pTargetData = a_participant.GetRequiredDataByType<TargetData>();
		if (null == pTargetData || null == pTargetData.m_pTargets)
		{
			return (false);
		}

		// Filters combine as AND within one target and OR across targets; e.g. with both faction
		// and rarity set, a single target must match both.
		foreach (GameObject pTarget in pTargetData.m_pTargets)
		{
			if (null == pTarget) { continue; }

			Character pCharacter = pTarget.GetComponent<Character>();
			
			if(m_eFaction != FactionType.INVALID)
			{
				if(null == pCharacter) { continue; }
				if (pCharacter.m_eFaction != m_eFaction)
				{
					continue;
				}
			}
			
			if(m_eCharacterType != CharacterType.INVALID)
			{
				if(null == pCharacter) { continue; }
				if (pCharacter.m_eType != m_eCharacterType)
				{
					continue;
				}
			}
			
			if(m_eRarity != RarityTier.INVALID)
			{
				if(null == pCharacter) { continue; }
				if (pCharacter.m_eRarity != m_eRarity)
				{
					continue;
				}
			}
			
			return(true);
		}
		
		return (false);
	}
}

public class TargetRequirement : Requirement
{
	/// <summary>
	/// An empty array disables this filter. Zero entries inside it are ignored, so an array holding
	/// only 0 rejects every target.
	/// </summary>
	[TemplateIDField(typeof(GameObject), "Specific Targets", "Specific Targets.")]
	public int[] m_ObjectTID = new int[0];
	
	public FactionType m_eFaction		= FactionType.INVALID;
	public CharacterType m_eCharacterType	= CharacterType.INVALID;
	public RarityTier m_eRarity			= RarityTier.INVALID;
	
	public TargetRequirement()
	{
	}
	
	public override bool ValidateRequirement(EventParticipant a_participant)
	{
		TargetData targetData = a_participant.GetDataByType<TargetData>();
		return (null != targetData);
	}
	
	public override bool TestRequirement(EventParticipant a_participant)
	{
		TargetData pTargetData = a_participant.GetRequiredDataByType<TargetData>();
		if (null == pTargetData || null == pTargetData.m_pTargets)
		{
			return (false);
		}

		foreach (GameObject pTarget in pTargetData.m_pTargets)
		{
			if (null == pTarget) { continue; }

			// Targets without a TemplateID are skipped whenever the whitelist is non-empty, even
			// if the Character filters would match.
			if (m_ObjectTID.Length > 0)
			{
                TemplateID pID = pTarget.GetComponent<TemplateID>();
				if (null == pID)
				{
					continue;
				}
				
				bool bFound = false;
				foreach (int val in m_ObjectTID)
				{
					if (0 == val)
					{
						continue;
					}
						
					if (val == (int)pID)
					{	
						bFound = true;
						break;
					}
				}
			
				if (false == bFound)
				{
					continue;
				}
			}

			Character pCharacter = pTarget.GetComponent<Character>();
			
			if(m_eFaction != FactionType.INVALID)
			{
				if(null == pCharacter) { continue; }
				if (pCharacter.m_eFaction != m_eFaction)
				{
					continue;
				}
			}
			
			if(m_eCharacterType != CharacterType.INVALID)
			{
				if(null == pCharacter) { continue; }
				if (pCharacter.m_eType != m_eCharacterType)
				{
					continue;
				}
			}
			
			if(m_eRarity != RarityTier.INVALID)
			{
				if(null == pCharacter) { continue; }
				if (pCharacter.m_eRarity != m_eRarity)
				{
					continue;
				}
			}
			
			return(true);
		}
		
		return (false);
	}
}
