/*
 * Exercises the battle's ability actions, buffs, combo results, board actions and buff icon
 * against a scene built by hand. Battle() creates a TurnManager with a battleground and registers
 * it as sm_Instance, and Spawn() places characters under named spawn points on that battleground
 * and registers them in the TurnManager's lists, so Battle() must come before any Spawn().
 * AbilityOf assembles an ability from action objects, and Cache() registers prefabs in the
 * AssetCacher under fresh template IDs, so options and actions can refer to them by ID. Each test
 * then checks health, shields, attributes, buff counters, animator states, board tiles or text
 * against hand-worked numbers.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AbilityTests : SceneTest
{
	/// <summary>
	/// Template ID handed to BoardRunstone as its visual; the board test checks only that one tile
	/// ends up a runestone.
	/// </summary>
	const int RUNESTONE = 1475128008;
	/// <summary>
	/// Template IDs handed out by Cache; static, so IDs stay distinct across tests in one run, and
	/// pre-incremented, so the first is 77001.
	/// </summary>
	static int s_nextTID = 77000;

	/// <summary>The battle as its scene holds it: the TurnManager and its battleground.</summary>
	static TurnManager Battle()
	{
		GameObject root = new GameObject("TurnManager");
		// Left inactive and never activated; it is registered as sm_Instance by hand, which Spawn
		// reads to find the battleground and the character lists.
		root.SetActive(false);
		TurnManager battle = root.AddComponent<TurnManager>();
		Set(battle, "m_BattleGround", new GameObject("BattleGround"));
		TurnManager.sm_Instance = battle;
		return battle;
	}

	/// <summary>A character as the battle holds it: under its spawn point on the battleground, in the
	/// TurnManager's party or enemy list.</summary>
	static T Spawn<T>(string a_spawnPoint, float a_health, float a_shield = 0f, float a_power = 1f) where T : Character
	{
		// A one-level table whose attributes give the character's health, shield and power;
		// characters start full, and tests lower CurrentHealth or CurrentShield from there.
		LevelTable table = ScriptableObject.CreateInstance<LevelTable>();
		LevelTable.Level level = new LevelTable.Level();
		Set(level, "m_nLevel", 1);
		level.m_Attributes.m_health = a_health;
		level.m_Attributes.m_shield = a_shield;
		level.m_Attributes.m_power = a_power;
		table.m_Levels.Add(level);
		GameObject spawn = new GameObject(a_spawnPoint);
		spawn.transform.SetParent(TurnManager.sm_Instance.BattleGround.transform, false);
		GameObject root = new GameObject(typeof(T).Name);
		// Built inactive and switched on only after faction and level table are set, so the
		// character starts up with them in place.
		root.SetActive(false);
		root.transform.SetParent(spawn.transform, false);
		new GameObject("Skeleton", typeof(Animator)).transform.SetParent(root.transform, false);
		T character = root.AddComponent<T>();
		character.m_eFaction = typeof(EnemyCharacter).IsAssignableFrom(typeof(T)) ? FactionType.ENEMY : FactionType.PLAYER;
		Set(character, "m_LevelTable", table);
		root.SetActive(true);
		// Enemies go into EnemiesList, the hero into the TurnManager's private hero field, and any
		// other character into CompanionsList.
		if (character is EnemyCharacter)
		{
			TurnManager.sm_Instance.EnemiesList.Add(character as EnemyCharacter);
		}
		else if (character is HeroCharacter)
		{
			Set(TurnManager.sm_Instance, "m_pHeroCharacter", character);
		}
		else
		{
			TurnManager.sm_Instance.CompanionsList.Add(character as CompanionCharacter);
		}
		return character;
	}

	static Ability AbilityOf(params AbilityAction[] a_actions)
	{
		Ability ability = new GameObject("Ability").AddComponent<Ability>();
		foreach (AbilityAction action in a_actions)
		{
			ability.m_Actions.Add(action);
		}
		return ability;
	}

	/// <summary>Puts a_prefab in the AssetCacher under a new template ID, as its manifest would.</summary>
	static int Cache(GameObject a_prefab)
	{
		// Reaches into the AssetCacher's private entry dictionary by reflection, wrapping the
		// prefab in its private Entry type, so no manifest or asset files are needed.
		FieldInfo entriesField = typeof(AssetCacher).GetField("m_entries", BindingFlags.NonPublic | BindingFlags.Instance);
		object entry = System.Activator.CreateInstance(typeof(AssetCacher).GetNestedType("Entry", BindingFlags.NonPublic));
		Set(entry, "m_asset", a_prefab);
		((IDictionary)entriesField.GetValue(AssetCacher.Instance()))[++s_nextTID] = entry;
		return s_nextTID;
	}

	static ActionOption Give(Character a_character, AbilitySlot a_eSlot, Ability a_ability)
	{
		// The option points at the ability's cached template ID and is returned, so tests can read
		// or change its cooldown afterwards.
		ActionOption option = new ActionOption();
		option.m_eAbilitySlot = a_eSlot;
		option.m_nAbilityTID = Cache(a_ability.gameObject);
		a_character.m_ActionOptions.Add(option);
		return option;
	}

	static void Use(Character a_user, Character a_target, params AbilityAction[] a_actions)
	{
		// Runs a throwaway ability unboosted at scale 1 against a single target.
		a_user.ExecuteAbility(AbilityOf(a_actions), false, 1.0f, new[] { a_target.gameObject });
	}

	/// <summary>A physical attack for a_fPercent of the target's maximum health.</summary>
	static PercentageBasedAttack Hit(float a_fPercent)
	{
		return new PercentageBasedAttack { m_eAttackType = AttackType.PHYSICAL, m_ePercentageType = PercentageBasedAttack.PercentageType.DAMAGEBYPERCENT, m_fPercentage = a_fPercent };
	}

	static T BuffPrefab<T>(int a_nDuration) where T : Buff
	{
		// A bare buff object serves as the prefab that AddBuff applies; only its duration is set,
		// and other fields keep their defaults unless a test sets them.
		T buff = new GameObject(typeof(T).Name).AddComponent<T>();
		buff.m_nDuration = a_nDuration;
		return buff;
	}

	static bool AnimatorIn(Character a_character, string a_state)
	{
		// Checks the current state of animator layer 0 by name.
		return a_character.m_pAnimator.GetCurrentAnimatorStateInfo(0).IsName(a_state);
	}

	[Fact]
	public void PercentAttackDamagesByAndToAPercentLeechesSplashesAndIsReflected()
	{
		Battle();
		EnemyCharacter user = Spawn<EnemyCharacter>("Spawn1", 100f);
		CompanionCharacter target = Spawn<CompanionCharacter>("FriendSpawn1", 200f);
		CompanionCharacter ally = Spawn<CompanionCharacter>("FriendSpawn2", 200f);
		user.CurrentHealth = 50f;
		target.BuffAttribute(AttributeType.REFLECT_PHYSICAL, 0.2f);
		PercentageBasedAttack byPercent = new PercentageBasedAttack { m_ePercentageType = PercentageBasedAttack.PercentageType.DAMAGEBYPERCENT,
			m_eAttackType = AttackType.PHYSICAL, m_fPercentage = 0.1f, m_StaticAmount = 5f, m_fLeechHealthAmount = 0.5f, m_fSplashPercent = 0.5f };
		PercentageBasedAttack toPercent = new PercentageBasedAttack { m_ePercentageType = PercentageBasedAttack.PercentageType.DAMAGETOPERCENT,
			m_eAttackType = AttackType.PHYSICAL, m_fPercentage = 0.5f, m_bEnableLeech = false, m_canNotReflect = true };

		// byPercent deals 10% of 200 plus 5 = 25 to the target, leeching 12.5 to the user and
		// splashing 12.5 onto the ally (200 → 187.5); the target's 20% reflect sends 5 back, so
		// the user ends at 50 + 12.5 − 5 = 57.5. toPercent then takes the target from 175 to 50%
		// of 200 = 100 with neither leech nor reflect.
		Use(user, target, byPercent, toPercent);

		Assert.Equal(100f, target.CurrentHealth);
		Assert.Equal(187.5f, ally.CurrentHealth);
		Assert.Equal(57.5f, user.CurrentHealth);
	}

	[Fact]
	public void HealsAndShieldsScaleByPowerAndAbilityAndRaiseTheDeadOnlyWhenBoosted()
	{
		Battle();
		CompanionCharacter user = Spawn<CompanionCharacter>("FriendSpawn1", 100f, 50f, 2f);
		CompanionCharacter target = Spawn<CompanionCharacter>("FriendSpawn2", 100f);
		CompanionCharacter ally = Spawn<CompanionCharacter>("FriendSpawn3", 100f);
		ally.CommitSuicide(false, false);
		target.CurrentHealth = 50f;
		user.CurrentShield = 0f;
		Ability heal = AbilityOf(new RegenHealth { m_MinAmount = 10f, m_fSplashPercent = 0.5f, m_HealOptions = RegenHealth.HealOptions.RAISE_ON_BOOST },
		                         new RegenShield { m_bAffectTarget = false, m_MinAmount = 5f });

		// Power 2 and scale 1.5 make the heal 10 × 2 × 1.5 = 30 (50 → 80) and the self-shield 5 ×
		// 2 × 1.5 = 15; the dead ally stays dead because this run is not boosted.
		user.ExecuteAbility(heal, false, 1.5f, new[] { target.gameObject });
		Assert.Equal(80f, target.CurrentHealth);
		Assert.False(ally.IsAlive());
		Assert.Equal(15f, user.CurrentShield);

		// Boosted, the heal caps the target at its maximum of 100 and raises the dead ally with
		// the 50% splash of 30, which is 15.
		user.ExecuteAbility(heal, true, 1.5f, new[] { target.gameObject });
		Assert.Equal(100f, target.CurrentHealth);
		Assert.Equal(15f, ally.CurrentHealth);
	}

	[Fact]
	public void AnAttackHandsItsDamageToTheNextLeechWhichHealsTheWeakestAlly()
	{
		Battle();
		EnemyCharacter user = Spawn<EnemyCharacter>("Spawn1", 100f);
		EnemyCharacter weakest = Spawn<EnemyCharacter>("Spawn2", 100f);
		CompanionCharacter target = Spawn<CompanionCharacter>("FriendSpawn1", 200f);
		weakest.CurrentHealth = 30f;
		user.CurrentHealth = 60f;

		Use(user, target, new PercentageBasedAttack { m_eAttackType = AttackType.PHYSICAL, m_ePercentageType = PercentageBasedAttack.PercentageType.DAMAGEBYPERCENT,
			m_fPercentage = 0.1f, m_UseNextLeechAction = true, m_bSmartLeech = true, m_fLeechHealthAmount = 0.5f }, new Leech());

		Assert.Equal(180f, target.CurrentHealth);
		Assert.Equal(40f, weakest.CurrentHealth);
		Assert.Equal(60f, user.CurrentHealth);
	}

	[Fact]
	public void CleanseRemovesUpToItsCountOfDebuffsAndHealsByTheirDuration()
	{
		Battle();
		CompanionCharacter user = Spawn<CompanionCharacter>("FriendSpawn1", 100f, 0f, 2f);
		CompanionCharacter target = Spawn<CompanionCharacter>("FriendSpawn2", 100f);
		EnemyCharacter enemy = Spawn<EnemyCharacter>("Spawn1", 100f);
		target.CurrentHealth = 50f;
		BuffPrefab<DamageOverTimeBuff>(2).AddBuff(target, enemy, 1f);
		BuffPrefab<DamageOverTimeBuff>(3).AddBuff(target, enemy, 1f);

		// Only one of the two debuffs goes, the duration-2 one applied first; it heals 2 per turn
		// of duration × 2 turns × power 2 = 8, so 50 → 58.
		Use(user, target, new Cleanse { m_nMaxBuffs = 1, m_fHealingPerDuration = 2f });

		Assert.Single(target.m_Debuffs);
		Assert.Equal(3, target.m_Debuffs[0].Duration);
		Assert.Equal(58f, target.CurrentHealth);
	}

	[Fact]
	public void AttributeAndActionPointChangesAndSuicideActOnTheTarget()
	{
		Battle();
		CompanionCharacter user = Spawn<CompanionCharacter>("FriendSpawn1", 100f);
		CompanionCharacter target = Spawn<CompanionCharacter>("FriendSpawn2", 100f, 0f, 2f);
		ActionOption option = Give(target, AbilitySlot.ACTIVE, AbilityOf());
		option.m_nCooldown = 2;

		// +50% of power 2 makes 3, the action-point change leaves 2 points, and the option's
		// cooldown drops from 2 to 1; with m_nRemoveInTurns 1 the power change lasts until one
		// DecrementBuffs.
		Use(user, target, new ModifyAttribute { m_bAffectTarget = true, m_bPercent = true, m_eAttribute = AttributeType.POWER, m_fAmount = 0.5f, m_nRemoveInTurns = 1 },
		    new ModifyActionPoints { m_fAmount = 2f });
		Assert.Equal(3f, target.GetAttribute(AttributeType.POWER));
		Assert.Equal(2, target.CurrActionPoints);
		Assert.Equal(1, option.m_nCooldown);
		target.DecrementBuffs();
		Assert.Equal(2f, target.GetAttribute(AttributeType.POWER));

		Use(user, target, new CommitSuicide());
		Assert.False(target.IsAlive());
	}

	[Fact]
	public void MoveTakesTheUserToItsTargetLevelWithItAndBack()
	{
		Battle();
		CompanionCharacter user = Spawn<CompanionCharacter>("FriendSpawn1", 100f);
		EnemyCharacter target = Spawn<EnemyCharacter>("Spawn1", 100f);
		target.transform.position = new Vector3(4f, 2f, 0f);

		// With a jump height the move is spread over frames: after 5 the user is part-way along x,
		// and after 100 it stands on the target's position.
		Use(user, target, new Move { m_eMoveType = Move.MoveType.TARGET, m_fJumpHeight = 1f });
		Frames(5);
		Assert.True(user.transform.position.x > 0f && user.transform.position.x < 4f);
		Frames(100);
		Assert.Equal(new Vector3(4f, 2f, 0f), user.transform.position);

		// With a move time of 0 these moves complete at once: RETURN goes back to the spawn point
		// at the origin, and ALIGN moves to the target's height (y 2) while keeping x at 0.
		Use(user, target, new Move { m_eMoveType = Move.MoveType.RETURN, m_fMoveTime = 0f });
		Assert.Equal(Vector3.zero, user.transform.position);
		Use(user, target, new Move { m_eMoveType = Move.MoveType.ALIGN, m_fMoveTime = 0f });
		Assert.Equal(new Vector3(0f, 2f, 0f), user.transform.position);
	}

	[Fact]
	public void AnimationsTakeTheCounterSuffixOfEnemiesAndEffectsSpawnOnTheTarget()
	{
		Battle();
		EnemyCharacter enemy = Spawn<EnemyCharacter>("Spawn1", 100f);
		CompanionCharacter target = Spawn<CompanionCharacter>("FriendSpawn1", 100f);
		GameObject effect = new GameObject("Effect");
		effect.AddComponent<AbilityEffectOrdering>();
		Set(effect.GetComponent<AbilityEffectOrdering>(), "m_effectOrdering", AbilityEffectOrdering.Ordering.OrderFirst);
		// The body already has a child, so the clone can only be GetChild(0) below if OrderFirst
		// puts it first.
		new GameObject("Other").transform.SetParent(target.m_pBody.transform, false);
		ActionOption option = Give(enemy, AbilitySlot.BASIC, AbilityOf(new PlayAnim { m_sAnimation = "Attack" },
			new PlayRandomAnim { m_bPlayOnTarget = true, m_Animations = new List<string> { "Flinch" } },
			new PlayEffect { m_EffectTID = Cache(effect), m_bPlayOnTarget = true, m_bParentEffect = true, m_bFlipX = true }));

		// With these flags the enemy's "Attack" is expected to play as "Attack_counter"; the
		// random animation and the effect aim at the target, the effect parented to its body and
		// flipped on x, hence the negative scale.
		enemy.ExecuteAction(option, false, 1f, new[] { target.gameObject }, null, true, false, true);

		Assert.True(AnimatorIn(enemy, "Attack_counter"));
		Assert.True(AnimatorIn(target, "Flinch"));
		Transform spawned = target.m_pBody.transform.GetChild(0);
		Assert.Equal("Effect(Clone)", spawned.name);
		Assert.True(spawned.localScale.x < 0f);
	}

	[Fact]
	public void BuffsChangeTheirStatUntilTheyRunOutOverTurns()
	{
		Battle();
		CompanionCharacter cat = Spawn<CompanionCharacter>("FriendSpawn1", 100f);
		EnemyCharacter enemy = Spawn<EnemyCharacter>("Spawn1", 100f);
		HealingBuff healing = BuffPrefab<HealingBuff>(1);
		ShieldBuff shield = BuffPrefab<ShieldBuff>(1);
		DivertAttack divert = BuffPrefab<DivertAttack>(1);
		divert.m_eAttackType = AttackType.SHIELD;
		divert.m_fDamageReduction = 0.5f;
		divert.m_fDamageReflection = 0.25f;
		divert.m_eReflectReturnAttackType = AttackType.PHYSICAL;
		BuffPrefab<CounterAttackBuff>(1).AddBuff(cat, enemy, 1f);
		BuffPrefab<DoubleAttackBuff>(2).AddBuff(cat, enemy, 1f);
		// The healing buff comes through an ApplyBuff action at scale 2 and yields a healing scale
		// of 2; the shield buff added directly at scale 1 yields 1.5.
		enemy.ExecuteAbility(AbilityOf(new ApplyBuff { m_BuffTID = Cache(healing.gameObject) }), false, 2f, new[] { cat.gameObject });
		shield.AddBuff(cat, enemy, 1f);
		divert.AddBuff(cat, enemy, 1f);

		Assert.Equal(1, cat.m_nEnableCounterAttack);
		Assert.Equal(1, cat.m_nEnableDoubleAttack);
		Assert.Equal(2f, cat.m_fHealingScale);
		Assert.Equal(1.5f, cat.m_fShieldScale);
		Assert.Equal(0.5f, cat.GetAttribute(AttributeType.ABSORB_SHIELD));
		Assert.Equal(0.25f, cat.GetAttribute(AttributeType.REFLECT_SHIELD));
		Assert.Equal(AttackType.PHYSICAL, cat.GetReflectAttackType());

		// Every duration-1 buff expires at the first turn end, restoring the scales and
		// attributes; the double attack, with duration 2, lasts one more turn.
		cat.OnTurnEnd();
		Assert.Equal(0, cat.m_nEnableCounterAttack);
		Assert.Equal(1, cat.m_nEnableDoubleAttack);
		Assert.Equal(1f, cat.m_fHealingScale);
		Assert.Equal(1f, cat.m_fShieldScale);
		Assert.Equal(0f, cat.GetAttribute(AttributeType.ABSORB_SHIELD));
		cat.OnTurnEnd();
		Assert.Equal(0, cat.m_nEnableDoubleAttack);
		Assert.Empty(cat.m_Buffs);
	}

	[Fact]
	public void OverTimeBuffsActEachTurnAfterTheFirstOfTheirCasterAndEnrageFollowsLostHealth()
	{
		Battle();
		CompanionCharacter cat = Spawn<CompanionCharacter>("FriendSpawn1", 100f, 50f, 2f);
		EnemyCharacter enemy = Spawn<EnemyCharacter>("Spawn1", 100f, 0f, 3f);
		cat.CurrentShield = 0f;
		enemy.CurrentHealth = 50f;
		DamageOverTimeBuff dot = BuffPrefab<DamageOverTimeBuff>(2);
		dot.m_AttackType = AttackType.PHYSICAL;
		dot.m_MinAmount = 5f;
		dot.m_fLeechHealthAmount = 1f;
		HealOverTimeBuff hot = BuffPrefab<HealOverTimeBuff>(2);
		hot.m_MinAmount = 2f;
		ShieldOverTimeBuff sot = BuffPrefab<ShieldOverTimeBuff>(2);
		sot.m_MinAmount = 3f;
		// The DoT's caster is the enemy with power 3, so each tick is 5 × 3 = 15, all leeched
		// back; the cat's own HoT (2 × 2 = 4) and SoT (3 × 2 = 6) act only from its second turn
		// end.
		dot.AddBuff(cat, enemy, 1f);
		hot.AddBuff(cat, cat, 1f);
		sot.AddBuff(cat, cat, 1f);

		// First turn end: only the DoT acts, so the cat goes 100 → 85 and the enemy 50 → 65.
		cat.OnTurnEnd();
		Assert.Equal(85f, cat.CurrentHealth);
		Assert.Equal(0f, cat.CurrentShield);
		Assert.Equal(65f, enemy.CurrentHealth);
		// Second: 85 − 15 + 4 = 74 with shield 6, and the DoT's two turns are spent; the enemy
		// leeches up to 80.
		cat.OnTurnEnd();
		Assert.Equal(74f, cat.CurrentHealth);
		Assert.Equal(6f, cat.CurrentShield);
		Assert.Empty(cat.m_Debuffs);

		// A leech without its caster still hurts its target.
		dot.m_bApplyPowerScale = false;
		dot.AddBuff(cat, null, 1f);
		cat.OnTurnEnd();
		Assert.Equal(73f, cat.CurrentHealth);

		// Enrage adds 0.1 power per lost health point to base power 3: at 80 health that is 3 + 2
		// = 5, and once health is 50 and turns pass, 3 + 5 = 8.
		EnrageBuff enrage = BuffPrefab<EnrageBuff>(3);
		enrage.m_PowerIncreaseScale = 0.1f;
		enrage.AddBuff(enemy, enemy, 1f);
		Assert.Equal(5f, enemy.GetAttribute(AttributeType.POWER));
		enemy.CurrentHealth = 50f;
		enemy.OnTurnEnd();
		enemy.OnTurnEnd();
		Assert.Equal(8f, enemy.GetAttribute(AttributeType.POWER));
	}

	[Fact]
	public void StealthHidesItsTargetAndMovesTheEnemyTargetOffIt()
	{
		TurnManager battle = Battle();
		EnemyCharacter hidden = Spawn<EnemyCharacter>("Spawn1", 100f);
		EnemyCharacter other = Spawn<EnemyCharacter>("Spawn2", 100f);
		// The hidden enemy starts as the enemy target; stealth must move that target on to the
		// other enemy.
		battle.SetEnemyTarget(hidden, false, true);

		BuffPrefab<StealthBuff>(1).AddBuff(hidden, other, 1f);
		Assert.True(hidden.IsHidden());
		Assert.Same(other, battle.EnemyTarget);

		// Stealth lasts one turn, so it lifts at the first turn end.
		hidden.OnTurnEnd();
		Assert.False(hidden.IsHidden());
	}

	[Fact]
	public void ComboResultsAddActionPointsUseTheSlotAbilityAndChangeItsTarget()
	{
		Battle();
		CompanionCharacter cat = Spawn<CompanionCharacter>("FriendSpawn1", 100f, 20f);
		Spawn<EnemyCharacter>("Spawn1", 100f);
		cat.CurrentShield = 0f;
		Ability basic = AbilityOf(new RegenShield { m_bAffectTarget = false });
		Give(cat, AbilitySlot.BASIC, basic);
		EventParticipant combo = new EventParticipant();
		// A combo of five empty tile slots credited to the cat; the per-tile settings of the
		// results below scale with it.
		combo.AddData(new ComboData(new GameObject[5]));
		combo.AddData(new UserData(cat.gameObject));

		Assert.True(new ActionPointResult { m_fMultiplierPerTile = 1f }.RunResult(combo));
		Assert.Equal(7, cat.CurrActionPoints);

		Assert.True(new UseAbilitySlotResult { m_fAbilityScalePerTile = 1f }.RunResult(combo));
		Assert.Equal(6f, cat.CurrentShield);

		TargetCriterion self = new TargetCriterion { m_eSide = TargetCriterion.Side.SELF };
		Assert.True(new ChangeActionTargetResult { m_abilitySlot = AbilitySlot.BASIC,
			m_targetCharacters = new TargetCriterion { m_eSide = TargetCriterion.Side.ALLY, m_nMaxTargets = 0 }, m_newTarget = self }.RunResult(combo));
		// The same instance, not a copy: the basic ability's criterion is replaced by the result's
		// object.
		Assert.Same(self, basic.m_targetCriterion);
	}

	[Fact]
	public void ActionsWaitForTheirTimeAndSkipWhenTheStepTheyDependOnFailed()
	{
		Battle();
		EnemyCharacter user = Spawn<EnemyCharacter>("Spawn1", 100f);
		CompanionCharacter target = Spawn<CompanionCharacter>("FriendSpawn1", 100f);
		PlayAnim cheer = new PlayAnim { m_sAnimation = "Cheer", m_fWhen = 0.5f };
		// Cheer waits until its time of 0.5 and runs only if step 0, the hit, succeeded.
		Set(cheer, "m_dependentOnStep", 0);
		ActionOption option = Give(user, AbilitySlot.BASIC, AbilityOf(Hit(0.1f), cheer));
		Ability ability = Ability.GetAbility(option);
		ability.m_fActionPoints = 2f;
		ability.m_nCooldown = 3f;
		user.SetActionPoints(3);

		// The option costs 2 of the 3 action points and sets its cooldown to the ability's 3; the
		// hit lands at once, while the ability stays executing until Cheer's time has passed.
		user.ExecuteAction(option, true, 1f, new[] { target.gameObject }, null, false, false, true);
		Assert.Equal(90f, target.CurrentHealth);
		Assert.Equal(1, user.CurrActionPoints);
		Assert.Equal(3, option.m_nCooldown);
		Assert.True(user.IsExecutingAbility);
		Assert.False(AnimatorIn(user, "Cheer"));
		Frames(60);
		Assert.True(AnimatorIn(user, "Cheer"));
		Assert.False(user.IsExecutingAbility);

		// Accuracy −1 makes the hit miss; PlayIdle clears the Cheer state left from the first run,
		// so the final check sees only this run.
		user.BuffAttribute(AttributeType.ACCURACY, -1f);
		user.PlayIdle();
		user.ExecuteAction(option, false, 1f, new[] { target.gameObject }, null, false, false, true);
		Frames(60);
		Assert.Equal(90f, target.CurrentHealth);
		Assert.False(AnimatorIn(user, "Cheer"));
	}

	[Fact]
	public void NewTargetsComeFromTheCriterionWhenAskedOverriddenOrWhenTheTargetDied()
	{
		Battle();
		CompanionCharacter user = Spawn<CompanionCharacter>("FriendSpawn1", 100f, 20f);
		CompanionCharacter ally = Spawn<CompanionCharacter>("FriendSpawn2", 100f, 20f);
		EnemyCharacter dead = Spawn<EnemyCharacter>("Spawn1", 100f, 20f);
		EnemyCharacter enemy = Spawn<EnemyCharacter>("Spawn2", 100f, 20f);
		dead.CommitSuicide(false, false);
		foreach (Character character in new Character[] { user, ally, enemy })
		{
			character.CurrentShield = 0f;
		}
		Ability ability = AbilityOf(Hit(0.1f),
			new RegenShield { m_MinAmount = 1f, m_overrideAbilityTarget = true, m_overrideTargetCriterion = new TargetCriterion { m_eSide = TargetCriterion.Side.ENEMY, m_nMaxTargets = 0 } },
			new GenerateNewTargets(), new RegenShield { m_MinAmount = 2f });
		ability.m_targetCriterion = new TargetCriterion { m_eSide = TargetCriterion.Side.ALLY, m_nMaxTargets = 0 };

		// The chosen target is already dead, so the hit goes to the ability's ALLY criterion
		// instead (ally 100 → 90, enemy untouched); the first shield overrides it with ENEMY
		// targets, and after GenerateNewTargets the second shield reaches the ally and the user
		// alike, as m_nMaxTargets 0 sets no limit.
		user.ExecuteAbility(ability, false, 1f, new[] { dead.gameObject });

		Assert.Equal(100f, enemy.CurrentHealth);
		Assert.Equal(90f, ally.CurrentHealth);
		Assert.Equal(1f, enemy.CurrentShield);
		Assert.Equal(2f, ally.CurrentShield);
		Assert.Equal(2f, user.CurrentShield);
	}

	[Fact]
	public void ForcedTargetsAttackWithTheirBasicAbilityAndNoLivingFoeForcesNothing()
	{
		Battle();
		HeroCharacter user = Spawn<HeroCharacter>("HeroSpawn", 100f);
		EnemyCharacter first = Spawn<EnemyCharacter>("Spawn1", 100f);
		EnemyCharacter second = Spawn<EnemyCharacter>("Spawn2", 100f);
		foreach (EnemyCharacter enemy in new[] { first, second })
		{
			Give(enemy, AbilitySlot.BASIC, AbilityOf(new PlayAnim { m_sAnimation = "Attack" }, Hit(0.1f)));
		}

		ForceAttack targetOnly = new ForceAttack();
		Set(targetOnly, "m_TargetOnly", true);
		// Each of the two enemies is forced to use its basic ability on the user: two 10% hits of
		// 100 leave 80, and the animation takes the "_force" suffix.
		user.ExecuteAbility(AbilityOf(targetOnly), false, 1f, new[] { first.gameObject, second.gameObject });

		Assert.Equal(80f, user.CurrentHealth);
		Assert.True(AnimatorIn(first, "Attack_force"));

		user.CommitSuicide(false, false);
		// With its only foe dead, ForceAttack must do nothing and record no exception.
		first.ExecuteAbility(AbilityOf(new ForceAttack()), false, 1f, new[] { user.gameObject });
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void BoardActionsFreezeBombAndTurnTilesToRunestonesOrDestroyThem()
	{
		TurnManager battle = Battle();
		BoardBehavior board = new GameObject("Board").AddComponent<BoardBehavior>();
		// Tile prefabs are loaded from Resources, so the board is generated from the game's tile
		// assets.
		Set(board, "m_TilePrefabs", new[] { "Red", "Green", "Blue", "Purple" }.Select(a_color => Resources.Load<GameObject>("Battle/Tile" + a_color)).ToArray());
		Set(board, "m_freezePrefab", Resources.Load<GameObject>("Battle/FrozenTile"));
		board.GenerateBoard();
		Set(battle, "m_BoardBehavior", board);
		CompanionCharacter user = Spawn<CompanionCharacter>("FriendSpawn1", 100f);

		Use(user, user, new BoardFreeze { m_numToFreeze = 2, m_duration = 2 }, new BoardBomb { m_color = TileAlignment.RED },
		    new BoardRunstone { m_runstoneVisualTID = RUNESTONE });
		// Captured before DestroyTiles so the assert can count which of them were destroyed; a
		// destroyed object compares equal to null.
		List<TileBehavior> blues = board.BoardObjects.Where(a_tile => a_tile.TileColor == TileAlignment.BLUE && !a_tile.IsFrozen).ToList();
		Use(user, user, new DestroyTiles { m_nMinTiles = 2 });
		Frames(30);

		Assert.Equal(2, board.BoardObjects.Count(a_tile => a_tile.IsFrozen));
		Assert.Equal(TileAlignment.RED, board.BoardObjects.Single(a_tile => a_tile.IsBomb).TileColor);
		Assert.Single(board.BoardObjects, a_tile => a_tile.IsRunestone);
		Assert.Equal(2, blues.Count(a_tile => a_tile == null));
	}

	[Fact]
	public void AnOptionFindsItsUpgradedAbilityWhoseNumbersFillItsDescription()
	{
		Ability upgraded = AbilityOf(new PercentageBasedAttack { m_MinAmount = 10f, m_StaticAmount = 2f, m_fSplashPercent = 0.5f },
			new RegenHealth { m_MinAmount = 3f, m_includeInMadLibCalculation = false });
		Ability basic = AbilityOf();
		basic.m_upgradeTID = 1;
		// With level 1 the option resolves to the upgrade cached at index 1 of this list, while
		// GetAbility(basic.gameObject, 0) gives the basic ability itself.
		basic.m_abilityUpgradeTIDs = new List<int> { 0, Cache(upgraded.gameObject) };
		upgraded.m_sDesc = new LocalizationText(null, "{AtkDmg} then {SplashDmg}");
		ActionOption option = new ActionOption { m_nAbilityTID = Cache(basic.gameObject), m_nAbilityLevel = 1 };

		Assert.Same(upgraded, Ability.GetAbility(option));
		Assert.Same(basic, Ability.GetAbility(basic.gameObject, 0));
		// The description sums 10 + 2 = 12 for {AtkDmg} and takes half of that, 6, for
		// {SplashDmg}; the RegenHealth is kept out of the calculation.
		Assert.Equal("12 then 6", upgraded.m_sDesc.GetStringWithFormat(upgraded.GetMadLib(new CoreAttributes())));
	}

	[Fact]
	public void ABuffIconShowsItsTurnsIconAndTheInstancesNumbers()
	{
		Battle();
		CompanionCharacter cat = Spawn<CompanionCharacter>("FriendSpawn1", 100f);
		EnemyCharacter enemy = Spawn<EnemyCharacter>("Spawn1", 100f, 0f, 4f);
		DamageOverTimeBuff dot = BuffPrefab<DamageOverTimeBuff>(3);
		dot.m_MinAmount = 5f;
		dot.m_SpriteIcon = Sprite.Create(null, new Rect(), Vector2.zero);
		dot.m_sDesc = new LocalizationText(null, "{DOTDmg} for {Duration}");
		GameObject display = new GameObject("BuffDisplay");
		// Components are added while the display is inactive, and it is switched on only after its
		// private fields are filled.
		display.SetActive(false);
		UI.CharacterDisplay.BuffDebuffDisplayPrefab prefab = display.AddComponent<UI.CharacterDisplay.BuffDebuffDisplayPrefab>();
		Set(prefab, "m_buffIcon", display.AddComponent<Image>());
		Text turns = new GameObject("Turns").AddComponent<Text>();
		Set(prefab, "m_turnsRemaining", turns);
		Set(prefab, "m_popupContentSetter", display.AddComponent<UI.InfoPopups.InfoPopupContent.BuffDebuffInfoPopupSetter>());
		display.SetActive(true);

		// Added at scale 0.5 by an enemy of power 4, the DoT's 5 becomes 5 × 4 × 0.5 = 10, shown
		// with its 3-turn duration.
		prefab.SetBuff(dot.AddBuff(cat, enemy, 0.5f));

		Assert.Equal("3", turns.text);
		Assert.Same(dot.m_SpriteIcon, display.GetComponent<Image>().sprite);
		Assert.Equal("10 for 3", display.GetComponent<UI.InfoPopups.InfoPopupContent.BuffDebuffInfoPopupSetter>().ContentString);
	}
}
