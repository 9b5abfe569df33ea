/// <summary>
/// The player's space cat. Its snack preference is the player's, its animator controllers follow the
/// body the player chose, and its abilities are upgraded by option ID.
/// </summary>
public class HeroCharacter : Character
{
	/// <summary>
	/// The male body; any other body is female.
	/// </summary>
	public const int MALE_BODY_TID = 606025944;

	/// <summary>
	/// Upgrades the enabled option with a_nOptionID while its level is below the global cap and its
	/// level plus one below the hero's level, like a companion's. On success the ref receives the
	/// option.
	/// </summary>
	public bool UpgradeAbility(int a_nOptionID, ref ActionOption a_refOutUpdatedAction)
	{
		foreach (ActionOption option in m_ActionOptions)
		{
			if (!option.m_bEnabled || option.m_nOptionID != a_nOptionID)
			{
				continue;
			}
			if (option.m_nAbilityLevel >= GlobalRules.Instance().m_nMaxAbilityUpgrade ||
			    m_pLevel == null || option.m_nAbilityLevel + 1 >= m_pLevel.LevelVal)
			{
				return false;
			}
			option.m_nAbilityLevel++;
			PlayAnimation(m_sLevelUpAnimation);
			a_refOutUpdatedAction = option;
			return true;
		}
		return false;
	}

	public override Snack.Category GetSnackCategory()
	{
		return PersistManager.Instance().GetPlayerData().m_snackPreference;
	}

	public override void SetUIControllerAnimator()
	{
		m_runtimeController = IsMaleBody() ? GlobalRules.Instance().m_spacecatUIController : GlobalRules.Instance().m_femaleSpacecatUIController;
		UpdateAnimator();
	}

	public override void SetBattleControllerAnimator()
	{
		m_runtimeController = IsMaleBody() ? GlobalRules.Instance().m_spacecatBattleController : GlobalRules.Instance().m_femaleSpacecatBattleController;
		UpdateAnimator();
	}

	private static bool IsMaleBody()
	{
		return PersistManager.Instance().GetPlayerData().m_bodyTID == MALE_BODY_TID;
	}
}
