/// <summary>
/// Links a party member's saved record to its in-scene character. Spawning instantiates the cached
/// prefab, sets the start-up flags and the animator controller, and applies the record last.
/// Applying the record copies appearance, rarity, evolution and XP, recalculates the level, picks
/// abilities if none were saved, and restores health, shield, action points and queued XP from the
/// encounter map. Later XP, evolution and ability-upgrade changes are written back into the same
/// record object, so the character and the record stay in step. A knocked-out marker is added while
/// the companion is down and destroyed when it is healed.
/// </summary>
public class CompanionCharacter : Character
{
	[UnityEngine.SerializeField]
	private UnityEngine.Sprite m_headIconMapStatus;
	private UnityEngine.Sprite m_bodyIconGridItemSprite;
	/// <summary>
	/// Set the first time the ability-ready sound plays and never cleared in this class, so the
	/// sound plays at most once per instance.
	/// </summary>
	private bool m_playedAbilityReadySound;
	/// <summary>
	/// Variant index passed to the dance animation; SpawnInstance sets it to 1 through 4.
	/// </summary>
	private int m_danceNumber;
	/// <summary>
	/// Instance of the KO marker prefab, parented to this character; null while no marker is shown.
	/// </summary>
	protected UnityEngine.GameObject m_pKOIndicator;
	/// <summary>
	/// The saved record this character mirrors; the XP, evolution and ability methods below write
	/// into it whenever it is not null.
	/// </summary>
	private PersistManager.Companion m_pCompanionData;

	#region Editor Funcs
	public UnityEngine.Sprite HeadIconMap
	{
		get { return m_headIconMapStatus; }
		set { m_headIconMapStatus = value; }
	}
	public UnityEngine.Sprite BodyIconGridItemSprite
	{
		get { return m_bodyIconGridItemSprite; }
	} 

	public int DanceNumber { set { m_danceNumber = value; } }
	#endregion

	#region Static Funcs
	/// <summary>
	/// Looks up the current and next level entries for a saved record, using the record's XP,
	/// rarity and evolution with the level table of the given character. If the character or its
	/// table is missing, the refs are left as passed in. A failed lookup only logs a warning, so
	/// callers get no failure signal.
	/// </summary>
	public static void GetLevelData(
		PersistManager.Companion a_companionData, CompanionCharacter a_companionComp,
		ref LevelTable.Level a_curLevel, ref LevelTable.Level a_nextLevel)
	{
		if (a_companionComp == null)
		{
			return;
		}

		LevelTable levelTable = a_companionComp.GetLevelTable();
		if (levelTable == null)
		{
			return;
		}

		// Get current level data.
		if (!levelTable.GetLevel(
			ref a_curLevel, ref a_nextLevel,
			a_companionData.CurrentXP, a_companionData.m_eRarity,
			a_companionData.CurrentEvolution, DifficultyLevel.INVALID))
		{
		  Platform.Logging.Logger.LogWarning(
		  	"Character", string.Format("Failed to get current level for {0} XP.", a_companionData.CurrentXP));
		}
	}

	/// <summary>
	/// Returns null, with no character set up, when the prefab cannot be cached, cannot be
	/// instantiated, or has no CompanionCharacter component.
	/// </summary>
	public static UnityEngine.GameObject SpawnInstance(
		PersistManager.Companion a_pCompanionData, bool a_withBattleUIItems, bool a_showIndicator,
		bool a_setActive, bool a_disablePhysicsCollider, bool a_updateAppearanceOnStart, bool a_withUIBody)
	{
		// Cache the asset.
		UnityEngine.GameObject characterAsset = AssetCacher.Instance().CacheAsset(
			a_pCompanionData.m_sPrefabID, 1, AssetCacher.FlushMethod.Remove);
		if (characterAsset == null)
		{
			return null;
		}

		// Instantiate from the asset.
		UnityEngine.GameObject companionObj = UnityEngine.Object.Instantiate(characterAsset)
			as UnityEngine.GameObject;
		if (companionObj == null)
		{
			return null;
		}

		// Make sure it has a companion character on it.
		CompanionCharacter component = companionObj.GetComponent<CompanionCharacter>();
		if (component == null)
		{
			return null;
		}

		component.m_LoadBattleUIItemsOnStart = a_withBattleUIItems;
		component.m_UpdateAppearanceOnStart = a_updateAppearanceOnStart;
		component.m_UseUIBody = a_withUIBody;
		component.ShowIndicators(a_showIndicator);
		component.gameObject.SetActive(a_setActive);
		component.SetPhysicsColliderEnabled(!a_disablePhysicsCollider);
		// Random.Range with int arguments excludes the upper bound, so the dance variant is 1, 2,
		// 3 or 4.
		component.DanceNumber = UnityEngine.Random.Range(1, 5);

		// The same flag that sets m_UseUIBody also picks between the UI controller and the battle
		// controller from GlobalRules.
		if (a_withUIBody)
		{
			component.SetUIControllerAnimator();
		}
		else
		{
			component.SetBattleControllerAnimator();
		}

		// Finally, update the character with the persist data.
		component.SetCompanionData(a_pCompanionData, a_updateAppearanceOnStart);

		return companionObj;
	}
	#endregion

	public override void OnDance()
	{
		PlayAnimation(m_sDanceAnimation, null, m_danceNumber);
	}

	/// <summary>
	/// A null record is stored but changes nothing else, so the character keeps its current values.
	/// The fields are copied before UpdateLevel so the level reflects the saved XP, rarity and
	/// evolution. Health loading comes last, after the level and abilities are in place.
	/// </summary>
	public void SetCompanionData(PersistManager.Companion a_pCompanionData, bool a_callUpdateAppearance)
	{
		m_pCompanionData = a_pCompanionData;
		if (m_pCompanionData != null)
		{
			m_nApperanceID = m_pCompanionData.m_nApperanceID;
			m_eRarity = m_pCompanionData.m_eRarity;
			EvolutionLevel = m_pCompanionData.CurrentEvolution;
			m_nXP = m_pCompanionData.CurrentXP;

			if (!string.IsNullOrEmpty(m_pCompanionData.m_sDisplayName))
			{
				m_sDisplayName = new LocalizationText(m_pCompanionData.m_sDisplayName);
			}

			// Updating the level updates the level comp and updates the appearance.
			UpdateLevel(a_callUpdateAppearance, DifficultyLevel.INVALID);

			// Save the apperance ID.
			m_pCompanionData.m_nApperanceID = m_nApperanceID;

			// If companion does not have abilities, pick randomly
			if (m_pCompanionData.m_Abilities.Count == 0)
			{
				// The random picks are stored back in the record, so later loads get the same set
				// instead of a new roll.
				m_pCompanionData.m_Abilities = PickAbilities(0.0f);
			}

			// Set active and passive abilities from the persist data.
			SetAbilities(m_pCompanionData.m_Abilities);

			// Load current health and shield for the companion.
			LoadHealthShieldData();
		}
	}

	#region Character Overrides
	/// <summary>
	/// After the base values are loaded, state is restored from the encounter map only for
	/// battle-UI characters. The companion must also sit in an active slot (ActiveSlot other than
	/// -1) whose encounter entry is initialized. Characters that fail these checks keep the base
	/// values.
	/// </summary>
	public override void LoadHealthShieldData()
	{
		// Figure current health and shield from persist manager.
		base.LoadHealthShieldData();

		if (LoadBattleUIItemsOnStart)
		{
			PersistManager.PlayerData pData = null;
			if (PersistManager.Instance() != null)
			{
				pData = PersistManager.Instance().GetPlayerData();
			}

			if (pData != null)
			{
				if (pData.m_pEncounterMap != null &&
				    m_pCompanionData.ActiveSlot != -1 &&
				    pData.m_pEncounterMap.m_CompanionHealthInfo[m_pCompanionData.ActiveSlot].m_initialized)
				{
					// While the tutorial is unfinished, health and shield are reset to full, but
					// action points and queued XP are still restored from the saved entry.
					if (TutorialCheckpoints.IsTutorialFinished())
					{
						CurrentHealth = pData.m_pEncounterMap.m_CompanionHealthInfo[m_pCompanionData.ActiveSlot].m_health;
						CurrentShield = pData.m_pEncounterMap.m_CompanionHealthInfo[m_pCompanionData.ActiveSlot].m_shield;
					}
					else
					{
						CurrentHealth = MaxHealth;
						CurrentShield = MaxShield;
					}

					// Set action points.
					SetActionPoints(pData.m_pEncounterMap.m_CompanionHealthInfo[m_pCompanionData.ActiveSlot].m_actionPoints);

					// Set queued xp.
					m_nQueuedXP = pData.m_pEncounterMap.m_CompanionHealthInfo[m_pCompanionData.ActiveSlot].m_nQueuedXP;

					// A saved health of zero or less makes the companion load already dead, with
					// its KO marker in place.
					if (CurrentHealth <= 0.0f)
					{
						OnDie();
						CreateKOIndicator();
					}
				}
			}
		}
	}
	#endregion

	#region Ability Upgrades
	/// <summary>
	/// Only the first enabled option in the given slot counts; the method returns false if there is
	/// none. An upgrade needs the ability level to be below the global cap, and the level plus one
	/// to be below the character level. Example: at character level 4, an ability goes from 1 to 2
	/// to 3, and the next try fails because 3 + 1 &gt;= 4. On success the out ref receives the
	/// upgraded option.
	/// </summary>
	public bool UpgradeAbility(AbilitySlot a_eSlot, ref ActionOption a_refOutUpdatedAction)
	{
		foreach (ActionOption op in m_ActionOptions)
		{
			if (!op.m_bEnabled)
			{
				continue;
			}

			if (op.m_eAbilitySlot == a_eSlot)
			{
				if (op.m_nAbilityLevel >= GlobalRules.Instance().m_nMaxAbilityUpgrade)
				{
					return false;
				}

				if ((op.m_nAbilityLevel + 1) >= m_pLevel.LevelVal)
				{
					return false;
				}

				op.m_nAbilityLevel++;

				// Update persist data if it exists
				if (m_pCompanionData != null)
				{
					bool found = false;
					// Every saved entry with a matching option ID is updated, and a new entry is
					// added only when none matched, so the record always ends up holding the new
					// level.
					foreach (PersistManager.Ability ability in m_pCompanionData.m_Abilities)
					{
						if (ability.m_nOptionID == op.m_nOptionID)
						{
							ability.m_nAbilityLevel = op.m_nAbilityLevel;
							found = true;
						}
					}

					if (!found)
					{
						m_pCompanionData.m_Abilities.Add(
							new PersistManager.Ability(op.m_nOptionID, op.m_nAbilityLevel));
					}
				}

				// Do animation
				if (m_pAnimator != null)
				{
					m_pAnimator.SetTrigger(m_sLevelUpAnimation);
				}

				a_refOutUpdatedAction = op;
				return true;
			}
		}

		return false;
	}
	#endregion
	
	public PersistManager.Companion GetCompanionData()
	{
		return m_pCompanionData;
	}

	#region Character Evolution and Leveling
	/// <summary>
	/// When the base rejects the level, the record is left untouched; otherwise it receives the
	/// evolution level the base settled on. EvolveCharacter follows the same rule.
	/// </summary>
	public override bool SetEvolutionLevel(int a_nLevel)
	{
		if (!base.SetEvolutionLevel(a_nLevel))
		{
			return false;
		}

		// Update the data if we can.
		if (m_pCompanionData != null)
		{
			m_pCompanionData.SetEvolution(EvolutionLevel);
		}

		return true;
	}

	/// <summary>
	/// XP and level are written to the record only while its CurrentLevel is 0. A record with no
	/// stored level gets one on its first load, and later updates are left to SetXP and AddXP.
	/// </summary>
	public override void UpdateLevel(bool a_callUpdateAppearance, DifficultyLevel a_diffLevel = DifficultyLevel.INVALID)
	{
		base.UpdateLevel(a_callUpdateAppearance, a_diffLevel);

		// Set the level in the persist data.
		if (m_pCompanionData != null && m_pLevel != null && m_pCompanionData.CurrentLevel == 0)
		{
			m_pCompanionData.SetXP(m_nXP, m_pLevel.LevelVal);
		}
	}

	public override bool EvolveCharacter()
	{
		if (!base.EvolveCharacter())
		{
			return false;
		}
		
		// Update the data if we can.
		if (m_pCompanionData != null)
		{
			m_pCompanionData.SetEvolution(EvolutionLevel);
		}

		return true;
	}

	public override void SetXP(int a_nXP, bool a_callUpdateAppearance)
	{
		// This will call update appearance if the levels changed.
		base.SetXP(a_nXP, a_callUpdateAppearance);

		// Update any persist data we may have.
		if (m_pCompanionData != null)
		{
			// Level 0 is stored when no level entry is resolved.
			int currentLevel = 0;
			if (m_pLevel != null)
			{
				currentLevel = m_pLevel.LevelVal;
			}
			m_pCompanionData.SetXP(m_nXP, currentLevel);
		}
	}

	public override bool AddXP(int a_nXP, bool a_suppressFloatText,
	                           FloatText.FloatTextAnchor a_floatTextAnchor,
	                           bool a_danceAfterCelebration = false)
	{
		// This will call update appearance if the levels changed.
		bool levelChanged = base.AddXP(a_nXP, a_suppressFloatText, a_floatTextAnchor, a_danceAfterCelebration);

		// Update any persist data we may have.
		if (m_pCompanionData != null)
		{
			int currentLevel = 0;
			if (m_pLevel != null)
			{
				currentLevel = m_pLevel.LevelVal;
			}
			m_pCompanionData.SetXP(m_nXP, currentLevel);
		}

		// Returns the base's level-changed result; the record gets the new XP and level either
		// way.
		return levelChanged;
	}
	#endregion

	public override bool CanInspect()
	{
		return true;
	}

	#region Turn Stuff
	/// <summary>
	/// Gains are dropped, returning false, while turn counters are hidden; negative amounts always
	/// go through. The active ability's turn counter is refreshed after any change that is applied.
	/// </summary>
	public override bool AddActionPoints(int a_fAmount)
	{
		bool actionPointsAdded = false;

		// Only add action points if a turn counter is shown.
		if (TurnCountersAreShown() || a_fAmount < 0)
		{
			actionPointsAdded = base.AddActionPoints(a_fAmount);
		
			UpdateTurnCounter(GetActionOption(AbilitySlot.ACTIVE), true);
		}

		return actionPointsAdded;
	}
	
	public override void ResetActionPoints()
	{
		base.ResetActionPoints();

		UpdateTurnCounter(GetActionOption(AbilitySlot.ACTIVE), true);
	}
	#endregion
	#region KO Funcs
	// Creates a KO indicator if the companion is down and has none yet.
	public void CreateKOIndicator()
	{
		// This also reads as null after HealDamage destroys the marker, because Unity treats
		// destroyed objects as null. A later knockout can therefore create a new marker.
		if (m_pKOIndicator == null)
		{
			UnityEngine.GameObject KOObject = AssetCacher.Instance().CacheAsset(
				1802417012, 1, AssetCacher.FlushMethod.Remove);

			
			// Add it to the character if appropriate.
			if (!IsAlive() && KOObject != null)
			{
				// Only a dead companion gets the marker. SetParent with false keeps the prefab's
				// local offset relative to this character.
				m_pKOIndicator = UnityEngine.Object.Instantiate(KOObject) as UnityEngine.GameObject;
				m_pKOIndicator.transform.SetParent(transform, false);
			}
		}
	}
	#endregion

	#region KO Func Overrides
	public override void OnDeathEnd(Character a_character)
	{
		// The marker is added before the base death handling runs.
		CreateKOIndicator();

		base.OnDeathEnd(a_character);
	}

	public override void HealDamage(float a_fHealth, bool a_bFloatText,
	                                UnityEngine.Sprite a_icon = null, string a_prependText = null)
	{
		base.HealDamage(a_fHealth, a_bFloatText, a_icon, a_prependText);

		// Remove the KO indicator if present.
		if (m_pKOIndicator != null)
		{
			UnityEngine.Object.DestroyImmediate(m_pKOIndicator);
		}
	}
	#endregion

	#region Member Access Funcs
	public override Snack.Category GetSnackCategory()
	{
		// Reads from the record, so a record must be set before this is called.
		return m_pCompanionData.m_likedSnackCategory;
	}

	// Update animator functions
	public override void SetUIControllerAnimator()
	{
		m_runtimeController = GlobalRules.Instance().m_companionUIController;
		UpdateAnimator();
	}

	public override void SetBattleControllerAnimator()
	{
		m_runtimeController = GlobalRules.Instance().m_companionBattleController;
		UpdateAnimator();
	}
	#endregion
	
	public override bool IsEnemy()
	{
		return false;
	}
	#region Attribute Modifier Getters
	protected override float GetAttributeModifier(AttributeType a_type)
	{
		return GetAttributeMod(a_type, EvolutionLevel);
	}

	public static float GetAttributeMod(AttributeType a_type, int a_evolutionLevel)
	{
		switch(a_type)
		{
		case AttributeType.HEALTH:
		{
			return GetHealthMod(a_evolutionLevel);
		}
		case AttributeType.SHIELD:
		{
			return GetShieldMod(a_evolutionLevel);
		}
		case AttributeType.POWER:
		{	
			return GetPowerMod(a_evolutionLevel);
		}
		}

		// Attribute types other than health, shield and power get a neutral 1.0.
		return 1.0f;
	}
	
	/// <summary>
	/// The evolution level indexes the GlobalRules table, and levels past its end fall back to 1.0.
	/// Example: with a table of three entries, level 2 uses the last entry and level 3 gets 1.0.
	/// The shield and power getters follow the same rule.
	/// </summary>
	public static float GetHealthMod(int a_evolutionLevel)
	{
		float evolutionHealthModifier = 1.0f;
		if (a_evolutionLevel < GlobalRules.Instance().m_EvolutionHealthModifierVals.Length)
		{
			evolutionHealthModifier = GlobalRules.Instance().m_EvolutionHealthModifierVals[a_evolutionLevel].m_Data;
		}
		return evolutionHealthModifier;
	}
	
	public static float GetShieldMod(int a_evolutionLevel)
	{
		float evolutionShieldModifier = 1.0f;
		if (a_evolutionLevel < GlobalRules.Instance().m_EvolutionShieldModifierVals.Length)
		{
			evolutionShieldModifier = GlobalRules.Instance().m_EvolutionShieldModifierVals[a_evolutionLevel].m_Data;
		}
		return evolutionShieldModifier;
	}
	
	public static float GetPowerMod(int a_evolutionLevel)
	{
		float evolutionPowerModifier = 1.0f;
		if (a_evolutionLevel < GlobalRules.Instance().m_EvolutionPowerModifierVals.Length)
		{
			evolutionPowerModifier = GlobalRules.Instance().m_EvolutionPowerModifierVals[a_evolutionLevel].m_Data;
		}
		return evolutionPowerModifier;
	}
	#endregion
	/// <summary>
	/// Builds a fresh record from this character's template ID, evolution, rarity and type, with
	/// newly picked abilities; XP keeps the record's default. The object must carry a TemplateID
	/// component.
	/// </summary>
	public PersistManager.Companion GeneratePersistData()
	{
		// Create new data from the character values.
		string companionID = GetComponent<TemplateID>().GetTIDWithPrefix();
		PersistManager.Companion newData = new PersistManager.Companion(companionID);
		newData.SetEvolution(EvolutionLevel);
		newData.m_eRarity = m_eRarity;
		newData.m_eCharacterType = m_eType;
		newData.m_Abilities = PickAbilities(0.0f);

		return newData;
	}

	#region Public Properties
	public UnityEngine.GameObject KOIndicator
	{
		get { return m_pKOIndicator; }
	}

	public PersistManager.Companion CompanionPersistData
	{
		get { return m_pCompanionData; }
	}
	#endregion

	protected override void Start()
	{
		base.Start();

		// The turn counter is shown only for battle-UI characters, and only when an active-slot
		// option exists.
		if (m_LoadBattleUIItemsOnStart)
		{
			ActionOption currentAction = GetActionOption(AbilitySlot.ACTIVE);

			if ( currentAction != null)
			{
				UpdateTurnCounter(currentAction, true);
			}
		}
	}

	protected override void AbilityReady()
	{
		base.AbilityReady();

		// Play the ability ready sound on the current turn counter.
		if (m_turnCounter != null && m_turnCounter.AbilityReadySound != null && !m_playedAbilityReadySound)
		{
			m_turnCounter.AbilityReadySound.Play();
			m_playedAbilityReadySound = true;
		}
	}
	
	#region Character Overrides
	protected override void UpdateAnimator()
	{
		// Only a missing controller is logged; a missing Animator is skipped silently.
		if (m_runtimeController != null)
		{
			if (m_pAnimator != null)
			{
				m_pAnimator.runtimeAnimatorController = m_runtimeController;
			}
		}
		else
		{
		    Platform.Logging.Logger.LogError("CompanionCharacter", "No runtime controller set!");
		}
	}
	#endregion
}
