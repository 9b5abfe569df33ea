using System.Collections;
using System.Collections.Generic;
using Platform.Logging;
using UnityEngine;

/// <summary>
/// The base of the hero, companions and enemies. Its level comes from its XP through its level table
/// and gives the base attributes; buffs add to them. Damage takes the shield before health as the
/// attack type says, and at zero health the character dies: the death animation plays, then
/// OnDeathEnd. Action points charge the character's abilities (its action options), buffs tick at
/// turn end, and floating texts show damage, healing and XP.
/// </summary>
public partial class Character : MonoBehaviour
{
	/// <summary>
	/// A cosmetic variant: the body shown for a rarity (INVALID fits all) from an evolution and level.
	/// </summary>
	[System.Serializable]
	public class Appearance
	{
		public int m_nApperanceID;
		public RarityTier m_eRarity = RarityTier.INVALID;
		public int m_nMinEvolution;
		public int m_nMinLevel;
		public GameObject m_pBody;
		public GameObject m_pUIBody;
	}

	private class TimedAttributeBuff
	{
		public AttributeType m_eType;
		public float m_fAmount;
		public int m_nTurnsLeft;
	}

	public Sprite m_Icon;
	public LocalizationText m_sDisplayName = new LocalizationText();
	public LocalizationText m_sDisplayDesc = new LocalizationText();
	public RarityTier m_eRarity;
	public CharacterType m_eType;
	public FactionType m_eFaction;

	[SerializeField]
	protected LevelTable m_LevelTable;
	[SerializeField]
	protected int m_nXP;
	[SerializeField]
	protected int m_nEvolutionLevel;
	/// <summary>
	/// XP earned in battle and not yet added.
	/// </summary>
	protected int m_nQueuedXP;
	[System.NonSerialized]
	public LevelTable.Level m_pLevel;
	protected LevelTable.Level m_pNextLevel;

	[SerializeField]
	protected int m_nApperanceID;
	public List<Appearance> m_Appearances = new List<Appearance>();
	[SerializeField]
	protected bool m_LoadBattleUIItemsOnStart;
	[SerializeField]
	protected bool m_UpdateAppearanceOnStart;
	[SerializeField]
	protected bool m_UseUIBody;
	public bool m_bSpawned;
	public string m_sSpawnedAnim;
	public bool m_bShouldShowTurnCounter = true;
	public List<GameObject> m_Indicators = new List<GameObject>();
	[SerializeField]
	protected bool m_bShowCombatText = true;

	public GameObject m_pBody;
	public Animator m_pAnimator;
	[SerializeField]
	protected RuntimeAnimatorController m_runtimeController;
	[SerializeField]
	protected string m_sIdleAnimation = "Idle";
	[SerializeField]
	protected string m_sHitAnimation = "Hit";
	[SerializeField]
	protected string m_sDeathAnimation = "Death";
	[SerializeField]
	protected string m_sLevelUpAnimation = "LevelUp";
	[SerializeField]
	protected string m_sDanceAnimation = "Dance";

	public List<ActionOption> m_ActionOptions = new List<ActionOption>();

	[System.NonSerialized]
	public List<Buff.Instance> m_Buffs = new List<Buff.Instance>();
	[System.NonSerialized]
	public List<Buff.Instance> m_Debuffs = new List<Buff.Instance>();
	[System.NonSerialized]
	public int m_nEnableCounterAttack;
	[System.NonSerialized]
	public int m_nEnableDoubleAttack;
	[System.NonSerialized]
	public float m_fHealingScale = 1.0f;
	[System.NonSerialized]
	public float m_fShieldScale = 1.0f;

	private Dictionary<AttributeType, float> m_AttributeBuffs = new Dictionary<AttributeType, float>();
	private List<TimedAttributeBuff> m_TimedAttributeBuffs = new List<TimedAttributeBuff>();
	private AttackType m_eReflectAttackType;
	private float m_fCurrentHealth;
	private float m_fCurrentShield;
	private int m_nActionPoints;
	private int m_nStealthFields;
	private bool m_bStunned;
	private bool m_bTurnCountersShown = true;
	private float m_fNextFloatTextTime;

	#region Properties
	public float CurrentHealth
	{
		get { return m_fCurrentHealth; }
		set { m_fCurrentHealth = value; }
	}

	public float CurrentShield
	{
		get { return m_fCurrentShield; }
		set { m_fCurrentShield = value; }
	}

	public float MaxHealth
	{
		get { return GetAttribute(AttributeType.HEALTH, true); }
	}

	public float MaxShield
	{
		get { return GetAttribute(AttributeType.SHIELD, true); }
	}

	public int CurrActionPoints
	{
		get { return m_nActionPoints; }
	}

	public int EvolutionLevel
	{
		get { return m_nEvolutionLevel; }
		set { m_nEvolutionLevel = value; }
	}

	public bool LoadBattleUIItemsOnStart
	{
		get { return m_LoadBattleUIItemsOnStart; }
		set { m_LoadBattleUIItemsOnStart = value; }
	}

	public bool ShowCombatText
	{
		get { return m_bShowCombatText; }
	}

	public bool IsCounterAttacking { get; set; }

	public bool IsForceAttacking { get; set; }
	#endregion

	#region Lifecycle
	/// <summary>
	/// Sets the level from the serialized XP and fills health and shield; spawning may then apply a
	/// saved record over them.
	/// </summary>
	private void Awake()
	{
		if (m_pBody == null)
		{
			m_pBody = gameObject;
		}
		if (m_pAnimator == null)
		{
			m_pAnimator = m_pBody.GetComponentInChildren<Animator>();
		}
		UpdateLevel(false);
		m_fCurrentHealth = MaxHealth;
		m_fCurrentShield = MaxShield;
	}

	protected virtual void Start()
	{
		if (m_UpdateAppearanceOnStart)
		{
			UpdateAppearance();
		}
		if (m_bSpawned && !string.IsNullOrEmpty(m_sSpawnedAnim))
		{
			PlayAnimation(m_sSpawnedAnim);
		}
		if (m_LoadBattleUIItemsOnStart)
		{
			LoadBattleUIItems();
		}
	}

	/// <summary>
	/// Full health and shield; subclasses restore saved values over these.
	/// </summary>
	public virtual void LoadHealthShieldData()
	{
		CurrentHealth = MaxHealth;
		CurrentShield = MaxShield;
	}
	#endregion

	#region Levels and XP
	public LevelTable GetLevelTable()
	{
		return m_LevelTable;
	}

	/// <summary>
	/// Looks the level up from XP, rarity and evolution; a difficulty other than INVALID adds its
	/// levels. A failed lookup keeps the old level.
	/// </summary>
	public virtual void UpdateLevel(bool a_callUpdateAppearance, DifficultyLevel a_diffLevel = DifficultyLevel.INVALID)
	{
		if (m_LevelTable == null)
		{
			return;
		}
		if (!m_LevelTable.GetLevel(ref m_pLevel, ref m_pNextLevel, m_nXP, m_eRarity, m_nEvolutionLevel, a_diffLevel))
		{
			Logger.LogWarning("Character", string.Format("Failed to get the level of {0} for {1} XP.", name, m_nXP));
			return;
		}
		if (a_callUpdateAppearance)
		{
			UpdateAppearance();
		}
	}

	private int CurrentLevelVal
	{
		get { return m_pLevel != null ? m_pLevel.LevelVal : 0; }
	}

	/// <summary>
	/// The appearance is updated only when a_callUpdateAppearance is set and the level changed.
	/// </summary>
	public virtual void SetXP(int a_nXP, bool a_callUpdateAppearance)
	{
		int oldLevel = CurrentLevelVal;
		m_nXP = a_nXP;
		UpdateLevel(false);
		if (a_callUpdateAppearance && CurrentLevelVal != oldLevel)
		{
			UpdateAppearance();
		}
	}

	/// <summary>
	/// Adds XP with an "Experience" text unless suppressed. On a new level the appearance updates,
	/// the level-up animation and text play and, if asked, the character dances once the animation
	/// is over. Returns whether the level changed.
	/// </summary>
	public virtual bool AddXP(int a_nXP, bool a_suppressFloatText, FloatText.FloatTextAnchor a_floatTextAnchor,
	                          bool a_danceAfterCelebration = false)
	{
		int oldLevel = CurrentLevelVal;
		m_nXP += a_nXP;
		UpdateLevel(false);
		if (!a_suppressFloatText)
		{
			CreateFloatText(FloatText.FloatTextType.Experience, a_nXP, a_floatTextAnchor, false);
		}
		if (CurrentLevelVal == oldLevel)
		{
			return false;
		}

		UpdateAppearance();
		float celebrationTime = 0.0f;
		if (m_pAnimator != null)
		{
			celebrationTime = GameObjectTools.PlayTrigger(m_pAnimator, m_sLevelUpAnimation, 0);
		}
		if (!a_suppressFloatText)
		{
			CreateFloatText(FloatText.FloatTextType.Level, CurrentLevelVal, a_floatTextAnchor, true);
		}
		if (a_danceAfterCelebration)
		{
			Invoke("OnDance", celebrationTime);
		}
		return true;
	}

	public void QueueXP(int a_nXP)
	{
		m_nQueuedXP += a_nXP;
	}

	public int QueuedXP
	{
		get { return m_nQueuedXP; }
	}

	public const int MAX_EVOLUTION_LEVEL = 4;

	/// <summary>
	/// Rejects a level outside 0..MAX_EVOLUTION_LEVEL; otherwise sets it and updates the level, whose
	/// cap depends on it.
	/// </summary>
	public virtual bool SetEvolutionLevel(int a_nLevel)
	{
		if (a_nLevel < 0 || a_nLevel > MAX_EVOLUTION_LEVEL)
		{
			return false;
		}
		m_nEvolutionLevel = a_nLevel;
		UpdateLevel(true);
		return true;
	}

	/// <summary>
	/// Evolves to the next evolution level; only a character at the top level of its cap can.
	/// </summary>
	public virtual bool EvolveCharacter()
	{
		if (m_pLevel == null || m_pNextLevel != null)
		{
			return false;
		}
		return SetEvolutionLevel(m_nEvolutionLevel + 1);
	}
	#endregion

	#region Appearance
	/// <summary>
	/// The appearance with a_nApperanceID if one is given (not 0) and found, otherwise the last one
	/// that fits the rarity, evolution and level; null if none fits.
	/// </summary>
	public Appearance GetAppearance(RarityTier a_eRarity, int a_nEvolution, int a_nLevel, int a_nApperanceID)
	{
		Appearance fitting = null;
		foreach (Appearance appearance in m_Appearances)
		{
			if (a_nApperanceID != 0 && appearance.m_nApperanceID == a_nApperanceID)
			{
				return appearance;
			}
			if ((appearance.m_eRarity == RarityTier.INVALID || appearance.m_eRarity == a_eRarity) &&
			    appearance.m_nMinEvolution <= a_nEvolution && appearance.m_nMinLevel <= a_nLevel)
			{
				fitting = appearance;
			}
		}
		return fitting;
	}

	/// <summary>
	/// Shows the body of the current appearance (its UI body when m_UseUIBody) and hides the others;
	/// the body's Animator becomes the character's.
	/// </summary>
	protected void UpdateAppearance()
	{
		Appearance current = GetAppearance(m_eRarity, m_nEvolutionLevel, CurrentLevelVal, m_nApperanceID);
		if (current == null)
		{
			return;
		}
		m_nApperanceID = current.m_nApperanceID;
		GameObject body = (m_UseUIBody && current.m_pUIBody != null) ? current.m_pUIBody : current.m_pBody;
		foreach (Appearance appearance in m_Appearances)
		{
			foreach (GameObject other in new GameObject[] { appearance.m_pBody, appearance.m_pUIBody })
			{
				if (other != null)
				{
					other.SetActive(other == body);
				}
			}
		}
		if (body != null)
		{
			m_pBody = body;
			m_pAnimator = body.GetComponentInChildren<Animator>();
			UpdateAnimator();
		}
	}
	#endregion

	#region Attributes
	/// <summary>
	/// The level's base attribute times GetAttributeModifier, plus the buffs unless a_bIncludeBuffs
	/// is false.
	/// </summary>
	public float GetAttribute(AttributeType a_eType, bool a_bIncludeBuffs = true)
	{
		float value = 0.0f;
		if (m_pLevel != null && m_pLevel.m_Attributes != null)
		{
			value = m_pLevel.m_Attributes.GetAttribute(a_eType) * GetAttributeModifier(a_eType);
		}
		float buff;
		if (a_bIncludeBuffs && m_AttributeBuffs.TryGetValue(a_eType, out buff))
		{
			value += buff;
		}
		return value;
	}

	/// <summary>
	/// Scales a base attribute; 1 unless a subclass scales it.
	/// </summary>
	protected virtual float GetAttributeModifier(AttributeType a_eType)
	{
		return 1.0f;
	}

	/// <summary>
	/// Adds a_fAmount to the attribute; with a_nRemoveInTurns above 0 it is taken off again after that
	/// many DecrementBuffs.
	/// </summary>
	public void BuffAttribute(AttributeType a_eType, float a_fAmount, int a_nRemoveInTurns = 0)
	{
		float current;
		m_AttributeBuffs.TryGetValue(a_eType, out current);
		m_AttributeBuffs[a_eType] = current + a_fAmount;
		if (a_nRemoveInTurns > 0)
		{
			TimedAttributeBuff timed = new TimedAttributeBuff();
			timed.m_eType = a_eType;
			timed.m_fAmount = a_fAmount;
			timed.m_nTurnsLeft = a_nRemoveInTurns;
			m_TimedAttributeBuffs.Add(timed);
		}
	}

	public void SetReflectAttackType(AttackType a_eType)
	{
		m_eReflectAttackType = a_eType;
	}

	public AttackType GetReflectAttackType()
	{
		return m_eReflectAttackType;
	}

	/// <summary>
	/// Misses unless a roll falls under this character's accuracy less the target's dodge; a hit is
	/// critical when a second roll falls under the crit chance. A miss shows "Miss" on the target.
	/// </summary>
	public AttackResult RollAttack(Character a_target, bool a_bFloatText, FloatText.FloatTextAnchor a_eAnchor)
	{
		if (Random.value >= GetAttribute(AttributeType.ACCURACY) - a_target.GetAttribute(AttributeType.DODGE))
		{
			if (a_bFloatText)
			{
				a_target.CreateFloatText(FloatText.FloatTextType.Miss, 0, a_eAnchor, false);
			}
			return AttackResult.MISS;
		}
		return Random.value < GetAttribute(AttributeType.CRIT) ? AttackResult.CRIT : AttackResult.HIT;
	}
	#endregion

	#region Health, shield and death
	public bool IsAlive()
	{
		return m_fCurrentHealth > 0.0f;
	}

	/// <summary>
	/// Deals damage scaled by the attack result (and, when a_bApplyAbsorb, cut by the ABSORB attribute
	/// of the attack type): ENERGY empties the shield first and the rest hits health, SHIELD only hits
	/// the shield and PHYSICAL only health. Shows the damage, plays the hit animation or dies, and
	/// returns the damage taken.
	/// </summary>
	public float TakeDamage(float a_fDamage, AttackType a_eType, GameObject a_attacker, AttackResult a_eResult,
	                        Sprite a_icon = null, string a_prependText = null, bool a_bPlayHitAnimation = true,
	                        bool a_bSuppressFloatText = false, bool a_bApplyAbsorb = false)
	{
		if (!IsAlive())
		{
			return 0.0f;
		}
		float damage = a_fDamage * CharacterHelper.GetHitModifier(a_eResult);
		if (a_bApplyAbsorb)
		{
			AttributeType absorb = a_eType == AttackType.ENERGY ? AttributeType.ABSORB_ENERGY :
			                       a_eType == AttackType.PHYSICAL ? AttributeType.ABSORB_PHYSICAL : AttributeType.ABSORB_SHIELD;
			damage *= Mathf.Clamp01(1.0f - GetAttribute(absorb));
		}
		if (damage <= 0.0f)
		{
			return 0.0f;
		}

		float shieldDamage = 0.0f;
		if (a_eType != AttackType.PHYSICAL)
		{
			shieldDamage = Mathf.Min(damage, m_fCurrentShield);
			m_fCurrentShield -= shieldDamage;
		}
		float healthDamage = 0.0f;
		if (a_eType != AttackType.SHIELD)
		{
			healthDamage = Mathf.Min(damage - shieldDamage, m_fCurrentHealth);
			m_fCurrentHealth -= healthDamage;
		}
		UpdateStatusBar();
		EventParticipant participant = new EventParticipant();
		participant.AddData(new UserData(gameObject));
		EventManager.NotifyEventAll(Events.EVENT_TAKE_DAMAGE, participant);

		if (!a_bSuppressFloatText)
		{
			ShowAmount(a_eResult == AttackResult.CRIT ? FloatText.FloatTextType.Critical : FloatText.FloatTextType.Damage,
			           shieldDamage + healthDamage, FloatText.FloatTextAnchor.UpperCenter, a_eResult == AttackResult.CRIT,
			           a_icon, a_prependText);
		}
		if (!IsAlive())
		{
			OnDie();
		}
		else if (a_bPlayHitAnimation)
		{
			PlayAnimation(m_sHitAnimation);
		}
		return shieldDamage + healthDamage;
	}

	/// <summary>
	/// Heals by a_fHealth times the healing scale, up to full health. Healing a dead character
	/// revives it.
	/// </summary>
	public virtual void HealDamage(float a_fHealth, bool a_bFloatText = true, Sprite a_icon = null, string a_prependText = null)
	{
		float amount = Mathf.Min(a_fHealth * m_fHealingScale, MaxHealth - m_fCurrentHealth);
		if (amount <= 0.0f)
		{
			return;
		}
		bool revived = !IsAlive();
		m_fCurrentHealth += amount;
		UpdateStatusBar();
		if (revived)
		{
			PlayIdle();
		}
		if (a_bFloatText)
		{
			ShowAmount(FloatText.FloatTextType.Health, amount, FloatText.FloatTextAnchor.UpperCenter, false, a_icon, a_prependText);
		}
	}

	/// <summary>
	/// Restores the shield by a_fShield times the shield scale, up to full; a dead character's only
	/// when a_bAllowDead.
	/// </summary>
	public void RegenShield(float a_fShield, bool a_bFloatText, Sprite a_icon = null, string a_prependText = null,
	                        bool a_bAllowDead = false)
	{
		if (!IsAlive() && !a_bAllowDead)
		{
			return;
		}
		float amount = Mathf.Min(a_fShield * m_fShieldScale, MaxShield - m_fCurrentShield);
		if (amount <= 0.0f)
		{
			return;
		}
		m_fCurrentShield += amount;
		UpdateStatusBar();
		if (a_bFloatText)
		{
			ShowAmount(FloatText.FloatTextType.Shield, amount, FloatText.FloatTextAnchor.UpperCenter, false, a_icon, a_prependText);
		}
	}

	/// <summary>
	/// Full shield and health, reviving a dead character; goes through HealDamage so subclasses see
	/// the heal.
	/// </summary>
	public void HealMeFull()
	{
		CurrentShield = MaxShield;
		HealDamage(MaxHealth, false);
		CurrentHealth = MaxHealth;
		UpdateStatusBar();
	}

	/// <summary>
	/// Kills the character; a_awardXP says whether its death rewards XP.
	/// </summary>
	public void CommitSuicide(bool a_awardXP, bool a_bPlayDeathAnimation)
	{
		if (!IsAlive())
		{
			return;
		}
		SetExperienceWillBeRewarded(a_awardXP);
		CurrentShield = 0.0f;
		OnDie(a_bPlayDeathAnimation);
	}

	/// <summary>
	/// Only enemies reward XP on death, so only they keep this.
	/// </summary>
	protected virtual void SetExperienceWillBeRewarded(bool a_awardXPOnDeath)
	{
	}

	/// <summary>
	/// Zeroes health and plays the death animation; OnDeathEnd follows when it is over, unless the
	/// character was revived meanwhile.
	/// </summary>
	public void OnDie(bool a_bPlayAnimation = true)
	{
		m_fCurrentHealth = 0.0f;
		float deathTime = 0.0f;
		if (a_bPlayAnimation && m_pAnimator != null)
		{
			deathTime = GameObjectTools.PlayTrigger(m_pAnimator, m_sDeathAnimation, 0);
		}
		if (deathTime > 0.0f && gameObject.activeInHierarchy)
		{
			StartCoroutine(DeathEndCR(deathTime));
		}
		else
		{
			OnDeathEnd(this);
		}
	}

	private IEnumerator DeathEndCR(float a_fDelay)
	{
		yield return new WaitForSeconds(a_fDelay);
		if (!IsAlive())
		{
			OnDeathEnd(this);
		}
	}

	/// <summary>
	/// The end of a_character's death (this character): its buffs and debuffs end.
	/// </summary>
	public virtual void OnDeathEnd(Character a_character)
	{
		foreach (Buff.Instance instance in AllBuffs())
		{
			RemoveBuffInstance(instance, true);
		}
	}
	#endregion

	#region Turns and actions
	public virtual void OnTurnBegin()
	{
		m_bStunned = false;
	}

	public virtual void OnTurnEnd()
	{
		if (IsAlive())
		{
			UpdateBuffs();
			DecrementBuffs();
		}
	}

	/// <summary>
	/// A stunned character loses its action points and cannot counter attack until its next turn.
	/// </summary>
	public virtual void OnStunned()
	{
		m_bStunned = true;
		ResetActionPoints();
	}

	public bool IsStunned()
	{
		return m_bStunned;
	}

	/// <summary>
	/// Dead characters gain none; points never drop below 0. Returns whether points changed.
	/// </summary>
	public virtual bool AddActionPoints(int a_fAmount)
	{
		if (!IsAlive() || a_fAmount == 0)
		{
			return false;
		}
		SetActionPoints(m_nActionPoints + a_fAmount);
		return true;
	}

	public void SetActionPoints(int a_nAmount)
	{
		m_nActionPoints = Mathf.Max(0, a_nAmount);
	}

	public virtual void ResetActionPoints()
	{
		SetActionPoints(0);
	}

	public void EnableTurnCounters(bool a_bEnable)
	{
		m_bTurnCountersShown = a_bEnable;
	}

	public bool TurnCountersAreShown()
	{
		return m_bTurnCountersShown;
	}

	/// <summary>
	/// Called when the shown ability can be used.
	/// </summary>
	protected virtual void AbilityReady()
	{
	}

	/// <summary>
	/// The first enabled option in the slot, or null.
	/// </summary>
	public ActionOption GetActionOption(AbilitySlot a_eSlot)
	{
		foreach (ActionOption option in m_ActionOptions)
		{
			if (option.m_bEnabled && option.m_eAbilitySlot == a_eSlot)
			{
				return option;
			}
		}
		return null;
	}

	/// <summary>
	/// Counts every option's cooldown down by one turn.
	/// </summary>
	public void CooldownActions()
	{
		foreach (ActionOption option in m_ActionOptions)
		{
			if (option.m_nCooldown > 0)
			{
				option.m_nCooldown--;
			}
		}
	}

	/// <summary>
	/// A random enabled option that is not cooling down, or null.
	/// </summary>
	public ActionOption PickAction()
	{
		List<ActionOption> ready = m_ActionOptions.FindAll(a_option => a_option.m_bEnabled && a_option.m_nCooldown <= 0);
		return ready.Count == 0 ? null : ready[Random.Range(0, ready.Count)];
	}

	/// <summary>
	/// Picks one option for each slot, at random: a rare one with a_fRareAbilityChance (0 to 1) when
	/// the slot has one, otherwise a common one.
	/// </summary>
	public List<PersistManager.Ability> PickAbilities(float a_fRareAbilityChance)
	{
		List<PersistManager.Ability> abilities = new List<PersistManager.Ability>();
		List<AbilitySlot> slots = new List<AbilitySlot>();
		foreach (ActionOption option in m_ActionOptions)
		{
			if (slots.Contains(option.m_eAbilitySlot))
			{
				continue;
			}
			slots.Add(option.m_eAbilitySlot);
			List<ActionOption> common = m_ActionOptions.FindAll(a_other => a_other.m_eAbilitySlot == option.m_eAbilitySlot && !a_other.m_bRare);
			List<ActionOption> rare = m_ActionOptions.FindAll(a_other => a_other.m_eAbilitySlot == option.m_eAbilitySlot && a_other.m_bRare);
			List<ActionOption> pool = (rare.Count > 0 && (common.Count == 0 || Random.value < a_fRareAbilityChance)) ? rare : common;
			ActionOption picked = pool[Random.Range(0, pool.Count)];
			abilities.Add(new PersistManager.Ability(picked.m_nOptionID, picked.m_nAbilityLevel));
		}
		return abilities;
	}

	/// <summary>
	/// Enables exactly the options in a_abilities, at their saved levels.
	/// </summary>
	public void SetAbilities(List<PersistManager.Ability> a_abilities)
	{
		foreach (ActionOption option in m_ActionOptions)
		{
			PersistManager.Ability saved = a_abilities.Find(a_ability => a_ability.m_nOptionID == option.m_nOptionID);
			option.m_bEnabled = saved != null;
			if (saved != null)
			{
				option.m_nAbilityLevel = saved.m_nAbilityLevel;
			}
		}
	}
	#endregion

	#region Buffs
	/// <summary>
	/// Adds a new buff instance to m_Buffs or m_Debuffs and applies it. If the buff is already on the
	/// character, EXTEND adds the duration to it instead and REPLACE takes the old one off first.
	/// </summary>
	public void AddBuffInstance(Buff.Instance a_instance)
	{
		Buff.Instance existing = a_instance.m_pBuff.FindInstance(this);
		if (existing != null && a_instance.m_pBuff.m_eStack == Buff.StackType.EXTEND)
		{
			existing.Duration += a_instance.Duration;
			return;
		}
		if (existing != null && a_instance.m_pBuff.m_eStack == Buff.StackType.REPLACE)
		{
			RemoveBuffInstance(existing, true);
		}
		(a_instance.m_pBuff.IsDebuff() ? m_Debuffs : m_Buffs).Add(a_instance);
		a_instance.m_pBuff.ApplyBuff(a_instance);
		UpdateStatusEffects();
	}

	/// <summary>
	/// Takes the instance off and reverts it; false if it was not on this character.
	/// </summary>
	public bool RemoveBuffInstance(Buff.Instance a_instance, bool a_forceOff)
	{
		if (!m_Buffs.Remove(a_instance) && !m_Debuffs.Remove(a_instance))
		{
			return false;
		}
		a_instance.m_pBuff.RevertBuff(a_instance, a_forceOff);
		UpdateStatusEffects();
		return true;
	}

	/// <summary>
	/// Takes off the first instance of the buff on a_buffPrefab.
	/// </summary>
	public bool RemoveBuff(GameObject a_buffPrefab, bool a_forceOff)
	{
		Buff buff = a_buffPrefab != null ? a_buffPrefab.GetComponent<Buff>() : null;
		return buff != null && buff.RemoveBuff(this, a_forceOff);
	}

	private List<Buff.Instance> AllBuffs()
	{
		List<Buff.Instance> all = new List<Buff.Instance>(m_Buffs);
		all.AddRange(m_Debuffs);
		return all;
	}

	/// <summary>
	/// Runs each buff's turn effect.
	/// </summary>
	public void UpdateBuffs()
	{
		foreach (Buff.Instance instance in AllBuffs())
		{
			if (m_Buffs.Contains(instance) || m_Debuffs.Contains(instance))
			{
				instance.UpdateBuff();
			}
		}
	}

	/// <summary>
	/// Counts a turn off every buff, which ends those that run out, and off the timed attribute buffs.
	/// </summary>
	public void DecrementBuffs()
	{
		foreach (Buff.Instance instance in AllBuffs())
		{
			if (m_Buffs.Contains(instance) || m_Debuffs.Contains(instance))
			{
				instance.DecrementDuration();
			}
		}
		for (int i = m_TimedAttributeBuffs.Count - 1; i >= 0; --i)
		{
			TimedAttributeBuff timed = m_TimedAttributeBuffs[i];
			if (--timed.m_nTurnsLeft <= 0)
			{
				m_TimedAttributeBuffs.RemoveAt(i);
				BuffAttribute(timed.m_eType, -timed.m_fAmount);
			}
		}
	}

	public void IncrementStealthField()
	{
		m_nStealthFields++;
		UpdateStealthAlpha();
	}

	public void DecrementStealthField()
	{
		m_nStealthFields = Mathf.Max(0, m_nStealthFields - 1);
		UpdateStealthAlpha();
	}

	/// <summary>
	/// Hidden while any stealth field is on.
	/// </summary>
	public bool IsHidden()
	{
		return m_nStealthFields > 0;
	}

	private void UpdateStealthAlpha()
	{
		float alpha = IsHidden() ? GlobalRules.Instance().m_fStealthAlpha : 1.0f;
		foreach (SpriteRenderer sprite in GetComponentsInChildren<SpriteRenderer>())
		{
			Color color = sprite.color;
			color.a = alpha;
			sprite.color = color;
		}
	}
	#endregion

	#region Animation and display
	/// <summary>
	/// Sets the trigger a_sTrigger, followed by a_nVariant when above 0 and then a_sSuffix.
	/// </summary>
	public void PlayAnimation(string a_sTrigger, string a_sSuffix = null, int a_nVariant = 0)
	{
		if (m_pAnimator != null && !string.IsNullOrEmpty(a_sTrigger))
		{
			m_pAnimator.SetTrigger(a_sTrigger + (a_nVariant > 0 ? a_nVariant.ToString() : "") + a_sSuffix);
		}
	}

	public void PlayIdle()
	{
		PlayAnimation(m_sIdleAnimation);
	}

	public virtual void OnDance()
	{
		PlayAnimation(m_sDanceAnimation);
	}

	public void SetAnimatorEnabled(bool a_bEnabled)
	{
		if (m_pAnimator != null)
		{
			m_pAnimator.enabled = a_bEnabled;
		}
	}

	public virtual void SetUIControllerAnimator()
	{
		UpdateAnimator();
	}

	public virtual void SetBattleControllerAnimator()
	{
		UpdateAnimator();
	}

	/// <summary>
	/// Gives the Animator the character's controller.
	/// </summary>
	protected virtual void UpdateAnimator()
	{
		if (m_pAnimator != null && m_runtimeController != null)
		{
			m_pAnimator.runtimeAnimatorController = m_runtimeController;
		}
	}

	public void ShowIndicators(bool a_bShow)
	{
		foreach (GameObject indicator in m_Indicators)
		{
			if (indicator != null)
			{
				indicator.SetActive(a_bShow);
			}
		}
	}

	public void SetPhysicsColliderEnabled(bool a_bEnabled)
	{
		foreach (Collider2D physicsCollider in GetComponentsInChildren<Collider2D>(true))
		{
			physicsCollider.enabled = a_bEnabled;
		}
	}

	public virtual bool IsEnemy()
	{
		return m_eFaction == FactionType.ENEMY;
	}

	public virtual bool CanInspect()
	{
		return false;
	}

	public virtual Snack.Category GetSnackCategory()
	{
		return Snack.Category.NONE;
	}

	/// <summary>
	/// A floating text of a_nAmount (left out when 0) and the type's label, in the type's colour.
	/// </summary>
	public void CreateFloatText(FloatText.FloatTextType a_eType, int a_nAmount, FloatText.FloatTextAnchor a_eAnchor, bool a_bLarge)
	{
		ShowAmount(a_eType, a_nAmount, a_eAnchor, a_bLarge, null, null);
	}

	/// <summary>
	/// Shows a floating text at the anchor; it waits until TimeBetweenFloatingTexts after this
	/// character's last text unless a_bImmediate.
	/// </summary>
	public void CreateFloatText(FloatText.FloatTextType a_eType, string a_sText, Color a_color, FloatText.FloatTextAnchor a_eAnchor,
	                            bool a_bLarge, Sprite a_icon, bool a_bImmediate)
	{
		float delay = a_bImmediate ? 0.0f : Mathf.Max(0.0f, m_fNextFloatTextTime - Time.time);
		m_fNextFloatTextTime = Time.time + delay + GlobalRules.Instance().TimeBetweenFloatingTexts;
		BoxCollider2D box = GetComponent<BoxCollider2D>();
		float height = box != null ? box.size.y : 1.0f;
		float anchorHeight = a_eAnchor == FloatText.FloatTextAnchor.UpperCenter ? height :
		                     a_eAnchor == FloatText.FloatTextAnchor.MiddleCenter ? height * 0.5f : 0.0f;
		FloatText.Create(transform, Vector3.up * anchorHeight, a_eType, a_sText, a_color, a_icon, a_bLarge, delay);
	}

	private void ShowAmount(FloatText.FloatTextType a_eType, float a_fAmount, FloatText.FloatTextAnchor a_eAnchor, bool a_bLarge,
	                        Sprite a_icon, string a_prependText)
	{
		GlobalRules rules = GlobalRules.Instance();
		LocalizationText label = rules.FloatTextDamageText;
		Color color = rules.FloatTextDamageColor;
		switch (a_eType)
		{
		case FloatText.FloatTextType.Health:
			label = rules.FloatTextHealthText;
			color = rules.FloatTextHealthColor;
			break;
		case FloatText.FloatTextType.Shield:
			label = rules.FloatTextShieldText;
			color = rules.FloatTextShieldColor;
			break;
		case FloatText.FloatTextType.Experience:
			label = rules.FloatTextExperienceText;
			color = rules.FloatTextExperienceColor;
			break;
		case FloatText.FloatTextType.Level:
			label = rules.FloatTextLevelText;
			color = rules.FloatTextLevelColor;
			break;
		case FloatText.FloatTextType.Miss:
			label = rules.FloatTextMissText;
			break;
		case FloatText.FloatTextType.Critical:
			label = rules.FloatTextCriticalText;
			break;
		case FloatText.FloatTextType.Fail:
			label = rules.FloatTextFailText;
			break;
		}
		int amount = Mathf.RoundToInt(a_fAmount);
		string text = label != null ? label.Text : string.Empty;
		if (amount != 0)
		{
			text = amount + " " + text;
		}
		if (!string.IsNullOrEmpty(a_prependText))
		{
			text = a_prependText + " " + text;
		}
		CreateFloatText(a_eType, text, color, a_eAnchor, a_bLarge, a_icon, false);
	}
	#endregion
}
