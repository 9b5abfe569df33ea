/// <summary>
/// Requirement subclasses that decide, for one EventParticipant, whether a game condition holds.
/// They read payloads attached to the participant, persisted player data, or the live board through
/// TurnManager. Plain requirements answer in TestRequirement, and several also override
/// ValidateRequirement to report whether their payload is attached. ReqNumeric subclasses return a
/// value from GetNumericArgument and set a_valid false when it cannot be read. This first one
/// returns true once any companion's CurrentLevel reaches m_level: with m_level 5 and levels 3 and
/// 6 it returns true at the second companion. It returns false when data is not loaded or there are
/// no companions.
/// </summary>
public class AnyCompanionLevelRequirement : Requirement
{
	public int m_level;
	public override bool TestRequirement(EventParticipant a_participant)
	{
		if (PersistManager.Instance() == null)
		{
			return false;
		}

		if (!PersistManager.Instance().IsLoaded)
		{
			return false;
		}

		PersistManager.PlayerData playerData = PersistManager.Instance().GetPlayerData();
		if (playerData == null)
		{
			return false;
		}

		System.Collections.ObjectModel.ReadOnlyCollection<PersistManager.Companion > companions = playerData.Companions;
		if (companions == null || companions.Count == 0)
		{
			return false;
		}

		bool failed = false;
		for (int i = 0; ( i < companions.Count && !failed ); i++)
		{
			if (companions[i].CurrentLevel >= m_level)
			{
				failed = true;
			}
		}

		return failed;
	}
}


public class AttributeRequirement : ReqNumeric
{
	public AttributeType m_eAttribute;
	public bool m_bIncludeBuffs = true;

	//returns the value of the attribute on the player
	protected override float GetNumericArgument(EventParticipant a_participant, ref bool a_valid)
	{
		// Reads the attribute from the Character on the participant's UserData user, including
		// buffs unless m_bIncludeBuffs is false. If anything is missing, a_valid is set false and
		// 0 is returned.
		UserData pPlayerData = a_participant.GetDataByType<UserData>();
		if(pPlayerData != null && pPlayerData.m_pUser != null)
		{
			Character pPlayer = pPlayerData.m_pUser.GetComponent<Character>();
			if(pPlayer != null)
			{
				a_valid = true;	//valid
				return pPlayer.GetAttribute(m_eAttribute, m_bIncludeBuffs);
			}
		}

		a_valid = false;
		return 0;
	}
}


public class BoardBombCountRequirement : Requirement
{
	public int m_count = 1;
	/// <summary>
	/// NoTier counts bombs of every color; any other value counts only bombs of that TileColor.
	/// </summary>
	TileAlignment m_tileColor;

	public override bool TestRequirement(EventParticipant a_participant)
	{
		if (TurnManager.sm_Instance == null)
		{
			return false;
		}

		BoardBehavior akBoardBehavior = TurnManager.sm_Instance.BoardBehaviorScript;
		if (akBoardBehavior == null)
		{
			return false;
		}

		int bombCount = 0;
		for (int i = 0; i < akBoardBehavior.BoardObjects.Length; ++i)
		{
			if (akBoardBehavior.BoardObjects[i].IsBomb == true)
			{
				if (m_tileColor == TileAlignment.NoTier)
				{
					bombCount++;
				}
				else
				{
					if (m_tileColor == akBoardBehavior.BoardObjects[i].TileColor)
					{
						bombCount++;
					}
				}
			}
		}

		// True while fewer than m_count bombs are on the board. With m_count 1 it holds only when
		// there are none.
		return bombCount < m_count;
	}
}


public class BoardRunestoneCountRequirement : Requirement
{
	public int m_count = 1;
	[TemplateIDField(typeof(UnityEngine.GameObject), "Runestone prefab", "Runestone prefab.")]
	public int m_runestoneTID = 0;

	public override bool TestRequirement(EventParticipant a_participant)
	{
		if (TurnManager.sm_Instance == null)
		{
			return false;
		}

		// A runestone template ID of 0 always fails.
		if (m_runestoneTID == 0)
		{
			return false;
		}

		BoardBehavior akBoardBehavior = TurnManager.sm_Instance.BoardBehaviorScript;
		if (akBoardBehavior == null)
		{
			return false;
		}

		int runestoneCount = 0;
		for (int i = 0; i < akBoardBehavior.BoardObjects.Length; ++i)
		{
			if (akBoardBehavior.BoardObjects[i].IsRunestone == true)
			{
				TemplateID runestoneTemplateID = akBoardBehavior.BoardObjects[i].GetComponent<TemplateID>();
				if (runestoneTemplateID != null)
				{
					// Only runestones whose TemplateID component matches are counted; one without
					// the component is skipped.
					if ((int)runestoneTemplateID == m_runestoneTID)
					{
						runestoneCount++;
					}
				}
			}
		}

		// Same rule as the bomb count: true only while the matching runestones number fewer than
		// m_count.
		return runestoneCount < m_count;
	}
}


public class BuffRequirement : Requirement
{
	[TemplateIDField(typeof(UnityEngine.GameObject), "buff prefab", "buff prefab.")]
	public int m_BuffTID = 0;
	public bool m_bFailOnPresent = false;

	public override bool ValidateRequirement(EventParticipant a_participant)
	{
		// TestRequirement uses GetRequiredDataByType, so this check reports up front whether the
		// UserData it needs is attached.
		bool valid = a_participant.GetDataByType<UserData>() != null;

		if (!valid)
			Platform.Logging.Logger.LogError("BuffRequirement", "unable to validate requirement. no userdata");

		return valid;
	}


	public override bool TestRequirement(EventParticipant a_participant)
	{
		UserData pPlayerData = a_participant.GetRequiredDataByType<UserData>();
		if (pPlayerData.m_pUser == null)
		{
			Platform.Logging.Logger.LogError("BuffRequirement", "m_pUser is null. failing requirement");
			return false;
		}

		Character pPlayer = pPlayerData.m_pUser.GetComponent<Character>();
		if (pPlayer == null)
		{
			Platform.Logging.Logger.LogError("BuffRequirement", "m_pUser is not a character failing requirement. name = " + pPlayerData.m_pUser.name);
			return false;
		}

		//look through buffs for this one
		foreach (Buff.Instance buff in pPlayer.m_Buffs)
		{
			if (buff == null || buff.m_pBuff == null)
				continue;

			TemplateID buffTID = buff.m_pBuff.GetComponent<TemplateID>();
			// Buffs are matched by the TemplateID of the buff prefab, and the first match in
			// either list decides the result.
			if ((int)buffTID == m_BuffTID)
			{
				return !m_bFailOnPresent;	//good to go (if fail on present then we should fail)
			}
		}

		//look through debuffs for this one
		foreach (Buff.Instance buff in pPlayer.m_Debuffs)
		{
			if (buff == null || buff.m_pBuff == null)
				continue;

			TemplateID buffTID = buff.m_pBuff.GetComponent<TemplateID>();
			if ((int)buffTID == m_BuffTID)
			{
				return !m_bFailOnPresent;	//good to go (if fail on present then we should fail)
			}
		}

		// Outcome table: present returns !m_bFailOnPresent and absent returns m_bFailOnPresent, so
		// with the default false the buff must be present.
		return m_bFailOnPresent;	//on fail we passed, on pass we failed
	}
}


public class CompleteAnyEncounterRequirement : Requirement
{
	public override bool ValidateRequirement(EventParticipant a_participant)
	{
		// Only checks that MapGameObjectData is attached; TestRequirement adds the template ID
		// checks.
		bool valid = a_participant.GetDataByType<MapGameObjectData>() != null;

		return valid;
	}


	public override bool TestRequirement(EventParticipant a_participant)
	{
		MapGameObjectData mapGameObjectData = a_participant.GetDataByType<MapGameObjectData>();
		if (mapGameObjectData == null)
		{
			Platform.Logging.Logger.LogError("CompleteAnyEncounterReq", "mapGameObjectData is null.");
			return false;
		}

		if (mapGameObjectData.m_mapTemplateId == 0)
		{
			Platform.Logging.Logger.LogError("CompleteAnyEncounterReq", "mapTemplateID is null.");
			return false;
		}

		//Exclude VS encounters
		if (mapGameObjectData.m_mapTemplateId == 2059457219
			|| mapGameObjectData.m_mapTemplateId == 1039695028
			|| mapGameObjectData.m_mapTemplateId == 70234328)
			return false;

		// Any other nonzero map template ID passes.
		return true;
	}

	public static CompleteAnyEncounterRequirement FindRequirement(RequirementList a_pList)
	{
		// Returns the first requirement in the list of this type or a subclass, or null when there
		// is none.
		foreach (Requirement pReq in a_pList.m_requirements)
		{
			if (pReq is CompleteAnyEncounterRequirement)
			{
				return (CompleteAnyEncounterRequirement)pReq;
			}
		}

		return null;
	}
}


public class CompleteEncounterRequirement : Requirement
{
	[UnityEngine.SerializeField]
	[TemplateIDField(typeof(UnityEngine.GameObject), "EncounterMap Prefab", "base Prefab.")]
	int m_encounterMapTemplateID;

	public void OnPostLoad()
	{
		if (m_encounterMapTemplateID == 0)
		{
		}
	}

	public override bool ValidateRequirement(EventParticipant a_participant)
	{
		bool valid = a_participant.GetDataByType<MapGameObjectData>() != null;

		return valid;
	}

	public override bool TestRequirement(EventParticipant a_participant)
	{
		if (m_encounterMapTemplateID == 0)
		{
			Platform.Logging.Logger.LogError("CompleteEncounterReq", "TemplateID is set to an invalid number, 0, on CompleteEncounterRequirement, failing requirement.");
			return false;
		}

		MapGameObjectData mapGameObjectData = a_participant.GetDataByType<MapGameObjectData>();
		if (mapGameObjectData == null)
		{
			Platform.Logging.Logger.LogError("CompleteEncounterReq", "mapGameObjectData is null.");
			return false;
		}

		if (mapGameObjectData.m_mapTemplateId == 0)
		{
			Platform.Logging.Logger.LogError("CompleteEncounterReq", "mapTemplateID is null.");
			return false;
		}

		// Passes only for the exact encounter map configured in m_encounterMapTemplateID.
		if (mapGameObjectData.m_mapTemplateId != m_encounterMapTemplateID)
			return false;

		return true;
	}

	public static CompleteEncounterRequirement FindRequirement(RequirementList a_pList)
	{
		// Same lookup as the other FindRequirement, for this type: first match or null.
		foreach (Requirement pReq in a_pList.m_requirements)
		{
			if (pReq is CompleteEncounterRequirement)
			{
				return (CompleteEncounterRequirement)pReq;
			}
		}

		return null;
	}
}


public class CompletedEncounterMapRequirement : Requirement
{
   public int m_encounterMapID = 0;

   public override bool TestRequirement(EventParticipant a_participant)
   {
		if (PersistManager.Instance() == null || PersistManager.Instance().GetPlayerData() == null)
      {
         return false;
      }

      // Delegates to the player data's completion record, with no participant data involved.
      return PersistManager.Instance().GetPlayerData().HasCompletedEncounter(m_encounterMapID);
   }
}


//do those last zone complete for dailymissions
public class DailyMissionLastZoneCompleteRequirement : ReqNumericT<int>
{
	[UnityEngine.HideInInspector]
	public bool m_bPercent = false;

	protected override int GetNumericArgument(EventParticipant a_participant, ref bool a_valid)
	{
		// While a TurnManager instance exists the value is reported invalid, so the last-zone ID
		// is read only when no TurnManager instance exists.
		if (TurnManager.sm_Instance != null)
		{
			a_valid = false;
			return -1;
		}

		if (PersistManager.Instance() == null || PersistManager.Instance().GetPlayerData() == null)
		{
			a_valid = false;
			return -1;
		}

		a_valid = true;
		// Returns the persisted last daily mission zone ID. -1 is returned only alongside a_valid
		// false.
		return PersistManager.Instance().GetPlayerData().m_DailyMissionLastZoneId;
	}
}


public class DamageRequirement : ReqNumeric
{
	public bool m_bPercent = true;

	protected override float GetNumericArgument(EventParticipant a_participant, ref bool a_valid)
	{
		UserData pPlayerData = a_participant.GetDataByType<UserData>();
		if (pPlayerData != null && pPlayerData.m_pUser != null)
		{
			Character pPlayer = pPlayerData.m_pUser.GetComponent<Character>();
			// A dead or missing character makes the value invalid rather than reporting full
			// damage.
			if (pPlayer != null && pPlayer.IsAlive() == true)
			{
				a_valid = true;
				if (m_bPercent == true)
				{
               // Percent of max health lost, using max health with buffs: max 200 and current 150
               // gives (50 / 200) * 100 = 25.
               return ((pPlayer.GetAttribute(AttributeType.HEALTH, true) - pPlayer.CurrentHealth) / pPlayer.GetAttribute(AttributeType.HEALTH, true)) * 100.0f;
				}
				else
				{
					return pPlayer.GetAttribute(AttributeType.HEALTH, true) - pPlayer.CurrentHealth;
				}
			}
		}

		a_valid = false;
		return 0;
	}
}


public class DestroyCompanionRequirement : Requirement
{
	public CharacterType m_destroyType = CharacterType.INVALID;

	public override bool ValidateRequirement(EventParticipant a_participant)
	{
		// Reports whether the CompanionDestroyedData payload is attached.
		return a_participant.GetDataByType<CompanionDestroyedData>() != null;
	}

	public override bool TestRequirement(EventParticipant a_participant)
	{
		CompanionDestroyedData companionDestroyData = a_participant.GetDataByType<CompanionDestroyedData>();
		if (companionDestroyData == null)
		{
			Platform.Logging.Logger.LogError("DestroyCompanionRequirement", "companionDestroyData is null.");
			return false;
		}

		// INVALID, the default, matches a destroyed companion of any type.
		if ( (m_destroyType != CharacterType.INVALID) && (m_destroyType != companionDestroyData.m_typeDestroyed) )
		{
			return false;
		}

		return true;
	}
}


public class DifficultyRequirement : ReqNumericT<DifficultyLevel>
{
	public bool m_bPercent = true;

	protected override DifficultyLevel GetNumericArgument(EventParticipant a_participant, ref bool a_valid)
	{
		// Reads the global difficulty level. A missing GlobalRules instance reports INVALID with
		// a_valid false.
		if (GlobalRules.Instance() == null)
      {
         a_valid = false;
         return DifficultyLevel.INVALID;
      }

      a_valid = true;
		return GlobalRules.Instance().m_eDifficultyLevel;
	}
}
