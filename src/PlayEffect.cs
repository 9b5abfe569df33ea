using UnityEngine;

// plays an effect on the target of this ability.
[PropertyFlags(PropertyFlags.PF_SAVE)]
public class PlayEffect : AbilityAction
{
	[TemplateIDFieldAttribute(typeof(GameObject), "Effect Prefab", "Effect Prefab.")]
	public int m_EffectTID;						// Id of effect to play.

	public bool				m_bParentEffect		= false;	// if true parent effect to target's body and move with target.
	public bool				m_bPlayOnTarget		= false;	// if true play effecct on target, otherwise play on user.
	public bool				m_bFlipX			= false;	// If true flip the effect over the X axis.
	public bool				m_bDontScale		= true;		// If true the effect will undo the parents scale.

	//*************
	// GetEffectGameObject
	// Retreives the effect while also creating a copy in memory if the form is in the database. 
	public GameObject GetEffectGameObject()
	{
		if (m_EffectTID == 0)
		{
			return null;
		}
		return AssetCacher.Instance().CacheAsset(m_EffectTID, AdvAssetTracker.CacheState.CACHE_STAY, AssetCacher.FlushMethod.Remove);
	}

	//*************
	// CacheGameObjects
	// Makes sure CreateEffect doesn't hitch.
	public override void CacheGameObjects()
	{
		GameObject pGO = GetEffectGameObject();
		if (pGO != null)
		{
			GameObject pEffect = Object.Instantiate(pGO) as GameObject;
			if (pEffect != null)
			{
				Object.DestroyImmediate(pEffect);
			}
		}
	}

	//*************
	// OnExecute
	// Performs this ability.
	public override void OnExecute(AbilityContext a_pContext)
	{
		GameObject	pEffect	= GetEffectGameObject();		// Get the effect.
		if (pEffect != null)
		{
			// Get all the targets.
			Character[] pTargets = GetTargetCharacters(a_pContext, m_bPlayOnTarget, true);
			
			// apply effect on each target.
			foreach(Character pCharacter in pTargets)
			{
				if(pCharacter.IsAlive())
				{
					GameObject		pNewEffect		= Object.Instantiate(pEffect) as GameObject;
					if (pNewEffect != null)
					{
						Vector3			v			= pNewEffect.transform.localScale;
						
						// parent it to either the target or the battleground.
						if (!m_bParentEffect ||
						    pCharacter == null)
						{
							pNewEffect.transform.SetParent(TurnManager.sm_Instance.BattleGround.transform, false);
							CheckEffectOrdering(pNewEffect);
						}
						else
						{
							Transform pParent = null;
							if(pCharacter.m_pBody != null)
							{
								pParent = pCharacter.m_pBody.transform;
							}
							else
							{
								pParent = pCharacter.transform;
							}
							pNewEffect.transform.SetParent(pParent, false);
							CheckEffectOrdering(pNewEffect);
						}

						// this is used so that the effect doesn't get sqashed by an animation. Doesn't support rotation though.
						if(m_bDontScale)
						{
							pNewEffect.transform.localScale = new Vector3(v.x / pNewEffect.transform.parent.localScale.x,
							                                              v.y / pNewEffect.transform.parent.localScale.y,
							                                              v.z / pNewEffect.transform.parent.localScale.z);
						}
						// if the flip x flag is set flip the effect.
						if(m_bFlipX)
						{
							Vector3		vScale	= pNewEffect.transform.localScale;
							vScale.x			= -vScale.x;
							pNewEffect.transform.localScale = vScale;
						}
					}
				}
			}
		}
	}
}
