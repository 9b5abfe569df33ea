/*
 * Checks that reward results credit the wallet, player data, missions and battle, and that the
 * loot window, loot wheel and victory screen pay out what their content gives. The constructor
 * writes JSON resources into a RewardsTests folder and maps DAILY in the manifest to one of them;
 * Dispose removes the folder and restores the data path. m_participant bundles the RewardData
 * m_granted, which gathers each granted reward, with analytics data, and is the context handed to
 * every RunResult. Battle builds an inactive TurnManager with fields set the way its battle would
 * set them, for the results and screens that need one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Accounting;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

using Object = UnityEngine.Object;

public class RewardsTests : SceneTest, IDisposable
{
	// The shipped companion, egg, snack, quest item, chest and treat loot table; a daily reward the shipped content has none of.
	const int COMPANION = 1475128007, EGG = 1475127002, SNACK = 1475127004, QUEST_ITEM = 1475127009, CHEST = 1475127011, TREATS = 1475127012, DAILY = 9010;

	// A quest-item arc, a daily reward and the scene objects that the tests need, written beside the shipped resources for a test's run.
	static readonly string[][] sm_resources =
	{
		new[] { "QuestArc", "{\"type\": \"Platform.MissionSystem.MissionArcTemplate\", \"fields\": {\"m_repeatType\": \"DAILY\", \"m_missions\": [{\"m_goals\": [{\"m_eventName\": \"QuestItem\", \"m_eventCount\": 3,"
			+ "\"m_requirements\": {\"m_requirements\": {\"m_list\": [{\"$type\": \"QuestItemRequirement\", \"m_QuestItemTID\": " + QUEST_ITEM + "}]}}}]}]}}" },
		new[] { "Daily", "{\"components\": [{\"type\": \"DailyRewardResultObject\", \"fields\": {\"m_dailyRewardObjects\": [{}, {\"m_ResultList\": {\"m_results\": {\"m_list\": [{\"$type\": \"AddFuelResult\", \"m_nFuel\": 3}]}}}]}}]}" },
		new[] { "Hud", "{\"components\": [{\"type\": \"HudController\", \"enabled\": false, \"fields\": {\"m_BackButtonAnchor\": {\"ref\": \"Back\"}, \"m_StoreButtonAnchor\": {\"ref\": \"Store\"}, \"m_HomeButtonAnchor\": {\"ref\": \"Home\"}, \"m_LeaveMapButtonAnchor\": {\"ref\": \"Leave\"}, \"m_TreasureWidget\": {\"ref\": \"Treasure\", \"type\": \"TreasureWidgetUI\"}}}, {\"type\": \"CurrencyDisplayUI\"}], \"children\": [{\"name\": \"Back\"}, {\"name\": \"Store\"}, {\"name\": \"Home\"}, {\"name\": \"Leave\"}, {\"name\": \"Treasure\", \"components\": [{\"type\": \"TreasureWidgetUI\", \"enabled\": false}]}]}" },
		new[] { "VendingMachine", "{\"components\": [{\"type\": \"VendingMachineWindow\", \"fields\": {\"m_lootWheelPrefab\": {\"resource\": \"rewards/LootWheel\"}, \"m_spinCost\": 5, \"m_lootTableTIDs\": [" + string.Join(", ", Enumerable.Repeat(TREATS, 5)) + "]}}]}" },
	};

	/// <summary>
	/// Captured before the constructor replaces persistentDataPath, so Dispose can restore it.
	/// </summary>
	readonly string m_previousPath = Application.persistentDataPath;
	readonly GlobalRules m_rules;
	readonly EventParticipant m_participant = new EventParticipant();
	/// <summary>
	/// Every RunResult against m_participant appends here, so tests read m_rewards in the order the
	/// results ran.
	/// </summary>
	readonly RewardData m_granted = new RewardData();

	public RewardsTests()
	{
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "RewardsTests-" + Guid.NewGuid());
		Directory.CreateDirectory(Path.Combine(Resources.RootPath, "RewardsTests"));
		foreach (string[] resource in sm_resources)
		{
			// Each entry is written as name plus ".json", which makes it loadable as
			// "RewardsTests/name".
			File.WriteAllText(Path.Combine(Resources.RootPath, "RewardsTests", resource[0] + ".json"), resource[1]);
		}
		Resources.UnloadUnusedAssets();
		// DAILY is mapped to the Daily resource, so a creator with m_resultId DAILY finds its
		// result object.
		Manifest()[DAILY] = new AssetPath("RewardsTests/Daily.prefab");

		m_rules = GlobalRules.Instance();
		if (!Wallet.Instance().IsReady)
		{
			Wallet.Instance().Initialize();
		}
		// The reward collector is added first, then the analytics data with the Reward ledger
		// reason that the currency test expects on each ledger entry.
		m_participant.AddData(m_granted);
		m_participant.AddData(new SpaceCatsAnalytics.AnalyticsParticipantData(0, "txn", Ledger.Reason.Reward, CatsItemType.Unknown, EconomyEventReason.OpenContainer, EconomyEventTransactionType.Loot));
	}

	public override void Dispose()
	{
		base.Dispose();
		Directory.Delete(Path.Combine(Resources.RootPath, "RewardsTests"), true);
		Resources.UnloadUnusedAssets();
		// Guarded, because nothing in the constructor creates this folder.
		if (Directory.Exists(Application.persistentDataPath))
		{
			Directory.Delete(Application.persistentDataPath, true);
		}
		Application.persistentDataPath = m_previousPath;
	}

	/// <summary>
	/// Looked up on every access instead of cached, so it always reflects the persistence manager's
	/// current player.
	/// </summary>
	static PersistManager.PlayerData Player
	{
		get { return PersistManager.Instance().GetPlayerData(); }
	}

	static void Click(Component a_target)
	{
		ExecuteEvents.Execute(a_target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
	}

	/// <summary>The battle's TurnManager with the fields its battle set-up would give it, its hero and the player's data.</summary>
	static TurnManager Battle(params (string, object)[] a_fields)
	{
		GameObject battle = new GameObject("Battle");
		battle.SetActive(false);
		TurnManager.sm_Instance = battle.AddComponent<TurnManager>();
		GameObject hero = new GameObject("Hero");
		hero.transform.SetParent(battle.transform);
		foreach ((string field, object value) in a_fields.Append(("m_pPlayerData", Player)).Append(("m_BoardBehavior", battle.AddComponent<BoardBehavior>())).Append(("m_pHeroCharacter", hero.AddComponent<HeroCharacter>())))
		{
			Set(TurnManager.sm_Instance, field, value);
		}
		return TurnManager.sm_Instance;
	}

	[Fact]
	public void CurrencyResultsCreditTheirCurrencyAndDescribeIt()
	{
		(IRewardResult, Func<CatsCurrency>, string, string)[] cases =
		{
			(new AddSCResult { m_nMinSoftCurrency = 3, m_nMaxSoftCurrency = 3 }, () => Wallet.Instance().SpaceBucks, "m_SoftCurrencyIcon", "AddSCResult"),
			(new AddSCDataPointRefResult { m_nMinSoftCurrency = 4, m_nMaxSoftCurrency = 4 }, () => Wallet.Instance().SpaceBucks, "m_SoftCurrencyIcon", "AddSCResult"),
			(new AddHCResult { m_nHardCurrency = 5 }, () => Wallet.Instance().SpaceGems, "m_HardCurrencyIcon", "AddHCResult"),
			(new AddSocialCurrencyResult { m_nMinSocialCurrency = 2, m_nMaxSocialCurrency = 2 }, () => Wallet.Instance().Social, "m_SocialCurrencyIcon", "AddSocialCurrencyResult"),
			(new AddPCResult { m_pawCoins = 6 }, () => Wallet.Instance().PawCoins, "m_PawCoinsIcon", "AddPCResult"),
			(new AddWarCryResult { m_warcryAmt = 7 }, () => Wallet.Instance().WarCry, "m_WarCryIcon", "AddWarCryResult"),
			(new AddFuelResult { m_nFuel = 8 }, () => Wallet.Instance().Fuel, "m_FuelIcon", null),
			(new AddHealthVialResult { m_nHealthVial = 9 }, () => Wallet.Instance().HealthVials, "m_HealthVialCurrencyIcon", null),
			(new AddRocketBootsResult { m_nBoots = 10 }, () => Wallet.Instance().RocketBoots, "m_RocketBootsCurrencyIcon", null),
		};
		// Each case gives a result, the currency it should credit, the GlobalRules field with its
		// icon and the ledger detail expected, null for fuel, vials and boots. Every min equals
		// its max, so the amount credited is fixed.
		foreach ((IRewardResult result, Func<CatsCurrency> currency, string icon, string ledgerTag) in cases)
		{
			decimal before = currency().Balance;
			Assert.True(((Result)result).RunResult(m_participant));

			Assert.Equal(result.GetQuantity(), currency().Balance - before);
			// The icon field is read from GlobalRules by reflection and must be the very Sprite
			// the result returns.
			Assert.Same(Assert.IsType<Sprite>(typeof(GlobalRules).GetField(icon).GetValue(m_rules)), result.GetIcon());
			Assert.False(string.IsNullOrEmpty(result.GetName()));
			Ledger.Entry entry = Exchange.Ledger.Entries.Last();
			// The data-point soft-currency result logs the same "AddSCResult" detail as the plain
			// one.
			Assert.Equal((Ledger.Reason.Reward, ledgerTag), (entry.m_info.reason, entry.m_info.gameDetails));
			Assert.Same(result, m_granted.m_rewards.Last().m_result);
		}
	}

	[Fact]
	public void ItemResultsAddTheirItemsToThePlayer()
	{
		GameObject hero = new GameObject("Hero");
		hero.SetActive(false);
		Character heroCharacter = hero.AddComponent<HeroCharacter>();
		// UserData wraps the inactive hero, which is where the queued XP lands.
		m_participant.AddData(new UserData(hero));
		int beacons = Player.Beacons;
		new AddCompanionResult { m_CompanionTID = COMPANION }.RunResult(m_participant);
		new AddEggResult { m_eggTID = EGG }.RunResult(m_participant);
		new AddResourceResult { m_resourceTID = SNACK, m_nQuantity = 3 }.RunResult(m_participant);
		new AddQuestItemResult { m_questItemTID = QUEST_ITEM, m_amount = 2 }.RunResult(m_participant);
		new AddBeaconResult { m_nBeacons = 2 }.RunResult(m_participant);
		new AddWarPlansResult { m_invasionTID = 77 }.RunResult(m_participant);
		new AddContainerResult { m_containerTID = CHEST, m_quantity = 2 }.RunResult(m_participant);
		new AddXPResult { m_nXP = 6, m_bQueueXP = true }.RunResult(m_participant);

		Assert.Equal((RarityTier.COMMON, "TID:" + COMPANION), (Player.Companions.Single().m_eRarity, Player.Companions.Single().m_sPrefabID));
		Assert.Equal(1, Player.Eggs.Single(a_egg => a_egg.m_sPrefabID == "TID:" + EGG).m_nQuantity);
		Assert.Equal(3, Player.Snacks.Single().m_nQuantity);
		Assert.Equal(2, Player.GetQuestItemCount(QUEST_ITEM));
		Assert.Equal(beacons + 2, Player.Beacons);
		Assert.Equal(new[] { 77 }, Player.WarPlanRefs);
		Assert.Equal(6, heroCharacter.QueuedXP);
		// One quantity per result in run order: companion 1, egg 1, snack 3, quest item 2, beacons
		// 2, war plans 1, containers 2, XP 6.
		Assert.Equal(new[] { 1, 1, 3, 2, 2, 1, 2, 6 }, m_granted.m_rewards.Select(a_reward => a_reward.m_quantity));
		IRewardResult companion = m_granted.m_rewards[0].m_result;
		Assert.Equal(("Blank", "Whiskers", RarityTier.COMMON), (companion.GetIcon().name, companion.GetName(), companion.GetRarity()));
	}

	[Fact]
	public void QuestItemResultsCountTheItemsHeldTowardsAQuestItemMission()
	{
		// QuestArc's goal needs 3 quest items; after 2 the first goal shows 2.
		List<Platform.MissionSystem.MissionArcProgress> arcs = MissionsTests.StartDailyArcs("RewardsTests/QuestArc");
		new AddQuestItemResult { m_questItemTID = QUEST_ITEM, m_amount = 2 }.RunResult(m_participant);
		Assert.Equal(new[] { 2 }, MissionsTests.FirstGoalCounts(arcs));
		new AddQuestItemResult { m_questItemTID = QUEST_ITEM, m_amount = 1 }.RunResult(m_participant);
		// The third item completes the mission, so the count follows the items held.
		Assert.True(arcs[0].MissionProgress[0].IsComplete);
	}

	[Fact]
	public void AddAndSpawnCompanionResultSpawnsTheNewCompanionIntoTheBattle()
	{
		// The companion is expected under the FriendSpawn1 child of the battle ground.
		GameObject ground = new GameObject("BattleGround"), spawn = new GameObject("FriendSpawn1");
		spawn.transform.SetParent(ground.transform);
		TurnManager battle = Battle(("m_BattleGround", ground));

		new AddAndSpawnCompanionResult { m_CompanionTID = COMPANION }.RunResult(m_participant);
		// Two frames let the spawn finish before it is looked up.
		Frames(2);

		CompanionCharacter spawned = spawn.GetComponentInChildren<CompanionCharacter>();
		// The spawned character shares the player's new companion record instead of a copy, and it
		// joins the battle's companion list.
		Assert.Same(Player.Companions.Single(), spawned.CompanionPersistData);
		Assert.Contains(spawned, battle.CompanionsList);
	}

	[Fact]
	public void AnEggHatchesIntoANamedCompanionOfItsRarity()
	{
		Player.AddEgg(EconomyEventTransactionType.Loot, EconomyEventReason.OpenContainer, "TID:" + EGG, 1);

		// Hatching consumes the only egg and adds a single companion.
		PersistManager.Companion companion = CompanionEgg.HatchEgg("TID:" + EGG, 0);

		Assert.Same(companion, Player.Companions.Single());
		Assert.Equal(("TID:" + COMPANION, RarityTier.COMMON, CharacterType.ATTACKER), (companion.m_sPrefabID, companion.m_eRarity, companion.m_eCharacterType));
		Assert.StartsWith("Names/", companion.m_sDisplayName);
		Assert.Empty(Player.Eggs);
	}

	[Fact]
	public void StoreCreatorsFromTheCatalogMakeTheirProducts()
	{
		Factory factory = Store.Manager.ItemFactory;
		factory.LoadCatalog("[{\"Sku\": \"daily\", \"Creator\": \"DailyRewardObjectCreator\", \"Fields\": {\"m_resultId\": " + DAILY + "}}]");
		decimal fuel = Wallet.Instance().Fuel.Balance, gems = Wallet.Instance().SpaceGems.Balance;

		// The only fuel in the Daily resource is its second entry's 3, which matches the fuel
		// gained below.
		factory.GetCreator<Store.Creator>("daily").Create(1, string.Empty, Ledger.Reason.Reward, "daily", 1);
		factory.GetCreator<Store.Creator>("spacecats.upgrade.gemboost").Create(new Store.Creator.StoreCreateParams(1, null));
		// Two packs with a "ref" argument come back as one ResultObject that holds two rewards.
		ResultObject pack = (ResultObject)factory.GetCreator<Store.Creator>("spacecats.gems.100").Create(new Store.Creator.StoreCreateParams(2, new object[] { "ref" }));

		Assert.Equal(1, m_rules.m_salvageSettings.GetUpgradePlayerIndex(3));
		// The gem gain is the combined result of the gem boost and the two gem packs created
		// above.
		Assert.Equal((3m, 250m), (Wallet.Instance().Fuel.Balance - fuel, Wallet.Instance().SpaceGems.Balance - gems));
		Assert.Equal(2, pack.Rewards.m_rewards.Count);
	}

	[Fact]
	public void RewardManagerShowsAStoryRewardWhoseChestHatchesItsEgg()
	{
		GameObject canvas = new GameObject("Canvas");
		GameObject starMap = new GameObject("StarMapUI");
		starMap.SetActive(false);
		starMap.transform.SetParent(canvas.transform, false);
		// The star map is inactive under the canvas; the loot window is expected to attach to that
		// same canvas.
		StarMapUI.Instance = starMap.AddComponent<StarMapUI>();
		SerializedList story = new SerializedList(typeof(Result));
		story.Add(new AddContainerResult { m_containerTID = CHEST });
		story.Add(new AddFuelResult { m_nFuel = 4 });
		bool closed = false;

		RewardManager.Instance().QueueReward(story);
		// The callback sets closed, which is how the test sees that the window's button finished
		// the flow.
		RewardManager.Instance().DisplayRewardDialog(() => closed = true, false, Ledger.Reason.Reward, "txn", 0);
		LootWindowUI window = LootWindowUI.Instance;
		Frames(1);
		// Opening the chest hatches the egg it holds at once, leaving a companion and no eggs.
		Click(window.GetComponentInChildren<LootContainer>());
		Frames(1);

		Assert.Same(canvas.transform, window.transform.parent);
		// Quantity labels are the only texts starting with "x", one for the chest and one for the
		// 4 fuel.
		Assert.Equal(new[] { "x1", "x4" }, window.GetComponentsInChildren<Text>().Where(a_text => a_text.text.StartsWith("x")).Select(a_text => a_text.text));
		Assert.Equal("TID:" + COMPANION, Player.Companions.Single().m_sPrefabID);
		Assert.Empty(Player.Eggs);
		Click(window.GetComponentInChildren<Button>());
		Frames(1);
		Assert.True(closed);
		Assert.Null(LootWindowUI.Instance);
	}

	[Fact]
	public void TheLootWheelChargesASpinAndPaysTheSectionItStopsOn()
	{
		Object.Instantiate(Resources.Load<GameObject>("RewardsTests/Hud"));
		// The five extra gems cover the wheel's spin cost of 5 from the VendingMachine resource,
		// whatever the balance was before.
		Wallet.Instance().SpaceGems.Add(5, CatsCurrencyHelper.CreatePurchaseInfo(Ledger.Reason.Gift));
		decimal gems = Wallet.Instance().SpaceGems.Balance;
		GameObject machine = Object.Instantiate(Resources.Load<GameObject>("RewardsTests/VendingMachine"));
		Frames(2);
		LootWheelUI wheel = machine.GetComponentInChildren<LootWheelUI>();

		Click(wheel.transform.Find("UI/Spin"));
		// 600 frames give the wheel time to spin and stop.
		Frames(600);

		Assert.Equal((gems - 5, 1), (Wallet.Instance().SpaceGems.Balance, Player.Snacks.Single().m_nQuantity));
		float angle = wheel.transform.Find("UI/Wheel").rotation.eulerAngles.z;
		LootWheelSection stoppedOn = wheel.GetComponentsInChildren<LootWheelSection>().Single(a_section => a_section.IsInSection(angle));
		// The rounded stop angle must be one of the section's listed ending angles, not just an
		// angle somewhere inside it.
		Assert.Contains(Mathf.Round(angle), stoppedOn.EndingAngles);
		Assert.Equal("x1", LootWindowUI.Instance.GetComponentsInChildren<Text>().Single(a_text => a_text.text.StartsWith("x")).text);
		Click(LootWindowUI.Instance.GetComponentInChildren<Button>());
		Frames(1);
		Assert.Equal(LootWheelUI.LootWheelState.WaitingForUser, wheel.m_currState);
		// Closing the loot window returns the wheel to WaitingForUser and records the spin in the
		// first vending entry.
		Assert.True(m_rules.VendingData[0].m_userSpun);
	}

	[Fact]
	public void TheVictoryScreenOpensTheMapsLootAndPaysEachMapBonusOnce()
	{
		Object.Instantiate(Resources.Load<GameObject>("RewardsTests/Hud"));
		GameObject spot = new GameObject("TreasureSpawn"), center = new GameObject("CenterSpawn");
		Image fade = new GameObject("Fade").AddComponent<Image>();
		fade.transform.SetParent(new GameObject("FadeOverlays").transform);
		// The same fade image fills both overlay slots; the map win pays 20 soft and 3 hard
		// currency.
		Battle(("m_TreasureSpawnPoints", new List<GameObject> { spot }), ("m_centerMostSpawnPoint", center), ("m_FadeOverlays", new[] { fade, fade }), ("m_MapWinSC", 20f), ("m_MapWinHC", 3f));
		Player.m_pEncounterMap = new PersistManager.EncounterMap();
		Player.m_pEncounterMap.m_lootCollected.Add("TID:" + CHEST);
		decimal bucks = Wallet.Instance().SpaceBucks.Balance, gems = Wallet.Instance().SpaceGems.Balance;
		GameObject screen = Object.Instantiate(AssetCacher.Instance().CacheAsset(972554478));
		Button proceed = screen.GetComponentInChildren<Button>(true);
		PopupCondition[] tutorials = { new ContainerOpenedCondition(), new XpScreenOpenedCondition() };
		// Both tutorial conditions start watching before the screen opens, and both must be
		// satisfied at the end.
		Array.ForEach(tutorials, a_condition => a_condition.Start(center));
		Frames(2);

		// The map's loot chest appears at the treasure spot and two containers at the centre; each
		// is opened and the screen moved on in turn.
		foreach (GameObject container in new[] { spot, center, center })
		{
			Click(container.GetComponentInChildren<LootContainer>());
			Frames(100);
			Click(proceed);
			Frames(40);
		}

		Assert.Equal("TID:" + COMPANION, Player.Companions.Single().m_sPrefabID);
		// The bonus is paid once, 20 bucks and 3 gems, even though several containers were opened.
		Assert.Equal((bucks + 20, gems + 3), (Wallet.Instance().SpaceBucks.Balance, Wallet.Instance().SpaceGems.Balance));
		Assert.True(Player.m_pEncounterMap.m_mapCompleteRewardsGiven);
		Assert.Empty(Player.m_pEncounterMap.m_lootCollected);
		// Compared with == so Unity's destroyed-object check applies.
		Assert.True(screen == null);
		Assert.All(tutorials, a_condition => Assert.True(a_condition.IsSatisfied()));
	}

	[Fact]
	public void WinningAMapThroughEndMapPaysItsBonusOnceAndItsMissionsSeeTheCompletion()
	{
		const int MAP = 9011;
		// The arc's goal needs two completions of MAP.
		File.WriteAllText(Path.Combine(Resources.RootPath, "RewardsTests", "MapArc.json"), "{\"type\": \"Platform.MissionSystem.MissionArcTemplate\", \"fields\": {\"m_repeatType\": \"DAILY\", \"m_missions\": [{\"m_goals\": [{\"m_eventName\": \"CompleteEncounterMap\", \"m_eventCount\": 2,"
			+ "\"m_requirements\": {\"m_requirements\": {\"m_list\": [{\"$type\": \"CompletedEncounterMapRequirement\", \"m_encounterMapID\": " + MAP + "}]}}}]}]}}");
		List<Platform.MissionSystem.MissionArcProgress> arcs = MissionsTests.StartDailyArcs("RewardsTests/MapArc");
		decimal bucks = Wallet.Instance().SpaceBucks.Balance, gems = Wallet.Instance().SpaceGems.Balance;
		// Each win gets a fresh HUD, centre spawn and encounter map for MAP; the assertions check
		// that the bonus paid on the first win doesn't grow on the second.
		for (int win = 1; win <= 2; ++win)
		{
			Object.Instantiate(Resources.Load<GameObject>("RewardsTests/Hud"));
			GameObject center = new GameObject("CenterSpawn");
			Image fade = new GameObject("Fade").AddComponent<Image>();
			fade.transform.SetParent(new GameObject("FadeOverlays").transform);
			Player.m_pEncounterMap = new PersistManager.EncounterMap { m_nEncounterMapID = MAP };
			Battle(("m_MapTID", MAP), ("m_MapUI", new GameObject("MapUI").AddComponent<MapUI>()), ("m_ScreenTop", new GameObject("ScreenTop")), ("m_TreasureSpawnPoints", new List<GameObject>()),
				("m_centerMostSpawnPoint", center), ("m_FadeOverlays", new[] { fade, fade }), ("m_MapWinSC", 20f), ("m_MapWinHC", 3f)).EndMap(BattleLeaveReason.WIN, false, true, BattleLeaveReason.WIN);
			// EndMap reports the completion straight away, so the goal count equals the number of
			// wins before any frames pass.
			Assert.Equal(win, MissionsTests.FirstGoalCounts(arcs)[0]);
			Frames(10);
			// At most two centre containers are opened, and the loop stops early once none is
			// left.
			for (int bonus = 0; bonus < 2 && center.GetComponentInChildren<LootContainer>() != null; ++bonus)
			{
				Click(center.GetComponentInChildren<LootContainer>());
				Frames(100);
				Click(Object.FindObjectOfType<VictoryRewardsUI>().GetComponentInChildren<Button>(true));
				Frames(40);
			}
			Frames(200);
			Assert.Null(Object.FindObjectOfType<VictoryRewardsUI>());
			// After the second win the totals are still +20 bucks and +3 gems, so the map bonus is
			// paid once.
			Assert.Equal((bucks + 20, gems + 3), (Wallet.Instance().SpaceBucks.Balance, Wallet.Instance().SpaceGems.Balance));
			Assert.True(Player.HasCompletedEncounter(MAP));
		}
	}
}
