/// <summary>
/// The player's space cat. Its snack preference, XP, level and abilities are the player's, its animator
/// controllers follow the body the player chose, and its abilities are upgraded by option ID.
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
			SaveProgress();
			PlayAnimation(m_sLevelUpAnimation);
			a_refOutUpdatedAction = option;
			return true;
		}
		return false;
	}

	/// <summary>
	/// The hero takes the player's saved XP and abilities as it starts, at full health.
	/// </summary>
	protected override void Start()
	{
		PersistManager.PlayerData data = PersistManager.Instance().GetPlayerData();
		if (data.m_heroAbilities.Count > 0)
		{
			SetAbilities(data.m_heroAbilities);
		}
		SetXP(data.m_nXP, true);
		LoadHealthShieldData();
		base.Start();
	}

	public override void SetXP(int a_nXP, bool a_callUpdateAppearance)
	{
		base.SetXP(a_nXP, a_callUpdateAppearance);
		SaveProgress();
	}

	public override bool AddXP(int a_nXP, bool a_suppressFloatText, FloatText.FloatTextAnchor a_floatTextAnchor,
	                           bool a_danceAfterCelebration = false)
	{
		bool levelChanged = base.AddXP(a_nXP, a_suppressFloatText, a_floatTextAnchor, a_danceAfterCelebration);
		SaveProgress();
		return levelChanged;
	}

	/// <summary>
	/// Keeps the hero's XP, level and enabled abilities in the player data.
	/// </summary>
	private void SaveProgress()
	{
		PersistManager.PlayerData data = PersistManager.Instance().GetPlayerData();
		data.m_nXP = m_nXP;
		if (m_pLevel != null)
		{
			data.m_nLevel = m_pLevel.LevelVal;
		}
		data.m_heroAbilities = m_ActionOptions.FindAll(a_option => a_option.m_bEnabled)
			.ConvertAll(a_option => new PersistManager.Ability(a_option.m_nOptionID, a_option.m_nAbilityLevel));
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
