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
	const int COMPANION = 9001, EGG = 9002, NAMES = 9003, SNACK = 9004, QUEST_ITEM = 9005, EGG_TABLE = 9006, EGG_CHEST = 9007, SNACK_TABLE = 9008, PACK = 9009, DAILY = 9010;

	// Content prefabs as the game's data would hold them, written beside the shipped resources for a test's run.
	static readonly string[][] sm_resources =
	{
		new[] { "Icon", "{\"type\": \"Sprite\"}" },
		new[] { "Rules", "{\"components\": [{\"type\": \"GlobalRules\", \"fields\": {\"m_salvageSettings\": {\"m_gemBoost\": {\"m_id\": 3, \"m_upgradeInfo\": [{}, {\"m_upgradeModifier\": 2}]}}}}]}" },
		new[] { "Companion", "{\"components\": [{\"type\": \"CompanionCharacter\", \"fields\": {\"m_Icon\": {\"resource\": \"RewardsTests/Icon\"}, \"m_eRarity\": \"RARE\", \"m_sDisplayName\": {\"m_localizationKey\": \"Whiskers\"}}}]}" },
		new[] { "Egg", "{\"components\": [" + Tid(EGG) + ", {\"type\": \"CompanionEgg\", \"fields\": {\"m_eRarity\": \"EPIC\", \"m_iNameList\": " + NAMES + ", \"m_Prefabs\": [{\"m_iCompanionPrefab\": " + COMPANION + ", \"m_nChance\": 1, \"m_nEvolution\": 2}]}}]}" },
		new[] { "Names", "{\"components\": [{\"type\": \"NameList\", \"fields\": {\"m_names\": [{\"m_localizationSection\": \"Names\", \"m_localizationKey\": \"Tom\"}]}}]}" },
		new[] { "Snack", "{\"components\": [" + Tid(SNACK) + ", {\"type\": \"Snack\", \"fields\": {\"m_snackIcon\": {\"resource\": \"RewardsTests/Icon\"}, \"m_rarity\": \"COMMON\"}}]}" },
		new[] { "QuestItem", "{\"components\": [" + Tid(QUEST_ITEM) + ", {\"type\": \"QuestItemBehavior\"}]}" },
		new[] { "QuestArc", "{\"type\": \"Platform.MissionSystem.MissionArcTemplate\", \"fields\": {\"m_repeatType\": \"DAILY\", \"m_missions\": [{\"m_goals\": [{\"m_eventName\": \"QuestItem\", \"m_eventCount\": 3,"
			+ "\"m_requirements\": {\"m_requirements\": {\"m_list\": [{\"$type\": \"QuestItemRequirement\", \"m_QuestItemTID\": " + QUEST_ITEM + "}]}}}]}]}}" },
		new[] { "EggTable", "{\"components\": [{\"type\": \"LootTable\", \"fields\": {\"m_loot\": {\"m_results\": {\"m_list\": [{\"$type\": \"AddEggResult\", \"m_eggTID\": " + EGG + "}]}}}}]}" },
		new[] { "EggChest", "{\"components\": [" + Tid(EGG_CHEST) + ", {\"type\": \"LootContainer\", \"fields\": {\"m_lootTableTID\": " + EGG_TABLE + "}}]}" },
		new[] { "SnackTable", "{\"components\": [{\"type\": \"LootTable\", \"fields\": {\"m_loot\": {\"m_results\": {\"m_list\": [{\"$type\": \"AddResourceResult\", \"m_resourceTID\": " + SNACK + "}]}}}}]}" },
		new[] { "Pack", "{\"components\": [" + Tid(PACK) + ", {\"type\": \"ResultObject\", \"fields\": {\"m_ResultList\": {\"m_results\": {\"m_list\": [{\"$type\": \"AddSCResult\", \"m_nMinSoftCurrency\": 7, \"m_nMaxSoftCurrency\": 7}]}}}}]}" },
		new[] { "Daily", "{\"components\": [{\"type\": \"DailyRewardResultObject\", \"fields\": {\"m_dailyRewardObjects\": [{}, {\"m_ResultList\": {\"m_results\": {\"m_list\": [{\"$type\": \"AddFuelResult\", \"m_nFuel\": 3}]}}}]}}]}" },
		new[] { "Hud", "{\"components\": [{\"type\": \"HudController\", \"enabled\": false, \"fields\": {\"m_BackButtonAnchor\": {\"ref\": \"Back\"}, \"m_StoreButtonAnchor\": {\"ref\": \"Store\"}, \"m_HomeButtonAnchor\": {\"ref\": \"Home\"}, \"m_LeaveMapButtonAnchor\": {\"ref\": \"Leave\"}, \"m_TreasureWidget\": {\"ref\": \"Treasure\", \"type\": \"TreasureWidgetUI\"}}}, {\"type\": \"CurrencyDisplayUI\"}], \"children\": [{\"name\": \"Back\"}, {\"name\": \"Store\"}, {\"name\": \"Home\"}, {\"name\": \"Leave\"}, {\"name\": \"Treasure\", \"components\": [{\"type\": \"TreasureWidgetUI\", \"enabled\": false}]}]}" },
		new[] { "VendingMachine", "{\"components\": [{\"type\": \"VendingMachineWindow\", \"fields\": {\"m_lootWheelPrefab\": {\"resource\": \"rewards/LootWheel\"}, \"m_spinCost\": 5, \"m_lootTableTIDs\": [" + string.Join(", ", Enumerable.Repeat(SNACK_TABLE, 5)) + "]}}]}" },
	};
	static readonly int[] sm_tids = { COMPANION, EGG, NAMES, SNACK, QUEST_ITEM, EGG_TABLE, EGG_CHEST, SNACK_TABLE, PACK, DAILY };
	static readonly string[] sm_prefabs = { "Companion", "Egg", "Names", "Snack", "QuestItem", "EggTable", "EggChest", "SnackTable", "Pack", "Daily" };

	readonly string m_previousPath = Application.persistentDataPath;
	readonly string m_manifest = File.ReadAllText(ManifestPath);
	readonly GlobalRules m_rules;
	readonly EventParticipant m_participant = new EventParticipant();
	readonly RewardData m_granted = new RewardData();

	static string ManifestPath
	{
		get { return Path.Combine(Resources.RootPath, "AssetManifestJSON.txt"); }
	}

	static string Tid(int a_tid)
	{
		return "{\"type\": \"TemplateID\", \"fields\": {\"m_TemplateID\": {\"m_uniqueID\": " + a_tid + "}}}";
	}

	public RewardsTests()
	{
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "RewardsTests-" + Guid.NewGuid());
		Directory.CreateDirectory(Path.Combine(Resources.RootPath, "RewardsTests"));
		foreach (string[] resource in sm_resources)
		{
			File.WriteAllText(Path.Combine(Resources.RootPath, "RewardsTests", resource[0] + ".json"), resource[1]);
		}
		File.WriteAllText(ManifestPath, m_manifest.TrimEnd().TrimEnd('}') + string.Concat(sm_tids.Select((a_tid, a_i) => ",\"" + a_tid + "\": \"RewardsTests/" + sm_prefabs[a_i] + ".prefab\"")) + "}");
		Resources.UnloadUnusedAssets();

		m_rules = Object.Instantiate(Resources.Load<GameObject>("RewardsTests/Rules")).GetComponent<GlobalRules>();
		foreach (string icon in new[] { "m_SoftCurrencyIcon", "m_HardCurrencyIcon", "m_SocialCurrencyIcon", "m_PawCoinsIcon", "m_WarCryIcon", "m_FuelIcon", "m_HealthVialCurrencyIcon", "m_RocketBootsCurrencyIcon" })
		{
			typeof(GlobalRules).GetField(icon).SetValue(m_rules, new Sprite { name = icon });
		}
		if (!Wallet.Instance().IsReady)
		{
			Wallet.Instance().Initialize();
		}
		m_participant.AddData(m_granted);
		m_participant.AddData(new SpaceCatsAnalytics.AnalyticsParticipantData(0, "txn", Ledger.Reason.Reward, CatsItemType.Unknown, EconomyEventReason.OpenContainer, EconomyEventTransactionType.Loot));
	}

	public override void Dispose()
	{
		base.Dispose();
		File.WriteAllText(ManifestPath, m_manifest);
		Directory.Delete(Path.Combine(Resources.RootPath, "RewardsTests"), true);
		Resources.UnloadUnusedAssets();
		if (Directory.Exists(Application.persistentDataPath))
		{
			Directory.Delete(Application.persistentDataPath, true);
		}
		Application.persistentDataPath = m_previousPath;
	}

	static PersistManager.PlayerData Player
	{
		get { return PersistManager.Instance().GetPlayerData(); }
	}

	static void Click(Component a_target)
	{
		ExecuteEvents.Execute(a_target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
	}

	/// <summary>The battle's TurnManager with the fields its battle set-up would give it, and the player's data.</summary>
	static TurnManager Battle(params (string, object)[] a_fields)
	{
		GameObject battle = new GameObject("Battle");
		battle.SetActive(false);
		TurnManager.sm_Instance = battle.AddComponent<TurnManager>();
		foreach ((string field, object value) in a_fields.Append(("m_pPlayerData", Player)).Append(("m_BoardBehavior", battle.AddComponent<BoardBehavior>())))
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
		foreach ((IRewardResult result, Func<CatsCurrency> currency, string icon, string ledgerTag) in cases)
		{
			decimal before = currency().Balance;
			Assert.True(((Result)result).RunResult(m_participant));

			Assert.Equal(result.GetQuantity(), currency().Balance - before);
			Assert.Equal(icon, result.GetIcon().name);
			Assert.False(string.IsNullOrEmpty(result.GetName()));
			Ledger.Entry entry = Exchange.Ledger.Entries.Last();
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
		m_participant.AddData(new UserData(hero));
		int beacons = Player.Beacons;
		new AddCompanionResult { m_CompanionTID = COMPANION }.RunResult(m_participant);
		new AddEggResult { m_eggTID = EGG }.RunResult(m_participant);
		new AddResourceResult { m_resourceTID = SNACK, m_nQuantity = 3 }.RunResult(m_participant);
		new AddQuestItemResult { m_questItemTID = QUEST_ITEM, m_amount = 2 }.RunResult(m_participant);
		new AddBeaconResult { m_nBeacons = 2 }.RunResult(m_participant);
		new AddWarPlansResult { m_invasionTID = 77 }.RunResult(m_participant);
		new AddContainerResult { m_containerTID = EGG_CHEST, m_quantity = 2 }.RunResult(m_participant);
		new AddXPResult { m_nXP = 6, m_bQueueXP = true }.RunResult(m_participant);

		Assert.Equal((RarityTier.RARE, "TID:" + COMPANION), (Player.Companions.Single().m_eRarity, Player.Companions.Single().m_sPrefabID));
		Assert.Equal(1, Player.Eggs.Single(a_egg => a_egg.m_sPrefabID == "TID:" + EGG).m_nQuantity);
		Assert.Equal(3, Player.Snacks.Single().m_nQuantity);
		Assert.Equal(2, Player.GetQuestItemCount(QUEST_ITEM));
		Assert.Equal(beacons + 2, Player.Beacons);
		Assert.Equal(new[] { 77 }, Player.WarPlanRefs);
		Assert.Equal(6, heroCharacter.QueuedXP);
		Assert.Equal(new[] { 1, 1, 3, 2, 2, 1, 2, 6 }, m_granted.m_rewards.Select(a_reward => a_reward.m_quantity));
		IRewardResult companion = m_granted.m_rewards[0].m_result;
		Assert.Equal(("Icon", "Whiskers", RarityTier.RARE), (companion.GetIcon().name, companion.GetName(), companion.GetRarity()));
	}

	[Fact]
	public void QuestItemResultsCountTheItemsHeldTowardsAQuestItemMission()
	{
		List<Platform.MissionSystem.MissionArcProgress> arcs = MissionsTests.StartDailyArcs("RewardsTests/QuestArc");
		new AddQuestItemResult { m_questItemTID = QUEST_ITEM, m_amount = 2 }.RunResult(m_participant);
		Assert.Equal(new[] { 2 }, MissionsTests.FirstGoalCounts(arcs));
		new AddQuestItemResult { m_questItemTID = QUEST_ITEM, m_amount = 1 }.RunResult(m_participant);
		Assert.True(arcs[0].MissionProgress[0].IsComplete);
	}

	[Fact]
	public void AddAndSpawnCompanionResultSpawnsTheNewCompanionIntoTheBattle()
	{
		GameObject ground = new GameObject("BattleGround"), spawn = new GameObject("FriendSpawn1");
		spawn.transform.SetParent(ground.transform);
		TurnManager battle = Battle(("m_BattleGround", ground));

		new AddAndSpawnCompanionResult { m_CompanionTID = COMPANION }.RunResult(m_participant);
		Frames(2);

		CompanionCharacter spawned = spawn.GetComponentInChildren<CompanionCharacter>();
		Assert.Same(Player.Companions.Single(), spawned.CompanionPersistData);
		Assert.Contains(spawned, battle.CompanionsList);
	}

	[Fact]
	public void AnEggHatchesIntoANamedCompanionOfItsRarity()
	{
		Player.AddEgg(EconomyEventTransactionType.Loot, EconomyEventReason.OpenContainer, "TID:" + EGG, 1);

		PersistManager.Companion companion = CompanionEgg.HatchEgg("TID:" + EGG, 0);

		Assert.Same(companion, Player.Companions.Single());
		Assert.Equal(("TID:" + COMPANION, RarityTier.EPIC, 2, "Names/Tom"), (companion.m_sPrefabID, companion.m_eRarity, companion.CurrentEvolution, companion.m_sDisplayName));
		Assert.Empty(Player.Eggs);
	}

	[Fact]
	public void StoreCreatorsFromTheCatalogMakeTheirProducts()
	{
		Factory factory = Store.Manager.ItemFactory;
		factory.LoadCatalog("[{\"Sku\": \"pack\", \"Creator\": \"ResultObjectCreator\", \"Fields\": {\"m_resultId\": " + PACK + "}},"
			+ "{\"Sku\": \"daily\", \"Creator\": \"DailyRewardObjectCreator\", \"Fields\": {\"m_resultId\": " + DAILY + "}},"
			+ "{\"Sku\": \"boost\", \"Creator\": \"UpgradeCreator\", \"Fields\": {\"m_type\": \"GEMBOOSTER\", \"m_id\": 3}}]");
		decimal bucks = Wallet.Instance().SpaceBucks.Balance, fuel = Wallet.Instance().Fuel.Balance, gems = Wallet.Instance().SpaceGems.Balance;

		ResultObject pack = (ResultObject)factory.GetCreator<Store.Creator>("pack").Create(new Store.Creator.StoreCreateParams(2, new object[] { "ref" }));
		factory.GetCreator<Store.Creator>("daily").Create(1, string.Empty, Ledger.Reason.Reward, "daily", 1);
		factory.GetCreator<Store.Creator>("boost").Create(new Store.Creator.StoreCreateParams(1, null));
		factory.GetCreator<Store.Creator>("spacecats.gems.100").Create(new Store.Creator.StoreCreateParams(1, new object[] { "ref" }));

		Assert.Equal((14m, 3m, 200m), (Wallet.Instance().SpaceBucks.Balance - bucks, Wallet.Instance().Fuel.Balance - fuel, Wallet.Instance().SpaceGems.Balance - gems));
		Assert.Equal(2, pack.Rewards.m_rewards.Count);
		Assert.Equal(2.0f, m_rules.m_salvageSettings.GetPlayerGemBoostUpgrade().UpgradeModifier);
	}

	[Fact]
	public void RewardManagerShowsAStoryRewardWhoseChestHatchesItsEgg()
	{
		GameObject canvas = new GameObject("Canvas");
		GameObject starMap = new GameObject("StarMapUI");
		starMap.SetActive(false);
		starMap.transform.SetParent(canvas.transform, false);
		StarMapUI.Instance = starMap.AddComponent<StarMapUI>();
		SerializedList story = new SerializedList(typeof(Result));
		story.Add(new AddContainerResult { m_containerTID = EGG_CHEST });
		story.Add(new AddFuelResult { m_nFuel = 4 });
		bool closed = false;

		RewardManager.Instance().QueueReward(story);
		RewardManager.Instance().DisplayRewardDialog(() => closed = true, false, Ledger.Reason.Reward, "txn", 0);
		LootWindowUI window = LootWindowUI.Instance;
		Frames(1);
		Click(window.GetComponentInChildren<LootContainer>());
		Frames(1);

		Assert.Same(canvas.transform, window.transform.parent);
		Assert.Equal(new[] { "x1", "x4" }, window.GetComponentsInChildren<Text>().Where(a_text => a_text.text.StartsWith("x")).Select(a_text => a_text.text));
		Assert.Equal(RarityTier.EPIC, Player.Companions.Single().m_eRarity);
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
		Wallet.Instance().SpaceGems.Add(5, CatsCurrencyHelper.CreatePurchaseInfo(Ledger.Reason.Gift));
		decimal gems = Wallet.Instance().SpaceGems.Balance;
		GameObject machine = Object.Instantiate(Resources.Load<GameObject>("RewardsTests/VendingMachine"));
		Frames(2);
		LootWheelUI wheel = machine.GetComponentInChildren<LootWheelUI>();

		Click(wheel.transform.Find("UI/Spin"));
		Frames(600);

		Assert.Equal((gems - 5, 1), (Wallet.Instance().SpaceGems.Balance, Player.Snacks.Single().m_nQuantity));
		float angle = wheel.transform.Find("UI/Wheel").rotation.eulerAngles.z;
		LootWheelSection stoppedOn = wheel.GetComponentsInChildren<LootWheelSection>().Single(a_section => a_section.IsInSection(angle));
		Assert.Contains(Mathf.Round(angle), stoppedOn.EndingAngles);
		Assert.Equal("x1", LootWindowUI.Instance.GetComponentsInChildren<Text>().Single(a_text => a_text.text.StartsWith("x")).text);
		Click(LootWindowUI.Instance.GetComponentInChildren<Button>());
		Frames(1);
		Assert.Equal(LootWheelUI.LootWheelState.WaitingForUser, wheel.m_currState);
		Assert.True(m_rules.VendingData[0].m_userSpun);
	}

	[Fact]
	public void TheVictoryScreenOpensTheMapsLootAndPaysEachMapBonusOnce()
	{
		Object.Instantiate(Resources.Load<GameObject>("RewardsTests/Hud"));
		GameObject spot = new GameObject("TreasureSpawn"), center = new GameObject("CenterSpawn");
		Image fade = new GameObject("Fade").AddComponent<Image>();
		fade.transform.SetParent(new GameObject("FadeOverlays").transform);
		Battle(("m_TreasureSpawnPoints", new List<GameObject> { spot }), ("m_centerMostSpawnPoint", center), ("m_FadeOverlays", new[] { fade, fade }), ("m_MapWinSC", 20f), ("m_MapWinHC", 3f));
		Player.m_pEncounterMap = new PersistManager.EncounterMap();
		Player.m_pEncounterMap.m_lootCollected.Add("TID:" + EGG_CHEST);
		decimal bucks = Wallet.Instance().SpaceBucks.Balance, gems = Wallet.Instance().SpaceGems.Balance;
		GameObject screen = Object.Instantiate(AssetCacher.Instance().CacheAsset(972554478));
		Button proceed = screen.GetComponentInChildren<Button>(true);
		PopupCondition[] tutorials = { new ContainerOpenedCondition(), new XpScreenOpenedCondition() };
		Array.ForEach(tutorials, a_condition => a_condition.Start(center));
		Frames(2);

		foreach (GameObject container in new[] { spot, center, center })
		{
			Click(container.GetComponentInChildren<LootContainer>());
			Frames(100);
			Click(proceed);
			Frames(40);
		}

		Assert.Equal(RarityTier.EPIC, Player.Companions.Single().m_eRarity);
		Assert.Equal((bucks + 20, gems + 3), (Wallet.Instance().SpaceBucks.Balance, Wallet.Instance().SpaceGems.Balance));
		Assert.True(Player.m_pEncounterMap.m_mapCompleteRewardsGiven);
		Assert.Empty(Player.m_pEncounterMap.m_lootCollected);
		Assert.True(screen == null);
		Assert.All(tutorials, a_condition => Assert.True(a_condition.IsSatisfied()));
	}

	[Fact]
	public void WinningAMapThroughEndMapPaysItsBonusOnceAndItsMissionsSeeTheCompletion()
	{
		const int MAP = 9011;
		File.WriteAllText(Path.Combine(Resources.RootPath, "RewardsTests", "MapArc.json"), "{\"type\": \"Platform.MissionSystem.MissionArcTemplate\", \"fields\": {\"m_repeatType\": \"DAILY\", \"m_missions\": [{\"m_goals\": [{\"m_eventName\": \"CompleteEncounterMap\", \"m_eventCount\": 2,"
			+ "\"m_requirements\": {\"m_requirements\": {\"m_list\": [{\"$type\": \"CompletedEncounterMapRequirement\", \"m_encounterMapID\": " + MAP + "}]}}}]}]}}");
		List<Platform.MissionSystem.MissionArcProgress> arcs = MissionsTests.StartDailyArcs("RewardsTests/MapArc");
		decimal bucks = Wallet.Instance().SpaceBucks.Balance, gems = Wallet.Instance().SpaceGems.Balance;
		for (int win = 1; win <= 2; ++win)
		{
			Object.Instantiate(Resources.Load<GameObject>("RewardsTests/Hud"));
			GameObject center = new GameObject("CenterSpawn");
			Image fade = new GameObject("Fade").AddComponent<Image>();
			fade.transform.SetParent(new GameObject("FadeOverlays").transform);
			Player.m_pEncounterMap = new PersistManager.EncounterMap { m_nEncounterMapID = MAP };
			Battle(("m_MapTID", MAP), ("m_pHeroCharacter", new GameObject("Hero").AddComponent<HeroCharacter>()), ("m_MapUI", new GameObject("MapUI").AddComponent<MapUI>()), ("m_ScreenTop", new GameObject("ScreenTop")), ("m_TreasureSpawnPoints", new List<GameObject>()),
				("m_centerMostSpawnPoint", center), ("m_FadeOverlays", new[] { fade, fade }), ("m_MapWinSC", 20f), ("m_MapWinHC", 3f)).EndMap(BattleLeaveReason.WIN, false, true, BattleLeaveReason.WIN);
			Assert.Equal(win, MissionsTests.FirstGoalCounts(arcs)[0]);
			Frames(10);
			for (int bonus = 0; bonus < 2 && center.GetComponentInChildren<LootContainer>() != null; ++bonus)
			{
				Click(center.GetComponentInChildren<LootContainer>());
				Frames(100);
				Click(Object.FindObjectOfType<VictoryRewardsUI>().GetComponentInChildren<Button>(true));
				Frames(40);
			}
			Frames(200);
			Assert.Null(Object.FindObjectOfType<VictoryRewardsUI>());
			Assert.Equal((bucks + 20, gems + 3), (Wallet.Instance().SpaceBucks.Balance, Wallet.Instance().SpaceGems.Balance));
			Assert.True(Player.HasCompletedEncounter(MAP));
		}
	}
}
