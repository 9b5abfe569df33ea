/*
 * Resolves ability prefabs to their Ability component and, for an upgrade level, swaps in the
 * component of the prefab whose template ID sits at that index of the upgrade list, loaded through
 * AssetCacher. The icon helpers use that lookup and copy the ability's sprite onto the first Image
 * found under a UI object. The mad-lib methods let each flagged action write values into one
 * shared dictionary, then pass every entry to the block as a positive whole number. CacheObjects
 * hands each action the chance to cache its object references.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Logger = Platform.Logging.Logger;

[Serializable]
public class Ability : MonoBehaviour
{
	//Basic Ability Stuff
	public string m_ID = "Ability ID";

	public LocalizationText m_sName = new LocalizationText("Abilities", "AbilityName");
	public LocalizationText m_sDesc = new LocalizationText("Abilities", "AbilityDesc");
	public Sprite m_SpriteIcon;
	public DataPointRef m_fActionPoints = (DataPointRef) 3f;
	public DataPointRef m_nCooldown = (DataPointRef) 0f;
	public TargetCriterion m_targetCriterion = new TargetCriterion();
	public RequirementList m_TargetReq = new RequirementList();
	public SerializedList m_Actions = new SerializedList(typeof(AbilityAction));
	public RequirementList m_Requirements = new RequirementList();
	public ResultList m_pResultList = new ResultList();

	public bool m_bShowCombatText = true;
	public bool m_bShowOnCharacterInfo = true;
	public int m_upgradeTID = 0;
	[SerializeField]
	bool m_removeTargetOnSelection = false;
	public bool RemoveTargetOnSelection { get { return m_removeTargetOnSelection; } }

	[SerializeField]
	bool m_useIntelligentSpawning = false;
	public bool UseIntelligentSpawning { get { return m_useIntelligentSpawning; } }

	public List<int> m_abilityUpgradeTIDs = new List<int>();
	public DataPointRef m_upgradeCost = new DataPointRef(600f);

	/// <summary>
	/// Clears the reference fields when the component is destroyed, so any later read of them
	/// through this instance sees null.
	/// </summary>
	private void OnDestroy()
	{
		m_ID = null;
		m_sName = null;
		m_sDesc = null;
		m_SpriteIcon = null;
		m_targetCriterion = null;
		m_TargetReq = null;
		m_Actions = null;
		m_Requirements = null;
		m_pResultList = null;
		m_abilityUpgradeTIDs = null;
	}
	
	public static Ability GetAbility(ActionOption a_pOption)
	{
		if (a_pOption == null)
		{
			Logger.LogError("Ability", "a_pOption is null");
			return null;
		}

		// Uses the option's ability prefab and its stored level, so the option can resolve to an
		// upgrade variant.
		return GetAbility(a_pOption.GetUseAbility(), a_pOption.m_nAbilityLevel);
	}
	
	public static Ability GetAbility(GameObject a_pAbilityPrefab, int a_nUpgradeLevel = 0)
	{
		if (a_pAbilityPrefab == null)
		{
			Logger.LogError("Ability", "a_pAbilityPrefab is null");
			return null;
		}

		Ability result = a_pAbilityPrefab.GetComponent<Ability>();
		
		if (result == null) 
		{
			Logger.LogError("Ability", "a_pAbilityPrefab does not have an Ability script attached");
			return null;
		}
		
		// Level 0, or an ability whose m_upgradeTID is 0, returns the base component unchanged.
		if (a_nUpgradeLevel > 0 && result.m_upgradeTID != 0) 
		{
			// The level is used directly as the list index: with three TIDs, levels 1 and 2
			// resolve, while level 3 logs an error and the base ability is returned.
			if (result.m_abilityUpgradeTIDs.Count > a_nUpgradeLevel)
			{
				GameObject prefab = AssetCacher.Instance().CacheAsset(result.m_abilityUpgradeTIDs[a_nUpgradeLevel], 1, AssetCacher.FlushMethod.Remove);
				if (prefab != null)
				{
					Ability upgrade = prefab.GetComponent<Ability>();
					
					if (upgrade == null) 
					{
						Logger.LogError("Ability", result.m_abilityUpgradeTIDs[a_nUpgradeLevel] + " does not have an Ability script attached");
						// A loaded prefab without an Ability component returns null, unlike a
						// failed load, which only logs and keeps the base ability.
						return null;
					}

					result = upgrade;
				}
				else
				{
					Logger.LogError("Ability", string.Format("unable to find ability with TID {0} from list on ability {1}", result.m_abilityUpgradeTIDs[a_nUpgradeLevel], result.name));
				}
			}
			else
			{
				Logger.LogError("Ability", "Upgrade level requested: " + a_nUpgradeLevel + " but ability only has " + result.m_abilityUpgradeTIDs.Count + " upgrades");
			}
		}

		return result;
	}

	public static void UpdateImageSprite(GameObject a_pObject, Sprite a_pIcon)
	{
		Image image = GameObjectTools.GetComponentInChildren<Image>(a_pObject);
		
		// With a null icon or no Image found, the existing sprite is left as it is.
		if (image != null && a_pIcon != null)
		{
			image.sprite = a_pIcon;
		}
	}
	
	public static void UpdateImageSprite(GameObject a_pObject, Ability a_pAbility, int a_nUpgradeLevel = 0)
	{
		if (a_pAbility != null)
		{
			UpdateImageSprite(a_pObject, a_pAbility.m_SpriteIcon);
		}
	}
	
	public static void UpdateImageSprite(GameObject a_pObject, GameObject a_pAbilityPrefab, int a_nUpgradeLevel = 0)
	{
		UpdateImageSprite(a_pObject, Ability.GetAbility(a_pAbilityPrefab, a_nUpgradeLevel));
	}
	
	public static Sprite GetAbilityIconSprite(ActionOption a_pOption)
	{
		Ability ability = GetAbility(a_pOption);
		if (ability != null)
		{
			return ability.m_SpriteIcon;
		}
		return null;
	}

	/// <summary>
	/// Get the mad lib from all the actions that have been marked as should get mad lib.
	/// </summary>
	public L10N.MadlibBlock GetMadLib(Character a_refChar)
	{
		L10N.MadlibBlock block = new L10N.MadlibBlock();

		var args = new Dictionary<string, float>();
		// The same dictionary goes to every flagged action by ref, so later actions see, and may
		// overwrite or add to, values stored under earlier tags.
		foreach (AbilityAction action in m_Actions)
		{
			if (action.m_includeInMadLibCalculation)
				action.GetMadLibBlock(ref args, a_refChar);
		}
		 
		foreach (string tag in args.Keys)
		{
			// The cast truncates toward zero before Abs, so -2.7 becomes -2 and then 2.
			block.AddArg(tag, Mathf.Abs((int)args[tag]));
		}
		return block;
	}
	/// <summary>
	/// Get the mad lib from all the actions that have been marked as should get mad lib.
	/// </summary>
	public L10N.MadlibBlock GetMadLib(CoreAttributes a_attributes)
	{
		L10N.MadlibBlock block = new L10N.MadlibBlock();

		var args = new Dictionary<string, float>();
		foreach (AbilityAction action in m_Actions)
		{
			if (action.m_includeInMadLibCalculation)
				action.GetMadLibBlock(ref args, a_attributes);
		}
		 
		foreach (string tag in args.Keys)
		{
			block.AddArg(tag, Mathf.Abs((int)args[tag]));
		}
		return block;
	}

	/// <summary>
	/// Counts how many upgrade entries follow this object's own template ID in the list. With four
	/// TIDs and this object at index 1, the result is 4 - 1 - 1 = 2. It returns 0 when the list is
	/// empty, when there is no TemplateID, or when the ID is not in the list.
	/// </summary>
	public int GetLevelsUntilCap()
	{
		int currentAbilityLevel = 0;
		if (m_abilityUpgradeTIDs.Count > 0)
		{
			TemplateID tid = gameObject.GetComponent<TemplateID>();
			if (tid != null && m_abilityUpgradeTIDs.Contains((int)tid))
			{
				// IndexOf gives the first match, so a duplicated ID counts from its earliest
				// position.
				int tidIndex = m_abilityUpgradeTIDs.IndexOf((int)tid);
				currentAbilityLevel = (m_abilityUpgradeTIDs.Count - tidIndex) - 1;
			}
		}

		return currentAbilityLevel;
	}

	/// <summary>
	/// If any of this ability's actions have any object references cache them now.
	/// </summary>
	/// <remarks>This is mainly for performance</remarks>
	public void CacheObjects()
	{
		for(int i = 0; i < m_Actions.Count; i++)
		{
			// Entries that are not AbilityAction become null and are skipped.
			AbilityAction action = m_Actions[i] as AbilityAction;
			
			if(action != null)
			{
				action.CacheGameObjects();
			}
		}
	}
}
