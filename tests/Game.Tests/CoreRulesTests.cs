/*
 * Tests for requirement lists, result lists and localization, run against an EventParticipant. The
 * participant carries the user data of a hero character and a RewardData that records what results
 * grant. The constructor writes JSON prefabs and a localization table under the resources root,
 * and instantiates the hero, whose level table needs 10 XP for level 2; Dispose deletes those
 * files. Tests drive the health requirements by changing the hero's health, and read m_granted to
 * see which results ran.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

using Object = UnityEngine.Object;

public class CoreRulesTests : SceneTest, IDisposable
{
	// Prefabs as a scene would hold them, written under resources/ for the test's run only.
	static readonly string[][] sm_resources =
	{
		new[] { "CoreRulesTests/Levels", "{\"type\": \"LevelTable\", \"fields\": {\"m_Levels\": [{\"m_nLevel\": 1, \"m_Attributes\": {\"m_health\": 100}}, {\"m_nLevel\": 2, \"m_nXP\": 10, \"m_Attributes\": {\"m_health\": 100}}]}}" },
		new[] { "CoreRulesTests/Hero", "{\"components\": [{\"type\": \"Character\", \"fields\": {\"m_LevelTable\": {\"resource\": \"CoreRulesTests/Levels\"}}}]}" },
		new[] { "CoreRulesTests/DailyRewards", "{\"components\": [{\"type\": \"DailyRewardResultObject\", \"fields\": {\"m_dailyRewardObjects\": [{\"m_ResultList\": {\"m_weights\": [0, 1], \"m_results\": {\"m_list\": [{\"$type\": \"AddXPResult\", \"m_nXP\": {\"m_Data\": 1}}, {\"$type\": \"AddXPResult\", \"m_nXP\": {\"m_Data\": 10}}]}}}]}}]}" },
		new[] { "Localization/CoreRulesTests", "{\"COST\": \"Costs {COST} gems\"}" },
	};

	/// <summary>
	/// Created from the written Hero prefab; its health is what HealthRequirement compares.
	/// </summary>
	Character m_hero;
	EventParticipant m_participant = new EventParticipant();
	/// <summary>
	/// Added to the participant, so each reward a result grants lands in its m_rewards.
	/// </summary>
	RewardData m_granted = new RewardData();

	public CoreRulesTests()
	{
		foreach (string[] resource in sm_resources)
		{
			// Each entry is written as a .json file at its resource path, which is the path
			// Resources.Load finds it by.
			string path = Path.Combine(Resources.RootPath, resource[0] + ".json");
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, resource[1]);
		}
		// The hero is instantiated from the written prefab, so its m_LevelTable reference resolves
		// to the Levels resource written just before.
		m_hero = Object.Instantiate(Resources.Load<GameObject>("CoreRulesTests/Hero")).GetComponent<Character>();
		m_participant.AddData(new UserData(m_hero.gameObject));
		m_participant.AddData(m_granted);
	}

	public override void Dispose()
	{
		foreach (string[] resource in sm_resources)
		{
			File.Delete(Path.Combine(Resources.RootPath, resource[0] + ".json"));
		}
		base.Dispose();
	}

	/// <summary>
	/// Builds a health requirement that passes when the value is at least a_percent; tests change
	/// the operator where they need another comparison.
	/// </summary>
	static HealthRequirement HealthAtLeast(float a_percent)
	{
		HealthRequirement requirement = new HealthRequirement();
		requirement.m_operator = Operator.ROP_GREATER_EQUAL;
		requirement.m_value = a_percent;
		return requirement;
	}

	[Fact]
	public void AddXPResultFromAPrefabsRandomListLevelsTheUser()
	{
		GameObject prefab = Resources.Load<GameObject>("CoreRulesTests/DailyRewards");
		DailyRewardResultObject rewards = Object.Instantiate(prefab).GetComponent<DailyRewardResultObject>();
		// Five runs of the prefab's first reward list grant 10 XP each, well past the 10 XP that
		// level 2 needs.
		for (int i = 0; i < 5; ++i)
		{
			rewards.RewardObjects[0].Results.RunResults(m_participant);
		}
		Frames(1);

		// The result of weight 0 never runs.
		Assert.Equal(5, m_granted.m_rewards.Count);
		Assert.All(m_granted.m_rewards, reward => Assert.Equal(10, reward.m_quantity));
		// The hero is level 2 rather than higher because the level table has no entry beyond level
		// 2.
		Assert.Equal(2, m_hero.m_pLevel.LevelVal);
	}

	[Fact]
	public void RequirementListPassesOnlyWhenEveryRequirementPasses()
	{
		RequirementList list = new RequirementList();
		list.m_requirements.Add(HealthAtLeast(50));
		Assert.True(list.TestRequirement(m_participant));

		// With no LeaderboardPositionData on the participant, the new requirement fails, and so
		// does the whole list, until that data is added.
		list.m_requirements.Add(new LeaderboardPositionRequirement());
		Assert.False(list.TestRequirement(m_participant));
		m_participant.AddData(new LeaderboardPositionData(LeaderboardPositionRequirement.LeaderboardPosition.SecondPlace));
		Assert.True(list.TestRequirement(m_participant));

		// Health 40 now fails the ≥ 50 requirement, so the list fails even though the leaderboard
		// requirement still passes.
		m_hero.CurrentHealth = 40;
		Assert.False(list.TestRequirement(m_participant));
	}

	[Fact]
	public void ReqNumericComparesByItsOperatorAndFailsWithoutAValue()
	{
		HealthRequirement lowHealth = HealthAtLeast(50);
		// Flipped to less-than 50: health 100 fails and health 40 passes.
		lowHealth.m_operator = Operator.ROP_LESS;
		Assert.False(lowHealth.TestRequirement(m_participant));
		m_hero.CurrentHealth = 40;
		Assert.True(lowHealth.TestRequirement(m_participant));
		// An empty participant has no user data to read health from, so the requirement fails
		// whatever the operator is.
		Assert.False(lowHealth.TestRequirement(new EventParticipant()));
	}

	[Fact]
	public void ResultListRunsOnlyResultsWhoseConditionsPass()
	{
		ResultList list = new ResultList();
		AddXPResult xp = new AddXPResult();
		xp.m_nXP = 10;
		// The XP result runs only if its own condition list passes: at health 40 nothing is
		// granted, at 100 exactly one reward is.
		xp.m_conditions.m_requirements.Add(HealthAtLeast(50));
		list.m_results.Add(xp);

		m_hero.CurrentHealth = 40;
		list.RunResults(m_participant);
		Assert.Empty(m_granted.m_rewards);
		m_hero.CurrentHealth = 100;
		list.RunResults(m_participant);
		Assert.Single(m_granted.m_rewards);
	}

	[Fact]
	public void RandomResultListResultGrantsTheRewardItPrerolled()
	{
		RandomResultListResult random = new RandomResultListResult();
		for (int i = 1; i <= 3; ++i)
		{
			AddXPResult xp = new AddXPResult();
			xp.m_nXP = i;
			random.m_resultList.m_results.Add(xp);
		}
		for (int i = 0; i < 5; ++i)
		{
			// PrerollLoot picks the result ahead of time so it can be shown; RunResult must then
			// grant that same object. Five rounds check this over the random sequence seeded by
			// SceneTest.
			random.PrerollLoot(true);
			IRewardResult shown = random.RewardResult;
			Assert.True(random.RunResult(m_participant));
			Assert.Same(shown, m_granted.m_rewards[i].m_result);
		}
	}

	[Fact]
	public void LocalizationTextLooksUpItsTableAndShowsTheKeyWhereThereIsNone()
	{
		LocalizationText cost = new LocalizationText("CoreRulesTests", "COST");
		// SectionKey combines table and key into one value that the one-argument constructor
		// resolves to the same text.
		Assert.Equal("Costs {COST} gems", new LocalizationText(cost.SectionKey).Text);
		// A key missing from an existing table, and a table that does not exist, both show the key
		// itself as the text.
		Assert.Equal("GEMS", new LocalizationText("CoreRulesTests", "GEMS").Text);
		Assert.Equal("COST", new LocalizationText("NoSuchTable", "COST").Text);

		GameObject label = new GameObject("Label");
		Text text = label.AddComponent<Text>();
		LocalizedText localized = label.AddComponent<LocalizedText>();
		localized.m_text = cost;
		// The {COST} placeholder in the table text is replaced by this argument, and RefreshText
		// writes the result into the Text on the same object.
		localized.m_madLibs.AddArg("COST", 5);
		localized.RefreshText();
		Assert.Equal("Costs 5 gems", text.text);
	}
}
