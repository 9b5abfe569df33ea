/*
 * Buffs one attribute on the user or the targets by a flat amount or by a fraction of the current
 * value, optionally for a set number of turns, and reports the amount for ability text.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModifyAttribute : AbilityAction
{
	public bool m_bAffectTarget;
	public bool m_bPercent;
	public AttributeType m_eAttribute = AttributeType.CRIT;
	public DataPointRef m_fAmount = 1.0f;
	public int m_nRemoveInTurns = 0;	//remove after n turns
	
	public override void OnExecute(AbilityContext a_pContext)
	{
		Character[] characters = GetTargetCharacters(a_pContext, m_bAffectTarget, true);
		foreach (Character character in characters)
		{
		
			float fValue = m_fAmount;
			// With percent on, an amount of 0.5 on an attribute of 20 gives a buff of 10.
			if (m_bPercent)
			{
				fValue*=character.GetAttribute(m_eAttribute, false);
			}
			 
				
			character.BuffAttribute(m_eAttribute, fValue, m_nRemoveInTurns);
		}
	}	
	
	public override void GetMadLibBlock(ref Dictionary<string, float> a_dict, Character a_char)
	{
		float fDivider = 1.0f;
		// The text value is the raw amount scaled for display, so it never depends on the
		// character's current attribute.
		if (m_bPercent)
		{
			fDivider = 100.0f;	// so 50% becomes 50
		}
		
		float fValue = m_fAmount * fDivider;
		AddToDict(a_dict, "AtBuffAmount", fValue);
	}
	
	public override void GetMadLibBlock(ref Dictionary<string, float> a_dict, CoreAttributes a_attributes)
	{
		// The cast picks the Character overload, which ignores the character.
		GetMadLibBlock(ref a_dict, (Character)null);		// not possible to differentiate this at the moment.
	}
}
