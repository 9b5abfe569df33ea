/*
 * Builds characters the way a prefab holds them: a level table, an Animator on a child, and fields
 * set while the root is inactive. It then checks combat and progression rules through their public
 * effects. Buff prefabs are bare GameObjects with the buff component attached, passed to AddBuff
 * and RemoveBuff. Assertions are traced through numbers chosen so each rule gives a distinct
 * value: shield before health, heal scaling and caps, level thresholds and rarity caps, enrage
 * power from missing health, stack kinds, ability picks, and action points. The last test saves
 * player data and resets the engine to check the hero's progress is read back.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CoreCharacterTests : SceneTest
{
	/// <summary>
	/// One level-table row: level number, XP threshold, and base health and shield.
	/// </summary>
	static LevelTable.Level Level(int a_level, int a_xp, float a_health, float a_shield)
	{
		LevelTable.Level level = new LevelTable.Level();
		Set(level, "m_nLevel", a_level);
		level.m_nXP = a_xp;
		level.m_Attributes.m_health = a_health;
		level.m_Attributes.m_shield = a_shield;
		return level;
	}

	/// <summary>
	/// A character as its prefab holds it: a body with an Animator below the root and a level table,
	/// its fields set before it wakes.
	/// </summary>
	static T Spawn<T>(int a_xp, params LevelTable.Level[] a_levels) where T : Character
	{
		// The table is built here so each test controls its thresholds and stats.
		LevelTable table = ScriptableObject.CreateInstance<LevelTable>();
		table.m_Levels.AddRange(a_levels);
		GameObject root = new GameObject(typeof(T).Name);
		root.SetActive(false);
		new GameObject("Skeleton", typeof(Animator)).transform.SetParent(root.transform, false);
		T character = root.AddComponent<T>();
		Set(character, "m_LevelTable", table);
		Set(character, "m_nXP", a_xp);
		root.SetActive(true);
		return character;
	}

	static T BuffPrefab<T>(Buff.StackType a_eStack, int a_nDuration) where T : Buff
	{
		T buff = new GameObject(typeof(T).Name).AddComponent<T>();
		buff.m_eStack = a_eStack;
		buff.m_nDuration = a_nDuration;
		return buff;
	}

	/// <summary>
	/// Checks layer 0 only.
	/// </summary>
	static bool AnimatorIn(Character a_character, string a_state)
	{
		return a_character.m_pAnimator.GetCurrentAnimatorStateInfo(0).IsName(a_state);
	}

	[Fact]
	public void DamageEmptiesTheShieldBeforeHealthAndDeathEndsBuffsAfterTheAnimation()
	{
		Character cat = Spawn<Character>(0, Level(1, 0, 100, 30));
		BuffPrefab<CounterAttackBuff>(Buff.StackType.REPLACE, 3).AddBuff(cat, cat, 1.0f);
		Frames(1);

		// 50 energy damage: the shield takes 30 and health takes 20, so 100 becomes 80 and all 50
		// is reported.
		Assert.Equal(50f, cat.TakeDamage(50f, AttackType.ENERGY, null, AttackResult.HIT));
		Assert.Equal(0f, cat.CurrentShield);
		Assert.Equal(80f, cat.CurrentHealth);
		// SHIELD damage hits only the shield, which is already empty, so 0 is dealt.
		Assert.Equal(0f, cat.TakeDamage(40f, AttackType.SHIELD, null, AttackResult.HIT));
		// The crit turns 40 into 60, taking health from 80 to 20.
		Assert.Equal(60f, cat.TakeDamage(40f, AttackType.PHYSICAL, null, AttackResult.CRIT));
		Assert.True(AnimatorIn(cat, "Hit"));

		cat.TakeDamage(100f, AttackType.PHYSICAL, null, AttackResult.HIT);
		Assert.False(cat.IsAlive());
		Assert.True(AnimatorIn(cat, "Death"));
		// The counter-attack buff outlives the death until the death animation has played.
		Assert.Equal(1, cat.m_nEnableCounterAttack);
		Frames(70);
		Assert.Equal(0, cat.m_nEnableCounterAttack);
		Assert.Empty(cat.m_Buffs);
	}

	[Fact]
	public void HealingRevivesScalesAndStopsAtFullWhileShieldOnlyRegensOnTheLiving()
	{
		Character cat = Spawn<Character>(0, Level(1, 0, 100, 50));
		// 150 energy damage against 50 shield and 100 health kills the character.
		cat.TakeDamage(150f, AttackType.ENERGY, null, AttackResult.HIT, null, null, true, true);

		// Shield does not regenerate on the dead, so this stays at 0.
		cat.RegenShield(20f, false);
		Assert.Equal(0f, cat.CurrentShield);
		cat.HealDamage(30f);
		Assert.True(cat.IsAlive());
		Assert.True(AnimatorIn(cat, "Idle"));
		cat.m_fHealingScale = 0.5f;
		// At scale 0.5, a heal of 20 gives 10, so health goes from 30 to 40.
		cat.HealDamage(20f, false);
		Assert.Equal(40f, cat.CurrentHealth);
		// Both values stop at their level's maximum: 100 health and 50 shield.
		cat.HealDamage(500f, false);
		cat.RegenShield(80f, false);
		Assert.Equal(100f, cat.CurrentHealth);
		Assert.Equal(50f, cat.CurrentShield);
	}

	[Fact]
	public void XPLevelsUpThroughTheLevelTableUpToTheRarityCapThatEvolutionRaises()
	{
		Character cat = Spawn<Character>(0, Level(1, 0, 100, 0), Level(2, 100, 150, 0), Level(3, 300, 200, 0));
		// Rarity caps the level at 2. Each evolution raises that cap by one.
		cat.GetLevelTable().m_MaxLevelByRarity = new[] { 2 };
		cat.GetLevelTable().m_nLevelsPerEvolution = 1;
		Frames(1);

		// 50 XP is below level 2's threshold of 100. Adding 60 makes 110, which passes it.
		Assert.False(cat.AddXP(50, false, FloatText.FloatTextAnchor.UpperCenter));
		Assert.True(cat.AddXP(60, false, FloatText.FloatTextAnchor.UpperCenter));
		Assert.Equal(2, cat.m_pLevel.LevelVal);
		Assert.Equal(150f, cat.MaxHealth);
		Assert.True(AnimatorIn(cat, "LevelUp"));
		Assert.Contains(cat.GetComponentsInChildren<FloatText>(), a_text => a_text.TextType == FloatText.FloatTextType.Level);

		// 610 XP would reach level 3 (threshold 300), but the cap holds the level at 2 until
		// evolution.
		Assert.False(cat.AddXP(500, true, FloatText.FloatTextAnchor.UpperCenter));
		Assert.Equal(2, cat.m_pLevel.LevelVal);
		Assert.True(cat.EvolveCharacter());
		Assert.Equal(3, cat.m_pLevel.LevelVal);
		Frames(240);
		Assert.Empty(cat.GetComponentsInChildren<FloatText>());
	}

	[Fact]
	public void EnrageBuffRaisesPowerByMissingHealthEachTurnUntilItRunsOut()
	{
		Character origin = Spawn<Character>(0, Level(1, 0, 100, 0));
		Character cat = Spawn<Character>(0, Level(1, 0, 100, 0));
		EnrageBuff enrage = BuffPrefab<EnrageBuff>(Buff.StackType.REPLACE, 2);
		enrage.m_PowerIncreaseScale = 0.05f;
		// 40 damage leaves 60 health, so 40 is missing.
		cat.TakeDamage(40f, AttackType.PHYSICAL, null, AttackResult.HIT);

		enrage.AddBuff(cat, origin, 1.0f);
		// With buffs, power is 1 + 40 × 0.05 = 3. Without buffs it stays at base 1.
		Assert.Equal(3f, cat.GetAttribute(AttributeType.POWER), 3);
		Assert.Equal(1f, cat.GetAttribute(AttributeType.POWER, false));
		cat.TakeDamage(20f, AttackType.PHYSICAL, null, AttackResult.HIT);
		cat.OnTurnEnd();
		// Recomputed at turn end: 60 missing gives 1 + 3 = 4.
		Assert.Equal(4f, cat.GetAttribute(AttributeType.POWER), 3);
		// The second turn end uses up the duration of 2, and the buff is removed.
		cat.OnTurnEnd();
		Assert.Equal(1f, cat.GetAttribute(AttributeType.POWER), 3);
		Assert.Empty(cat.m_Buffs);
	}

	[Fact]
	public void BuffStackTypesExtendReplaceOrAddAnInstance()
	{
		Character cat = Spawn<Character>(0, Level(1, 0, 100, 0));
		CounterAttackBuff counter = BuffPrefab<CounterAttackBuff>(Buff.StackType.EXTEND, 2);
		// EXTEND adds to the existing instance: duration 2 + 2 = 4, still one buff.
		counter.AddBuff(cat, null, 1.0f);
		counter.AddBuff(cat, null, 1.0f);
		Assert.Single(cat.m_Buffs);
		Assert.Equal(4, cat.m_Buffs[0].Duration);

		counter.m_eStack = Buff.StackType.REPLACE;
		// REPLACE resets the duration to 2 and keeps the counter at 1.
		counter.AddBuff(cat, null, 1.0f);
		Assert.Equal(2, cat.m_Buffs[0].Duration);
		Assert.Equal(1, cat.m_nEnableCounterAttack);

		counter.m_eStack = Buff.StackType.NONE;
		// NONE adds a second instance, so the counter becomes 2. Removing by prefab takes one
		// instance away.
		counter.AddBuff(cat, null, 1.0f);
		Assert.Equal(2, cat.m_nEnableCounterAttack);
		Assert.True(cat.RemoveBuff(counter.gameObject, true));
		Assert.Single(cat.m_Buffs);
		Assert.Equal(1, cat.m_nEnableCounterAttack);
	}

	[Fact]
	public void PickedAbilitiesFillEachSlotOnceAndRareOnesNeedTheChance()
	{
		Character cat = Spawn<Character>(0, Level(1, 0, 100, 0));
		// Option 1 is basic, 2 is active, and 3 is a rare active option.
		foreach (int id in new[] { 1, 2, 3 })
		{
			ActionOption option = new ActionOption();
			option.m_nOptionID = id;
			option.m_eAbilitySlot = id == 1 ? AbilitySlot.BASIC : AbilitySlot.ACTIVE;
			option.m_bRare = id == 3;
			cat.m_ActionOptions.Add(option);
		}

		// At chance 0 the rare option is skipped. At chance 1 it takes the active slot.
		List<PersistManager.Ability> picked = cat.PickAbilities(0.0f);
		Assert.Equal(new[] { 1, 2 }, picked.ConvertAll(a_ability => a_ability.m_nOptionID));
		Assert.Equal(3, cat.PickAbilities(1.0f)[1].m_nOptionID);

		// An option that was not picked ends up disabled.
		cat.SetAbilities(picked);
		Assert.Equal(2, cat.GetActionOption(AbilitySlot.ACTIVE).m_nOptionID);
		Assert.False(cat.m_ActionOptions[2].m_bEnabled);
	}

	[Fact]
	public void ActionPointsChargeOnlyTheLivingAndAStunDrainsThem()
	{
		Character cat = Spawn<Character>(0, Level(1, 0, 100, 0));
		Assert.True(cat.AddActionPoints(3));
		// A stun drains the points to 0. The next turn begin clears the stun.
		cat.OnStunned();
		Assert.True(cat.IsStunned());
		Assert.Equal(0, cat.CurrActionPoints);
		cat.OnTurnBegin();
		Assert.False(cat.IsStunned());
		cat.AddActionPoints(2);

		cat.CommitSuicide(false, false);
		// Dead characters gain no points, so the 2 gained earlier remain.
		Assert.False(cat.AddActionPoints(2));
		Assert.Equal(2, cat.CurrActionPoints);
	}

	[Fact]
	public void HeroUpgradesAnAbilityOnlyBelowItsOwnLevel()
	{
		// 100 XP meets the second row's threshold, so the hero is level 3.
		HeroCharacter hero = Spawn<HeroCharacter>(100, Level(1, 0, 100, 0), Level(3, 100, 100, 0));
		ActionOption option = new ActionOption();
		option.m_nOptionID = 7;
		hero.m_ActionOptions.Add(option);

		ActionOption upgraded = null;
		// The ref receives the option object itself. Two upgrades reach ability level 2, and a
		// third is refused at hero level 3.
		Assert.True(hero.UpgradeAbility(7, ref upgraded));
		Assert.Same(option, upgraded);
		Assert.True(hero.UpgradeAbility(7, ref upgraded));
		Assert.Equal(2, option.m_nAbilityLevel);
		Assert.False(hero.UpgradeAbility(7, ref upgraded));
		// An option ID the hero lacks is refused.
		Assert.False(hero.UpgradeAbility(8, ref upgraded));
	}

	[Fact]
	public void TheHerosLevelXPAndUpgradesAreThePlayersAndComeBackAfterARestart()
	{
		HeroCharacter hero = Spawn<HeroCharacter>(0, Level(1, 0, 100, 0), Level(3, 100, 100, 0));
		hero.m_ActionOptions.Add(new ActionOption { m_nOptionID = 7 });
		Frames(1);
		hero.AddXP(100, true, FloatText.FloatTextAnchor.UpperCenter);
		ActionOption upgraded = null;
		Assert.True(hero.UpgradeAbility(7, ref upgraded));
		// The hero's level and XP are stored in player data, not only on the hero.
		Assert.Equal((3, 100), (PersistManager.Instance().GetPlayerData().m_nLevel, PersistManager.Instance().GetPlayerData().m_nXP));
		PersistManager.Instance().SavePlayerData();
		Engine.Reset();

		// Spawned again with 0 XP, the hero still comes back at level 3 with ability level 1, read
		// from the saved player data.
		hero = Spawn<HeroCharacter>(0, Level(1, 0, 100, 0), Level(3, 100, 100, 0));
		hero.m_ActionOptions.Add(new ActionOption { m_nOptionID = 7 });
		Frames(1);
		Assert.Equal((3, 1), (hero.m_pLevel.LevelVal, hero.m_ActionOptions[0].m_nAbilityLevel));
	}
}
