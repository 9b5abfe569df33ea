/*
 * Drives the mission system, the requirements and conditions that missions and tutorials test, and
 * the quest, banner, tutorial, cinematic and other screens, frame by frame through SceneTest. The
 * constructor points the save folder at a fresh temporary directory, clears queued mission
 * notifications, creates a _GlobalScripts object with GlobalRules, makes sure the wallet is ready
 * and records the name of every scene loaded. Prefabs and templates are built from JSON by Write,
 * which stores them under a MissionsTests resource folder and keeps their paths for Dispose to
 * delete. Manager joins Arc and Mission into a MissionManager with one story arc (ID 1) and one
 * daily arc (ID 2). Tutorials builds a TutorialManager with one popup controller per start
 * condition, and AssertReady checks them. MapTests also calls StartDailyArcs and FirstGoalCounts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Platform.MissionSystem;
using Platform.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

using Object = UnityEngine.Object;

/// <summary>
/// IDisposable is listed again here so that the interface call made after each test reaches this
/// class's Dispose.
/// </summary>
public class MissionsTests : SceneTest, IDisposable
{
	/// <summary>
	/// One instance of each mission event; the first test builds one goal per event name, and the
	/// quest window test finds events by name here.
	/// </summary>
	static readonly IMissionEvent[] sm_events =
	{
		new KillEvent(), new OpenEggEvent(), new OpenTreasureChestEvent(), new OpenTreatPlatterEvent(), new RescueCatEvent(), new StardustCreatedEvent(),
		new QuestItemEvent(), new CompanionDestroyedEvent(), new CompleteEncounterMapEvent(), new CompleteExploreEvent(), new DefeatPrimaryTargetEvent(),
	};

	readonly string m_previousPath = Application.persistentDataPath;
	/// <summary>
	/// Files written by Write, deleted by Dispose.
	/// </summary>
	readonly List<string> m_written = new List<string>();
	/// <summary>
	/// Filled by OnSceneLoaded; the cinematic and communications tests compare it with the scenes
	/// they expect to be loaded.
	/// </summary>
	readonly List<string> m_loadedScenes = new List<string>();
	/// <summary>
	/// The player data as of construction; a test that restarts the engine fetches the player data
	/// again instead of using this.
	/// </summary>
	readonly PersistManager.PlayerData m_player;

	public MissionsTests()
	{
		// A new GUID folder per test keeps each test's saves apart.
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "MissionsTests-" + Guid.NewGuid());
		// Emptied so that notification checks see only what this test queued.
		MissionNotificationManager.Instance().ClearAllNotifications();
		GlobalRules rules = new GameObject("_GlobalScripts").AddComponent<GlobalRules>();
		// GlobalRules gets a soft currency icon before any reward is shown.
		rules.m_SoftCurrencyIcon = new Sprite();
		// The wallet is initialized only once; it may already be ready from an earlier test.
		if (!Wallet.Instance().IsReady)
		{
			Wallet.Instance().Initialize();
		}
		m_player = PersistManager.Instance().GetPlayerData();
		// Removed again in Dispose, so a handler left from this test does not record scenes for
		// the next.
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	void OnSceneLoaded(Scene a_scene, LoadSceneMode a_mode)
	{
		m_loadedScenes.Add(a_scene.name);
	}

	/// <summary>
	/// Hides rather than overrides the base method, so it calls base.Dispose itself; because the
	/// class lists IDisposable again, a call through the interface still reaches it.
	/// </summary>
	public new void Dispose()
	{
		base.Dispose();
		SceneManager.sceneLoaded -= OnSceneLoaded;
		// Undoes tests that take the device offline or change the frame time.
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Engine.FrameTime = 1.0f / 60.0f;
		// Writing the same name twice records its path twice; File.Delete does not throw for a
		// file that is already gone.
		m_written.ForEach(File.Delete);
		Resources.UnloadUnusedAssets();
		// Deleted while the path still points at the temporary folder, before the old path is
		// restored.
		Directory.Delete(Application.persistentDataPath, true);
		Application.persistentDataPath = m_previousPath;
	}

	/// <summary>Writes a resource beside the shipped ones for this test; returns its path.</summary>
	string Write(string a_name, string a_json)
	{
		string path = Path.Combine(Resources.RootPath, "MissionsTests", a_name + ".json");
		// Creates MissionsTests the first time and does nothing once it exists.
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, a_json);
		m_written.Add(path);
		// The path without extension, as Resources.Load takes it: Write("Gem", ...) returns
		// "MissionsTests/Gem".
		return "MissionsTests/" + a_name;
	}

	GameObject Prefab(string a_name, string a_json)
	{
		// Returns the loaded template, not an instance; tests instantiate it when they need a live
		// object.
		return Resources.Load<GameObject>(Write(a_name, a_json));
	}

	string Arc(int a_id, string a_repeat, string a_missions)
	{
		// Writes the arc template as "Arc" plus its ID and returns a JSON object that refers to
		// it: Arc(2, "DAILY", m) writes MissionsTests/Arc2.json.
		return "{\"m_pAsset\": {\"resource\": \"" + Write("Arc" + a_id, "{\"type\": \"MissionArcTemplate\", \"fields\": {\"m_arcID\": " + a_id + ", \"m_repeatType\": \"" + a_repeat + "\", \"m_missions\": [" + a_missions + "]}}") + "\"}}";
	}

	static string Mission(string a_event, int a_count, string a_rewardList, int a_reward)
	{
		// One goal counting a_count events of a_event, with a reward list named a_rewardList
		// holding one soft-currency result whose minimum and maximum are both a_reward, so the
		// payout is exactly a_reward.
		return "{\"m_goals\": [{\"m_eventName\": \"" + a_event + "\", \"m_eventCount\": " + a_count + "}], \"" + a_rewardList
			+ "\": {\"m_results\": {\"m_list\": [{\"$type\": \"AddSCResult\", \"m_nMinSoftCurrency\": " + a_reward + ", \"m_nMaxSoftCurrency\": " + a_reward + "}]}}}";
	}

	/// <summary>A mission manager whose story arc and one daily arc hold a_story and a_daily.</summary>
	MissionManager Manager(string a_story, string a_daily, string a_bonus = "")
	{
		// The story arc list holds arc 1 (repeat NEVER); the single daily grab bag holds arc 2
		// (repeat DAILY); a_bonus goes into m_MissionResults, and the empty default leaves that
		// list empty.
		string json = "{\"components\": [{\"type\": \"MissionManager\", \"fields\": {\"m_storyMissionArcList\": {\"m_pAsset\": {\"m_missionArcs\": [" + Arc(1, "NEVER", a_story)
			+ "]}}, \"m_dailyMissionGrabBags\": {\"m_pAsset\": {\"m_MissionGrabBags\": [{\"m_pAsset\": {\"m_missionArcs\": [{\"m_missionArc\": " + Arc(2, "DAILY", a_daily)
			+ "}]}}], \"m_MissionResults\": [" + a_bonus + "]}}}}]}";
		MissionManager manager = Object.Instantiate(Prefab("Missions", json)).GetComponent<MissionManager>();
		// Called right after instantiating, as every manager in these tests is, before any event
		// is raised.
		manager.ValidateBonusMission(false);
		return manager;
	}

	static EventParticipant Participant(params EventData[] a_data)
	{
		EventParticipant participant = new EventParticipant();
		// Each item is added in the order given.
		Array.ForEach(a_data, participant.AddData);
		return participant;
	}

	/// <summary>Makes the arcs of the resources a_paths the player's daily arcs, started.</summary>
	internal static List<MissionArcProgress> StartDailyArcs(params string[] a_paths)
	{
		SpaceCatsMissionContainer missions = PersistManager.Instance().GetPlayerData().MissionContainer;
		// Replaces the daily arcs with templates loaded from the given paths, one arc per path.
		missions.SetDailyMissionArcs(Array.ConvertAll(a_paths, a_path => new MissionArcAsset { m_pAsset = Resources.Load<MissionArcTemplate>(a_path) }));
		missions.GetDailyMissionArcs().ForEach(a_arc => a_arc.StartArc(null));
		return missions.GetDailyMissionArcs();
	}

	/// <summary>The events the first goals of a_arcs have counted.</summary>
	internal static int[] FirstGoalCounts(IEnumerable<MissionArcProgress> a_arcs)
	{
		// Reads the first goal of the first mission of each arc, in the arcs' order.
		return a_arcs.Select(a_arc => a_arc.MissionProgress[0].goalProgress[0].eventCount).ToArray();
	}

	MissionArcProgress Story
	{
		get { return m_player.MissionContainer.GetStoryMission(); }
	}

	MissionArcProgress Daily
	{
		// The first daily arc; Manager sets up only one.
		get { return m_player.GetDailyMissionArcs()[0]; }
	}

	static decimal SoftCurrency
	{
		get { return Wallet.Instance().SpaceBucks.Balance; }
	}

	[Fact]
	public void EachMissionEventAdvancesTheMatchingGoalOfTheStoryAndDailyArcs()
	{
		// Joins one goal per event with a COUNT placeholder, so the story mission needs each event
		// once and the daily mission needs each twice.
		string goals = string.Join(", ", sm_events.Select(a_event => "{\"m_eventName\": \"" + a_event.GetEventName() + "\", \"m_eventCount\": COUNT}"));
		MissionManager manager = Manager("{\"m_goals\": [" + goals.Replace("COUNT", "1") + "]}", "{\"m_goals\": [" + goals.Replace("COUNT", "2") + "]}");

		foreach (IMissionEvent missionEvent in sm_events)
		{
			// Checked before each event, so the story mission is still open just before the last
			// one arrives.
			Assert.False(Story.MissionProgress[0].IsComplete);
			manager.RaiseMissionArcEvent(missionEvent, new EventParticipant());
		}

		Assert.True(Story.MissionProgress[0].IsComplete);
		// Each event was raised once, so every daily goal stands at 1 of 2 and none is complete.
		Assert.All(Daily.MissionProgress[0].goalProgress, a_goal => Assert.Equal((1, false), (a_goal.eventCount, a_goal.completed)));
		Assert.Contains(MissionState.MISSION_COMPLETED, MissionNotificationManager.Instance().StateQueue);
	}

	[Fact]
	public void AGoalCountsOnlyEventsWhoseParticipantMeetsItsRequirementsAndAQuestItemGoalCountsTheItemsHeld()
	{
		GameObject item = Prefab("Gem", "{\"components\": [{\"type\": \"TemplateID\", \"fields\": {\"m_TemplateID\": {\"m_uniqueID\": 55}}}]}");
		// The story goal counts quest item events only for item 55; the daily mission is a plain
		// kill mission.
		MissionManager manager = Manager("{\"m_goals\": [{\"m_eventName\": \"QuestItem\", \"m_eventCount\": 3, \"m_requirements\": {\"m_requirements\": {\"m_list\": [{\"$type\": \"QuestItemRequirement\", \"m_QuestItemTID\": 55}]}}}]}", Mission("Kill", 1, "m_finishResults", 1));
		GoalProgress goal = Story.MissionProgress[0].goalProgress[0];

		manager.RaiseMissionArcEvent(new QuestItemEvent(), Participant(new TargetData(new GameObject("Other"))));
		// A target that is not item 55 is not counted.
		Assert.Equal(0, goal.eventCount);
		m_player.AddQuestItem(item, 2);
		manager.RaiseMissionArcEvent(new QuestItemEvent(), Participant(new TargetData(item)));
		// The goal takes the count of items held, not the number of events: 2 items give 2 at
		// once.
		Assert.Equal((2, false), (goal.eventCount, goal.completed));
		m_player.AddQuestItem(item, 1);
		manager.RaiseMissionArcEvent(new QuestItemEvent(), Participant(new TargetData(item)));
		// One more item brings 3 of 3, which completes the goal.
		Assert.Equal((3, true), (goal.eventCount, goal.completed));
	}

	[Fact]
	public void ClaimingACompleteMissionPaysItsRewardsOnceAndFinishingTheDailyArcsPaysTheBonus()
	{
		// A bonus loot table paying exactly 100 soft currency.
		Prefab("Bonus", "{\"components\": [{\"type\": \"LootTable\", \"fields\": {\"m_loot\": {\"m_results\": {\"m_list\": [{\"$type\": \"AddSCResult\", \"m_nMinSoftCurrency\": 100, \"m_nMaxSoftCurrency\": 100}]}}}}]}");
		// The story mission pays 5 on rescuing a cat, the daily mission pays 7 for a kill, and the
		// bonus table above is the daily bonus.
		MissionManager manager = Manager(Mission("RescueCat", 1, "m_completionResults", 5), Mission("Kill", 1, "m_finishResults", 7), "{\"m_LootTable\": {\"resource\": \"MissionsTests/Bonus\"}}");
		decimal start = SoftCurrency;

		// Finishing before the goal is complete pays nothing.
		manager.FinishMission(Story, Story.MissionProgress[0]);
		Assert.Equal(start, SoftCurrency);
		manager.RaiseMissionArcEvent(new RescueCatEvent(), new EventParticipant());
		manager.RaiseMissionArcEvent(new KillEvent(), new EventParticipant());
		Assert.True(manager.DoesStoryMissionHaveCompleteMissions());

		manager.FinishMission(Story, Story.MissionProgress[0]);
		// Finishing twice pays only once: the balance rises by 5, not 10.
		manager.FinishMission(Story, Story.MissionProgress[0]);
		Assert.Equal(start + 5, SoftCurrency);
		Assert.True(RewardManager.Instance().RewardQueued);
		Assert.False(manager.DoesStoryMissionHaveCompleteMissions());
		manager.FinishMission(Daily, Daily.MissionProgress[0]);
		// The daily finish pays its 7, and as the only daily arc is then done, the 100 bonus as
		// well.
		Assert.Equal(start + 5 + 7 + 100, SoftCurrency);
		Assert.Equal(2, m_player.m_missionData.TotalCompletedQuests);
	}

	[Fact]
	public void TheQuestWindowShowsTheMissionsAndItsButtonsClaimThem()
	{
		// Uses the GlobalScripts prefab as it is, so the daily goal, texts and rewards below come
		// from its data.
		MissionManager manager = Object.Instantiate(Resources.Load<GameObject>("GlobalScripts")).GetComponentInChildren<MissionManager>();
		manager.ValidateBonusMission(false);
		GoalTemplate goal = Daily.MissionArc.missions[0].goals[0];
		for (int i = 0; i < goal.eventCount; ++i)
		{
			// Raises the event that the daily goal names as many times as the goal needs, which
			// completes it.
			manager.RaiseMissionArcEvent(sm_events.First(a_event => a_event.GetEventName() == goal.eventName), new EventParticipant());
		}
		// A completed map run completes the current story mission.
		manager.RaiseMissionArcEvent(new CompleteEncounterMapEvent(), Participant(new MapGameObjectData(123)));
		QuestUI window = Object.Instantiate(AssetFactory.Instance().LoadAsset<GameObject>(StarMapUI.QUEST_UI_PREFAB_ID)).GetComponent<QuestUI>();
		window.Show();
		Frames(2);

		QuestSlotUI slot = window.GetComponentInChildren<QuestSlotUI>();
		QuestDetailsUI story = window.GetComponentInChildren<QuestDetailsUI>();
		// The slot reads the goal count as "n/n", for example "3/3" for a count of 3.
		Assert.Equal(goal.eventCount + "/" + goal.eventCount, slot.m_CollectCount.text);
		Assert.True(slot.m_CompleteButton.interactable);
		Assert.Equal("First Steps", story.m_MainMissionObjText.text);
		Assert.Equal("x10", window.GetComponentInChildren<QuestRewardSlotUI>().m_RewardText.text);
		// A new daily period has just started, so less than a day remains.
		Assert.StartsWith("23:59:", window.GetComponentInChildren<QuestArcTimeUI>().m_pTimeRemaining.text);
		// The expected balance once both claims below are paid: the daily mission's finish reward
		// plus 250.
		decimal start = SoftCurrency + ((AddSCResult)Daily.MissionProgress[0].mission.FinishResults.GetResult(0)).GetQuantity() + 250;
		bool storyClaimed = false;
		window.m_OnStoryMissionComplete += () => storyClaimed = true;

		slot.m_CompleteButton.onClick.Invoke();
		// Sixty frames let the claim's reward window open.
		Frames(60);
		Assert.True(Daily.MissionProgress[0].IsFinished && window.RewardWindowOpen);
		Assert.NotNull(LootWindowUI.Instance);
		// The story claim button, told from the slot's button of the same name by its parent being
		// the story panel.
		window.GetComponentsInChildren<Button>().First(a_button => a_button.name == "CompleteButton" && a_button.transform.parent == story.transform).onClick.Invoke();
		Assert.True(storyClaimed && Story.MissionProgress[0].IsFinished);
		Assert.Equal(start, SoftCurrency);
		// After 130 frames the story panel moves on to the next story mission.
		Frames(130);
		Assert.Equal("Hatchling", story.m_MainMissionObjText.text);
	}

	[Fact]
	public void TheMissionBannerShowsAQueuedStateOnceAndCountsTheQuestsToClaim()
	{
		// Only the daily kill mission is completed here, so one quest is waiting to be claimed.
		MissionManager manager = Manager(Mission("RescueCat", 1, "m_completionResults", 1), Mission("Kill", 1, "m_finishResults", 1));
		// Marked seen before the banner is created.
		m_player.MarkTutorialSeen(TutorialCheckpoints.STARMAP_FINAL_ID);
		MissionNotificationUI banner = Object.Instantiate(Prefab("Banner", "{\"components\": [{\"type\": \"Animator\"}, {\"type\": \"MissionNotificationUI\", \"fields\": {"
			+ "\"m_notificationCounterObject\": {\"ref\": \"Counter\"}, \"m_alertImageObject\": {\"ref\": \"Alert\"}, \"m_statesToShow\": [\"MISSION_COMPLETED\"], \"m_statesToNotify\": [\"MISSION_COMPLETED\"]}}],"
			+ " \"children\": [{\"name\": \"Label\", \"components\": [{\"type\": \"Text\"}, {\"type\": \"LocalizedText\"}]}, {\"name\": \"Counter\", \"active\": false, \"children\": [{\"name\": \"Count\", \"components\": [{\"type\": \"Text\"}]}]}, {\"name\": \"Alert\"}]}")).GetComponent<MissionNotificationUI>();
		Animator animator = banner.GetComponent<Animator>();
		Frames(1);

		// The kill completes the daily mission and queues MISSION_COMPLETED, which this banner
		// both shows and notifies.
		manager.RaiseMissionArcEvent(new KillEvent(), new EventParticipant());
		Frames(100);
		Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("NotificationBanner"));
		Assert.Equal("Mission complete!", banner.GetComponentInChildren<Text>().text);
		// The counter shows the one quest waiting to be claimed.
		Assert.Equal("1", banner.transform.Find("Counter/Count").GetComponent<Text>().text);
		Assert.True(banner.transform.Find("Alert").gameObject.activeSelf);
		Frames(600);
		// Six hundred frames later the banner has gone on to its exit animation.
		Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("NotificationBannerExit"));
		banner.Hide();
		// Hide also turns off the alert.
		Assert.False(banner.transform.Find("Alert").gameObject.activeSelf);
	}

	[Fact]
	public void TheReadyTutorialOfHighestPriorityStartsAndWalksItsStepsWithOneSpeaker()
	{
		// Both steps name the same speaker; the second waits 0.5 s.
		string steps = "[{\"m_text\": {\"m_localizationKey\": \"Hello\"}, \"m_useSpeaker\": true, \"m_speaker\": {\"m_speakerTID\": 1391577324}}, {\"m_text\": {\"m_localizationKey\": \"Bye\"}, \"m_delay\": 0.5, \"m_useSpeaker\": true, \"m_speaker\": {\"m_speakerTID\": 1391577324}}]";
		string tutorial = "{\"name\": \"#NAME\", \"components\": [{\"type\": \"UIPopupController\", \"fields\": {\"m_priority\": #PRIORITY, \"m_id\": #ID, \"m_dialogPopupPrefab\": {\"resource\": \"missions/UIDialogPopup\"}, "
			+ "\"m_startConditions\": {\"m_list\": [{\"$type\": \"TimerCondition\", \"m_time\": 1}, {\"$type\": \"ClientEventCondition\", \"m_event\": \"EVENT_ON_MAP_WON\"}]}, \"m_steps\": " + steps + "}}]}";
		// "Later" (priority 20, ID 78) and "Welcome" (priority 10, ID 77) share the same start
		// conditions.
		Object.Instantiate(Prefab("Tutorials", "{\"components\": [{\"type\": \"TutorialManager\", \"fields\": {\"m_tutorialObject\": {\"ref\": \"\"}}}], \"children\": ["
			+ tutorial.Replace("#NAME", "Later").Replace("#PRIORITY", "20").Replace("#ID", "78") + ", " + tutorial.Replace("#NAME", "Welcome").Replace("#PRIORITY", "10").Replace("#ID", "77") + "]}"));
		Frames(90);
		// The timer has run out after 90 frames, but the map-won event has not come yet, so no
		// popup is shown.
		Assert.Empty(Object.FindObjectsOfType<InstructionPopup>());
		EventManager.NotifyEventAll(Events.EVENT_ON_MAP_WON);
		Frames(5);

		InstructionPopup popup = Assert.Single(Object.FindObjectsOfType<InstructionPopup>());
		// Of the two ready tutorials the one with m_priority 10 starts first; its popup sits under
		// its controller object.
		Assert.Equal(("Welcome", "Hello"), (popup.transform.parent.name, popup.m_messageText.text));
		GameObject speaker = popup.m_speakerAnchor.GetChild(0).gameObject;
		popup.GetComponent<Button>().onClick.Invoke();
		Frames(40);
		popup = Assert.Single(Object.FindObjectsOfType<InstructionPopup>());
		// The second step reuses the same speaker object rather than making a new one.
		Assert.Equal(("Bye", speaker), (popup.m_messageText.text, popup.m_speakerAnchor.GetChild(0).gameObject));
		popup.GetComponent<Button>().onClick.Invoke();
		Frames(5);
		// Ending tutorial 77 marks it seen and lets the priority 20 tutorial start.
		Assert.True(m_player.TutorialSeen(77));
		Assert.Equal("Later", Assert.Single(Object.FindObjectsOfType<InstructionPopup>()).transform.parent.name);
	}

	[Fact]
	public void TargetRequirementsMatchATargetByTemplateIDFactionTypeAndRarity()
	{
		GameObject boss = Prefab("Boss", "{\"components\": [{\"type\": \"TemplateID\", \"fields\": {\"m_TemplateID\": {\"m_uniqueID\": 31}}}, {\"type\": \"Character\", \"fields\": {\"m_eRarity\": \"EPIC\", \"m_eFaction\": \"ENEMY\"}}]}");
		// Matches template ID 31 with EPIC rarity.
		TargetRequirement byID = new TargetRequirement { m_ObjectTID = new[] { 31 }, m_eRarity = RarityTier.EPIC };
		TargetAnyRequirement byFaction = new TargetAnyRequirement { m_eFaction = FactionType.ENEMY };

		// Validation fails when the participant carries no target.
		Assert.False(byID.ValidateRequirement(new EventParticipant()));
		// A target list passes if any of its objects matches: the boss passes though the rock does
		// not.
		Assert.True(byID.TestRequirement(Participant(new TargetData(new[] { boss, new GameObject("Rock") }))));
		Assert.True(byFaction.TestRequirement(Participant(new TargetData(boss))));
		byID.m_ObjectTID = new[] { 32 };
		// Adding a COMMON rarity makes the faction check fail against the EPIC boss.
		byFaction.m_eRarity = RarityTier.COMMON;
		Assert.False(byID.TestRequirement(Participant(new TargetData(boss))));
		Assert.False(byFaction.TestRequirement(Participant(new TargetData(boss))));
	}

	[Fact]
	public void LootRequirementsTellWhichContainerWasOpened()
	{
		LootContainer egg = new GameObject("Egg").AddComponent<EggContainer>();
		// The cached chest and platter templates; their containers are only read here, not
		// instantiated.
		LootContainer chest = AssetCacher.Instance().CacheAsset(1475127011).GetComponent<LootContainer>();
		LootContainer platter = AssetCacher.Instance().CacheAsset(1475127013).GetComponent<LootContainer>();
		RequirementList eggs = new RequirementList();
		eggs.m_requirements.Add(new OpenAnyEggRequirement());

		Assert.True(eggs.TestRequirement(Participant(new LootContainerData(egg))));
		// Companion loot data counts as opening an egg as well as egg container data does.
		Assert.True(eggs.TestRequirement(Participant(new LootCompanionData())));
		Assert.False(eggs.TestRequirement(Participant(new LootContainerData(chest))));
		// With no loot data the requirement fails.
		Assert.False(eggs.TestRequirement(new EventParticipant()));
		Assert.True(new OpenAnyTreasureChestRequirement().TestRequirement(Participant(new LootContainerData(chest))));
		Assert.False(new OpenAnyTreasureChestRequirement().TestRequirement(Participant(new LootContainerData(platter))));
		Assert.True(new OpenAnyTreatPlatterRequirement().TestRequirement(Participant(new LootContainerData(platter))));
		// Treat loot data counts as opening a treat platter.
		Assert.True(new OpenAnyTreatPlatterRequirement().TestRequirement(Participant(new LootTreatData())));
		// A companion destroyed of type ATTACKER does not meet a requirement for HEALER.
		Assert.False(new DestroyCompanionRequirement { m_destroyType = CharacterType.HEALER }.TestRequirement(Participant(new CompanionDestroyedData(CharacterType.ATTACKER))));
	}

	[Fact]
	public void EncounterAndProgressRequirementsReadTheCompletedMapAndTheSave()
	{
		RequirementList list = new RequirementList();
		list.m_requirements.Add(new CompleteAnyEncounterRequirement());
		// A completed map with ID 5 meets the requirement; the other ID and an empty participant
		// do not.
		Assert.True(list.TestRequirement(Participant(new MapGameObjectData(5))));
		Assert.False(list.TestRequirement(Participant(new MapGameObjectData(70234328))));
		Assert.False(list.TestRequirement(new EventParticipant()));

		CompletedEncounterMapRequirement completed = new CompletedEncounterMapRequirement { m_encounterMapID = 5 };
		LastZoneCompleteRequirement zone = new LastZoneCompleteRequirement { m_operator = Operator.ROP_GREATER_EQUAL, m_value = 3 };
		// These read the save, not the participant, so null is passed; each fails until the save
		// has map 5 completed, a last zone of at least 3 and an evolved companion.
		Assert.False(completed.TestRequirement(null) || zone.TestRequirement(null) || new HasEvolvedCompanionRequirement().TestRequirement(null));
		m_player.m_completedEncounterMaps.Add(5);
		m_player.m_AbsoluteLastZoneId = 3;
		m_player.m_hasEvolved = true;
		Assert.True(completed.TestRequirement(null) && zone.TestRequirement(null) && new HasEvolvedCompanionRequirement().TestRequirement(null));
	}

	[Fact]
	public void PvPRequirementsReadTheLeaderboardAndInvasionPositions()
	{
		LeaderboardPositionRequirement second = new LeaderboardPositionRequirement { m_position = LeaderboardPositionRequirement.LeaderboardPosition.SecondPlace };
		InvasionEnemyPositionRequirement third = new InvasionEnemyPositionRequirement { m_position = 2 };

		Assert.True(second.TestRequirement(Participant(new LeaderboardPositionData(LeaderboardPositionRequirement.LeaderboardPosition.SecondPlace))));
		Assert.False(second.TestRequirement(Participant(new LeaderboardPositionData(LeaderboardPositionRequirement.LeaderboardPosition.FirstPlace))));
		// Without position data the requirement does not validate.
		Assert.False(second.ValidateRequirement(new EventParticipant()));
		Assert.True(third.TestRequirement(Participant(new InvasionEnemyPositionData(2))));
		Assert.False(third.TestRequirement(Participant(new InvasionEnemyPositionData(0))));
		// A requirement left at its default position is met by position 0.
		Assert.True(new InvasionEnemyPositionRequirement().TestRequirement(Participant(new InvasionEnemyPositionData(0))));
	}

	[Fact]
	public void TheCinematicShowsItsButtonsAtEachSceneEndAndItsEndLoadsTheMainDeckOnce()
	{
		// The player is marked as having chosen a character before the cinematic ends.
		m_player.m_chosenCharacter = true;
		// An animator controller with Scene1 as its looping state.
		Write("Scenes", "{\"type\": \"RuntimeAnimatorController\", \"fields\": {\"loopingStates\": [\"Scene1\"]}}");
		GameObject cinematic = Prefab("Cinematic", "{\"components\": [{\"type\": \"Animator\", \"fields\": {\"runtimeAnimatorController\": {\"resource\": \"MissionsTests/Scenes\"}}}, {\"type\": \"CinematicUI\", \"fields\": {"
			+ "\"m_animator\": {\"ref\": \"\", \"type\": \"Animator\"}, \"m_nextButton\": {\"ref\": \"Next\", \"type\": \"Button\"}, \"m_skipButton\": {\"ref\": \"Skip\", \"type\": \"Button\"}}}],"
			+ " \"children\": [{\"name\": \"Next\", \"components\": [{\"type\": \"Button\"}]}, {\"name\": \"Skip\", \"components\": [{\"type\": \"Button\"}]}]}");
		GameObject screen = Object.Instantiate(cinematic);
		Animator animator = screen.GetComponent<Animator>();
		GameObject next = screen.transform.Find("Next").gameObject;
		Frames(1);
		// The next button stays hidden until a scene ends.
		Assert.False(next.activeSelf);

		animator.Play("Scene1");
		Frames(1);
		// Reaching the looping Scene1 shows the next button.
		Assert.True(next.activeSelf);
		screen.GetComponent<CinematicUI>().OnNextButton();
		// Next sets the animator's NextScene flag and hides the button again.
		Assert.True(animator.GetBool("NextScene") && !next.activeSelf);
		animator.Play("CinematicOver");
		Frames(10);
		Assert.True(m_player.m_seenCinematic);
		// The end marks the cinematic seen and loads the main deck once.
		Assert.Equal(new[] { GlobalRules.MAIN_DECK }, m_loadedScenes);

		// With an encounter in progress, the end restarts it once.
		m_player.m_pEncounterMap = new PersistManager.EncounterMap { m_nEncounterMapID = 1475126001 };
		// A second cinematic ends with a map run in the player data, so the battle scene is
		// loaded; the list shows both loads in order, each once.
		Object.Instantiate(cinematic).GetComponent<Animator>().Play("CinematicOver");
		Frames(10);
		Assert.Equal(new[] { GlobalRules.MAIN_DECK, GlobalRules.BATTLE }, m_loadedScenes);
	}

	/// <summary>A tutorial manager over one tutorial a condition, each with one step; their controllers in order.</summary>
	List<UIPopupController> Tutorials(params string[] a_conditions)
	{
		// Tutorial i is named "T" + i with ID 100 + i and one empty step.
		string tutorials = string.Join(", ", a_conditions.Select((a_condition, a_i) => "{\"name\": \"T" + a_i + "\", \"components\": [{\"type\": \"UIPopupController\", \"fields\": {\"m_id\": " + (100 + a_i)
			+ ", \"m_dialogPopupPrefab\": {\"resource\": \"missions/UIDialogPopup\"}, \"m_startConditions\": {\"m_list\": [" + a_condition + "]}, \"m_steps\": [{}]}}]}"));
		GameObject scene = Object.Instantiate(Prefab("Tutorials", "{\"components\": [{\"type\": \"TutorialManager\", \"fields\": {\"m_tutorialObject\": {\"ref\": \"\"}}}], \"children\": [" + tutorials + "]}"));
		// Sorted by ID, so list index i belongs to condition i.
		return scene.GetComponentsInChildren<UIPopupController>().OrderBy(a_controller => a_controller.m_id).ToList();
	}

	static void AssertReady(List<UIPopupController> a_tutorials, bool a_ready)
	{
		// Pairs each name with its ready flag, so a failure names the tutorial that disagrees.
		Assert.Equal(a_tutorials.Select(a_tutorial => a_tutorial.name + a_ready), a_tutorials.Select(a_tutorial => a_tutorial.name + a_tutorial.TutorialReadyToStart));
	}

	[Fact]
	public void EventSaveOnlineAndLogicConditionsAreMetByWhatTheyWatch()
	{
		// Touching the instance creates the login manager, and five frames let it start.
		MonoSingleton<LoginManager>.Instance.ToString();
		Frames(5);
		// Offline for now; the IsOnline condition must stay unmet until reachability is restored
		// below.
		Application.internetReachability = NetworkReachability.NotReachable;
		Button go = new GameObject("Go").AddComponent<Button>();
		Button other = new GameObject("Other").AddComponent<Button>();
		GameObject cat = Object.Instantiate(Prefab("Cat", "{\"components\": [{\"type\": \"Character\", \"fields\": {\"m_LevelTable\": {\"resource\": \"map/EnemyLevels\"}}}], \"children\": [{\"name\": \"Skeleton\", \"components\": [{\"type\": \"Animator\"}]}]}"));
		Ability zap = Prefab("Zap", "{\"components\": [{\"type\": \"Ability\", \"fields\": {\"m_ID\": \"Zap\"}}]}").GetComponent<Ability>();
		// One event for each of the first five conditions.
		Events[] events = { Events.EVENT_ON_CONTAINER_OPENED, Events.EVENT_ON_MAP_WON, Events.EVENT_ON_XP_SCREEN_OPENED, Events.EVENT_ON_INSPECTION_VIEWED, Events.EVENT_ON_TREASURE_COLLECTED };
		// The first nine conditions need no fields; the rest set what each one watches.
		List<UIPopupController> tutorials = Tutorials(new[] { "ContainerOpened", "EncounterMapFinished", "XpScreenOpened", "InspectionPanelViewed", "TreasureCollected", "CloakedStationTriggered", "HasEvolvedCompanion", "HasProfile", "IsOnline" }
			.Select(a_kind => "{\"$type\": \"" + a_kind + "Condition\"}").Concat(new[] {
			"{\"$type\": \"TimerCondition\", \"m_time\": 1}", "{\"$type\": \"ButtonPressedCondition\", \"m_buttonNames\": [\"Go\"], \"m_lockOtherButtons\": true}",
			"{\"$type\": \"ColliderCharacterSelectCondition\", \"m_colliderName\": \"Cat\"}", "{\"$type\": \"CharacterHitCondition\", \"m_characterName\": \"Cat\"}",
			"{\"$type\": \"AbilityUsedCondition\", \"m_allowMatches\": true, \"m_AbilityPrefab\": {\"resource\": \"MissionsTests/Zap\"}}", "{\"$type\": \"ClientEventCondition\", \"m_event\": \"EVENT_ON_COMPLETED_STORY_MISSION\"}",
			"{\"$type\": \"AnyCompanionLevelCondition\", \"m_level\": 3}", "{\"$type\": \"DialogIDCompletedCondition\", \"m_id\": 9}", "{\"$type\": \"HasWarPlansCondition\", \"m_amount\": 1}",
			"{\"$type\": \"LevelUnlockedCondition\", \"m_encounterMapTemplateID\": 5}",
			"{\"$type\": \"MultiLogicCondition\", \"m_first\": {\"m_object\": {\"$type\": \"DialogIDCompletedCondition\", \"m_id\": 8}}, \"m_second\": {\"m_object\": {\"$type\": \"TimerCondition\", \"m_time\": 100}}, \"m_operator\": \"ROP_OR\"}" }).ToArray());
		Frames(10);
		AssertReady(tutorials, false);
		// The ButtonPressed condition locks buttons other than Go, so Other is disabled.
		Assert.False(other.enabled);

		Frames(60);
		go.onClick.Invoke();
		// Sends each event watched by the first five conditions.
		Array.ForEach(events, a_event => EventManager.NotifyEventAll(a_event));
		EventManager.NotifyEventAll(Events.EVENT_ON_COMPLETED_STORY_MISSION);
		// Selecting and damaging the object named Cat meet the collider-select and hit conditions.
		EventManager.NotifyEventAll(Events.EVENT_OBJECT_SELECTED, Participant(new UserData(cat)));
		EventManager.NotifyEventAll(Events.EVENT_TAKE_DAMAGE, Participant(new UserData(cat)));
		EventManager.NotifyEventAll(Events.EVENT_ON_ABILITY_USE, Participant(new AbilityData(zap)));
		PersistManager.Companion companion = new PersistManager.Companion("TID:1");
		companion.SetXP(0, 3);
		// A companion at level 3 meets the AnyCompanionLevel condition.
		m_player.AddCompanion(EconomyEventTransactionType.Loot, EconomyEventReason.Unknown, companion);
		m_player.AddCloakedBeacon(EconomyEventTransactionType.Loot, EconomyEventReason.Unknown, 1, 0);
		// Four war plans meet the amount of 1.
		m_player.AddWarPlans(EconomyEventTransactionType.Loot, EconomyEventReason.Unknown, 4);
		m_player.MarkTutorialSeen(9);
		// Marking dialog 8 seen makes the MultiLogic OR true without waiting for its 100 s timer.
		m_player.MarkTutorialSeen(8);
		m_player.m_hasEvolved = true;
		m_player.m_completedEncounterMaps.Add(5);
		LocalPlayerHandle.CreateHandle("Tester", null, a_result => { });
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		// One second per frame, so the 31 frames that follow cover 31 s; Dispose puts the frame
		// time back.
		Engine.FrameTime = 1.0f;
		Frames(31);
		AssertReady(tutorials, true);
	}

	/// <summary>The battle scene, on the shipped encounter map, its board dealt.</summary>
	TurnManager Battle()
	{
		// The run's seed 5 fixes the map layout.
		m_player.m_pEncounterMap = new PersistManager.EncounterMap { m_nEncounterMapID = 1475126001, m_mapSeed = 5 };
		// An AudioManager exists before the battle scene starts.
		new GameObject("Audio").AddComponent<AudioManager>();
		TurnManager battle = Object.Instantiate(Prefab("Battle", "{\"components\": [{\"type\": \"TurnManager\", \"fields\": {\"m_Board\": {\"ref\": \"Board\"}, \"m_BattleGround\": {\"ref\": \"Ground\"}, \"m_HeroSpawnPoint\": {\"ref\": \"Ground/HeroSpawn\"},"
			+ " \"m_FuryBotSpawnPoint\": {\"ref\": \"Ground\"}, \"m_ScreenTop\": {\"ref\": \"Top\"}, \"m_screenTopAnchor\": {\"ref\": \"Top\", \"type\": \"Transform\"}, \"m_screenBottomAnchor\": {\"ref\": \"Top\", \"type\": \"Transform\"},"
			+ " \"m_BattleMapSpawn\": {\"ref\": \"MapSpawn\"}, \"m_backpackObject\": {\"ref\": \"Top\"}, \"m_MapUI\": {\"ref\": \"MapSpawn\", \"type\": \"MapUI\"}}}], \"children\": [{\"name\": \"Board\", \"components\": [{\"type\": \"BoardBehavior\", \"fields\": {\"m_TilePrefabs\": ["
			+ string.Join(", ", new[] { "Red", "Green", "Blue", "Purple" }.Select(a_color => "{\"resource\": \"Battle/Tile" + a_color + "\"}")) + "]}}]}, {\"name\": \"Ground\", \"children\": [{\"name\": \"SmallSpawn1\"}, {\"name\": \"SmallSpawn2\"},"
			+ " {\"name\": \"HeroSpawn\", \"children\": [{\"name\": \"Hero\", \"components\": [{\"type\": \"HeroCharacter\", \"fields\": {\"m_LevelTable\": {\"resource\": \"map/EnemyLevels\"}}}], \"children\": [{\"name\": \"Skeleton\", \"components\": [{\"type\": \"Animator\"}]}]}]}]},"
			+ " {\"name\": \"Top\"}, {\"name\": \"MapSpawn\", \"components\": [{\"type\": \"MapUI\"}]}]}")).GetComponent<TurnManager>();
		// Two frames let the board be dealt and the map opened.
		Frames(2);
		return battle;
	}

	[Fact]
	public void BattleConditionsAreMetByTheBattleTheyWatch()
	{
		TurnManager battle = Battle();
		EncounterMap.Map map = battle.MapUI.Map;
		EncounterMap.LevelInfo level = map.GetLevelInfo(map.CurrentLevel);
		EncounterMap.Point chunk = level.GetChunkPointFromMapPoint(map.PlayerComponent.ParentTile.MapPoint);
		// Three conditions in one string: the map by name, the level number and the chunk
		// coordinates.
		Func<string, int, int, int, string> onMap = (a_name, a_level, a_x, a_y) => "{\"$type\": \"EncounterMapStartCondition\", \"m_encounterMapName\": \"" + a_name + "\"}, "
			+ "{\"$type\": \"PlayerEnteredLevelCondition\", \"m_level\": " + a_level + "}, {\"$type\": \"PlayerEnteredChunkCondition\", \"m_chunkCoordinates\": [" + a_x + ", " + a_y + "]}";
		// The first three conditions match the current map, level and chunk, and WaveStarted
		// follows; the Other set asks for another map name, the next level and the next chunk.
		// Splitting on ", {" separates the joined conditions, and "{" is put back on each part but
		// the first.
		List<UIPopupController> tutorials = Tutorials((onMap("EncounterMap", level.LevelNumber, chunk.x, chunk.y) + ", {\"$type\": \"WaveStartedCondition\"}, " + onMap("Other", level.LevelNumber + 1, chunk.x + 1, chunk.y)).Split(", {").Select((a_condition, a_i) => a_i == 0 ? a_condition : "{" + a_condition).Concat(new[] {
			"{\"$type\": \"EncounterNameStartCondition\", \"m_encounterName\": \"Encounter\"}", "{\"$type\": \"EncounterNameEndCondition\", \"m_encounterName\": \"Encounter\"}",
			"{\"$type\": \"EnemyKilledCondition\", \"m_enemy\": \"Enemy1\"}", "{\"$type\": \"HealthCondition\", \"m_characterName\": \"Enemy1\", \"m_operator\": \"OPERATOR_LESS_THAN\", \"m_amount\": 50}",
			"{\"$type\": \"ElapsedRoundCondition\", \"m_numberOfRounds\": 1}", "{\"$type\": \"TilesDestroyedCondition\", \"m_TileAlignment\": \"RED\", \"m_MinTileCount\": 3}" }).ToArray());
		Frames(40);
		// The three conditions on where the player is and WaveStarted are met after 40 frames; the
		// other three map conditions and every battle condition are not.
		AssertReady(tutorials.Take(4).ToList(), true);
		AssertReady(tutorials.Skip(4).ToList(), false);

		for (int i = 0; i < 3; ++i)
		{
			// The first tile prefab is queued three times, so the board dealt when the encounter
			// starts holds three red tiles for the drag below to match.
			battle.BoardBehaviorScript.QueueTile(battle.BoardBehaviorScript.TilePrefabs[0]);
		}
		battle.StartEncounter(AssetFactory.Instance().LoadAsset<Encounter>(1475126009), false, 0.0f, 0.0f);
		Frames(3);
		PointerEventData pointer = new PointerEventData(null);
		pointer.pointerEnter = battle.BoardBehaviorScript.GetTileAt(0, 0).gameObject;
		// Press on (0, 0), drag over (1, 0) and (2, 0), then release: a three-tile match.
		ExecuteEvents.Execute(battle.BoardBehaviorScript.gameObject, pointer, ExecuteEvents.pointerDownHandler);
		for (int col = 1; col < 3; ++col)
		{
			pointer.pointerEnter = battle.BoardBehaviorScript.GetTileAt(col, 0).gameObject;
			ExecuteEvents.Execute(battle.BoardBehaviorScript.gameObject, pointer, ExecuteEvents.dragHandler);
		}
		ExecuteEvents.Execute(battle.BoardBehaviorScript.gameObject, pointer, ExecuteEvents.pointerUpHandler);
		Frames(60);
		// 1000 damage kills the first enemy.
		battle.EnemiesList[0].TakeDamage(1000.0f, AttackType.PHYSICAL, null, AttackResult.HIT);
		Frames(60);
		// The three conditions on another map, level and chunk stay unmet; all six battle
		// conditions are now met.
		AssertReady(tutorials.Skip(4).Take(3).ToList(), false);
		AssertReady(tutorials.Skip(7).ToList(), true);
	}

	/// <summary>The HUD of the game's screens, with its store and login window.</summary>
	void Hud()
	{
		HudController.instance = Object.Instantiate(Prefab("Hud", "{\"components\": [{\"type\": \"HudController\", \"enabled\": false, \"fields\": {\"m_BackButtonAnchor\": {\"ref\": \"Back\"}, \"m_StoreButtonAnchor\": {\"ref\": \"Back\"},"
			+ " \"m_HomeButtonAnchor\": {\"ref\": \"Back\"}, \"m_LeaveMapButtonAnchor\": {\"ref\": \"Back\"}, \"m_StoreUI\": {\"ref\": \"Store\", \"type\": \"StoreUI\"}, \"m_loginWindow\": {\"ref\": \"Back\", \"type\": \"LoginWindow\"}}}, {\"type\": \"CurrencyDisplayUI\"}],"
			+ " \"children\": [{\"name\": \"Back\", \"components\": [{\"type\": \"LoginWindow\", \"fields\": {\"m_infoPrefab\": {\"resource\": \"online/LoginWindowInfoUI\"}}}]}, {\"name\": \"Store\", \"active\": false, \"components\": [{\"type\": \"StoreUI\"}]}]}")).GetComponent<HudController>();
	}

	[Fact]
	public void StarMapConditionsAreMetByTheWindowsOnTheStarMap()
	{
		Hud();
		// Conditions on the open windows, the launch panel and the selected planet.
		List<UIPopupController> tutorials = Tutorials("{\"$type\": \"AreUIsClearCondition\"}", "{\"$type\": \"StarMapWindowsClosedCondition\"}", "{\"$type\": \"LaunchUIOpen\"}", "{\"$type\": \"PlanetSelectedCondition\", \"m_planetNodeName\": \"Planet\"}");
		Frames(5);
		// With no star map yet, none of them is met.
		AssertReady(tutorials, false);

		StarMapUI starMap = Object.Instantiate(Prefab("StarMap", "{\"components\": [{\"type\": \"StarMapInitStateManager\"}, {\"type\": \"StarMapUI\", \"fields\": {\"m_pLaunchUISpawnPoint\": {\"ref\": \"Launch\"},"
			+ " \"m_zones\": [{\"ref\": \"Zone\", \"type\": \"EncounterMapZone\"}], \"m_buttonDock\": {\"ref\": \"Dock\", \"type\": \"RolloutButtonUI\"}, \"m_initState\": {\"ref\": \"\", \"type\": \"StarMapInitStateManager\"}, \"m_catalogInstance\": {\"ref\": \"Catalog\", \"type\": \"UI.Crew.CrewCatalogUI\"}}}],"
			+ " \"children\": [{\"name\": \"Catalog\", \"components\": [{\"type\": \"UI.Crew.CrewCatalogUI\", \"fields\": {\"m_grid\": {\"ref\": \"Catalog/Grid\"}, \"m_gridItemPrefab\": {\"resource\": \"ui/CompanionCard\"}}}], \"children\": [{\"name\": \"Grid\"}]}, {\"name\": \"Launch\"}, {\"name\": \"Dock\", \"components\": [{\"type\": \"Button\"}, {\"type\": \"RolloutButtonUI\", \"fields\": {\"m_button\": {\"ref\": \"Dock\", \"type\": \"Button\"}, \"m_alert\": {\"ref\": \"Dock\"}}}]},"
			+ " {\"name\": \"Zone\", \"components\": [{\"type\": \"EncounterMapZone\", \"fields\": {\"m_nZoneID\": 1}}], \"children\": [{\"name\": \"Planet\", \"rect\": true, \"components\": [{\"type\": \"EncounterMapNode\", \"fields\": {\"m_iEncounterMap\": 1475126001}}]}]}]}")).GetComponent<StarMapUI>();
		Frames(5);
		// Once the star map is up with nothing open, only the two window conditions are met.
		AssertReady(tutorials.Take(2).ToList(), true);
		starMap.GetComponentInChildren<EncounterMapNode>().OnPointerClick(null);
		Frames(5);
		// Selecting the Planet node opens its launch panel, which meets the last two as well.
		AssertReady(tutorials, true);
	}

	[Fact]
	public void BoardSpawnAndNumericRequirementsReadTheBattle()
	{
		TurnManager battle = Battle();
		BoardBehavior board = battle.BoardBehaviorScript;
		// A runestone tile template registered under ID 77, so that CreateRunestone and the
		// runestone requirement below can use it.
		Manifest()[77]
			= new AssetPath(Write("Runestone", "{\"components\": [{\"type\": \"TileBehavior\"}, {\"type\": \"Animator\"}, {\"type\": \"TemplateID\", \"fields\": {\"m_TemplateID\": {\"m_uniqueID\": 77}}}]}") + ".prefab");
		for (int i = 0; i < 30; ++i)
		{
			// Thirty red tiles are queued so that every tile dealt is red.
			board.QueueTile(board.TilePrefabs[0]);
		}
		battle.StartEncounter(AssetFactory.Instance().LoadAsset<Encounter>(1475126009), false, 0.0f, 0.0f);
		// Zone 2 is set for ZoneRequirement to read.
		battle.MapUI.ZoneID = 2;
		Frames(3);
		EventParticipant hero = Participant(new UserData(battle.HeroObject));
		// The first three tiles of row 0.
		GameObject[] combo = { board.GetTileAt(0, 0).gameObject, board.GetTileAt(1, 0).gameObject, board.GetTileAt(2, 0).gameObject };
		BoardBombCountRequirement noBomb = new BoardBombCountRequirement();
		BoardRunestoneCountRequirement noRunestone = new BoardRunestoneCountRequirement { m_runestoneTID = 77 };
		SpawnRequirement spawn = new SpawnRequirement { m_sSpawnPointIDs = new List<string> { "SmallSpawn1", "SmallSpawn2" } };
		EventParticipant spawning = Participant(new AbilityData(Prefab("Spawner", "{\"components\": [{\"type\": \"Ability\", \"fields\": {\"m_useIntelligentSpawning\": true}}]}").GetComponent<Ability>()));

		Assert.True(new TileRequirement { m_TileAlignment = TileAlignment.RED }.TestRequirement(Participant(new ComboData(combo))));
		// The combo has three tiles, fewer than the 4 required.
		Assert.False(new TileRequirement { m_MinTileCount = 4 }.TestRequirement(Participant(new ComboData(combo))));
		Assert.True(new TileCountRequirement { m_TileAlignment = TileAlignment.RED, m_MinTileCount = 30 }.TestRequirement(null));
		// GREEN at default settings fails on the all-red board.
		Assert.False(new TileCountRequirement { m_TileAlignment = TileAlignment.GREEN }.TestRequirement(null));
		Assert.True(noBomb.TestRequirement(null) && noRunestone.TestRequirement(null));
		board.CreateBombTiles(1, TileAlignment.RED, 0, 2);
		board.CreateRunestone(1, 77, 0, 0);
		// After a bomb and a runestone are placed, neither "none left" requirement holds, nor does
		// the tile lock requirement.
		Assert.False(noBomb.TestRequirement(null) || noRunestone.TestRequirement(null) || new TileLockRequirement().TestRequirement(null));
		Assert.True(spawn.TestRequirement(spawning));
		// With no ability data the spawn requirement fails.
		Assert.False(spawn.TestRequirement(new EventParticipant()));
		spawn.m_freeSlotsRequired = 2;
		// Requiring two free slots fails where the default requirement passed.
		Assert.False(spawn.TestRequirement(spawning));

		Assert.True(new HealthRequirement { m_value = 100 }.TestRequirement(hero));
		Assert.True(new ShieldRequirement { m_operator = Operator.ROP_LESS_EQUAL, m_value = 100 }.TestRequirement(hero));
		Assert.True(new DamageRequirement { m_bPercent = false, m_operator = Operator.ROP_EQUAL, m_value = 0 }.TestRequirement(hero));
		Assert.True(new DamageRequirement { m_operator = Operator.ROP_EQUAL, m_value = 0 }.TestRequirement(hero));
		Assert.True(new AttributeRequirement { m_eAttribute = AttributeType.HEALTH, m_value = 1 }.TestRequirement(hero));
		// Without a character the health requirement fails.
		Assert.False(new HealthRequirement().TestRequirement(new EventParticipant()));
		Assert.True(new ZoneRequirement { m_value = 2 }.TestRequirement(null));
		// Only the zone set above, 2, matches.
		Assert.False(new ZoneRequirement { m_value = 3 }.TestRequirement(null));
		Assert.False(new DailyMissionLastZoneCompleteRequirement().TestRequirement(null));
		Assert.True(new DifficultyRequirement { m_operator = Operator.ROP_EQUAL, m_value = GlobalRules.Instance().m_eDifficultyLevel }.TestRequirement(null));

		// A tutorial with a static board deals it as it starts.
		string row = "{\"tiles\": [" + string.Join(", ", Enumerable.Repeat("\"GREEN\"", 6)) + "]}";
		Object.Instantiate(Prefab("Static", "{\"components\": [{\"type\": \"TutorialManager\", \"fields\": {\"m_tutorialObject\": {\"ref\": \"\"}, \"m_battleScene\": true}}], \"children\": [{\"components\": [{\"type\": \"UIPopupController\", \"fields\": {"
			+ "\"m_useStaticBoard\": true, \"m_boardTileColors\": [" + string.Join(", ", Enumerable.Repeat(row, 5)) + "], \"m_startConditions\": {\"m_list\": [{\"$type\": \"TimerCondition\"}]}, \"m_steps\": [{}]}}]}]}"));
		// Seventy frames let the tutorial start and deal its static board, after which 30 tiles
		// are green.
		Frames(70);
		Assert.True(new TileCountRequirement { m_TileAlignment = TileAlignment.GREEN, m_MinTileCount = 30 }.TestRequirement(null));
	}

	[Fact]
	public void ATutorialWhoseRequirementsAreMetLaterStartsItsConditionsOnce()
	{
		// A live character named by the hit condition below.
		GameObject boss = Object.Instantiate(Prefab("Boss", "{\"components\": [{\"type\": \"Character\", \"fields\": {\"m_LevelTable\": {\"resource\": \"map/EnemyLevels\"}}}], \"children\": [{\"name\": \"Skeleton\", \"components\": [{\"type\": \"Animator\"}]}]}"));
		UIPopupController tutorial = Object.Instantiate(Prefab("Tutorial", "{\"components\": [{\"type\": \"UIPopupController\", \"fields\": {\"m_requirements\": {\"m_requirements\": {\"m_list\": [{\"$type\": \"CompletedEncounterMapRequirement\", \"m_encounterMapID\": 5}]}},"
			+ " \"m_startConditions\": {\"m_list\": [{\"$type\": \"CharacterHitCondition\", \"m_characterName\": \"Boss\"}]}}}]}")).GetComponent<UIPopupController>();
		CountedRequirement counted = new CountedRequirement();
		// At index 0 it is checked ahead of the unmet map requirement on every check of the list.
		tutorial.m_requirements.m_requirements.Insert(0, counted);
		Frames(60);
		// The map requirement is met 60 frames in.
		m_player.m_completedEncounterMaps.Add(5);
		Frames(30);
		// Unmet requirements are checked again once a tenth of a second, not each frame.
		Assert.InRange(counted.m_tests, 2, 11);

		EventManager.NotifyEventAll(Events.EVENT_TAKE_DAMAGE, Participant(new UserData(boss)));
		Frames(1);
		// With its requirements met, the first hit on the boss makes the tutorial ready.
		Assert.True(tutorial.TutorialReadyToStart);
	}

	[Fact]
	public void AfterTheLastStoryMissionIsClaimedTheStoryPanelShowsNoMission()
	{
		// One story mission only, so claiming it leaves none.
		MissionManager manager = Manager(Mission("RescueCat", 1, "m_completionResults", 1), Mission("Kill", 1, "m_finishResults", 1));
		// Completes the story mission before the window opens.
		manager.RaiseMissionArcEvent(new RescueCatEvent(), new EventParticipant());
		QuestUI window = Object.Instantiate(AssetFactory.Instance().LoadAsset<GameObject>(StarMapUI.QUEST_UI_PREFAB_ID)).GetComponent<QuestUI>();
		window.Show();
		Frames(2);
		QuestDetailsUI story = window.GetComponentInChildren<QuestDetailsUI>();
		// While a story mission exists its text is shown.
		Assert.True(story.m_MainMissionObjText.enabled);

		story.OnStoryMissionCompleteButton();
		// After the claim and 130 frames the text is turned off rather than showing another
		// mission.
		Frames(130);
		Assert.False(story.m_MainMissionObjText.enabled);
	}

	[Fact]
	public void TheDailyArcsAndTheirBonusLootComeBackTheSameAfterASaveAndRestart()
	{
		// Nine possible bonus results paying 1 to 9, of which one is drawn.
		Prefab("Bonus", "{\"components\": [{\"type\": \"LootTable\", \"fields\": {\"m_loot\": {\"m_results\": {\"m_list\": [" + string.Join(", ", Enumerable.Range(1, 9).Select(a_amount => "{\"$type\": \"AddSCResult\", \"m_nMinSoftCurrency\": " + a_amount + "}")) + "]}}}}]}");
		// The daily kill goal needs 2, so one kill leaves it at 1 and unfinished.
		MissionManager manager = Manager(Mission("RescueCat", 1, "m_completionResults", 1), Mission("Kill", 2, "m_finishResults", 1), "{\"m_LootTable\": {\"resource\": \"MissionsTests/Bonus\"}}");
		manager.RaiseMissionArcEvent(new KillEvent(), new EventParticipant());
		int remaining = manager.GetSecondsRemainingForDailyMissions();
		Result bonus = Assert.Single(manager.BonusDailyCompletionLoot);
		// Saves with the goal at 1 and the bonus drawn; one frame lets the save complete.
		PersistManager.Instance().SavePlayerData(false);
		Frames(1);
		Engine.Reset();
		// Reseeding means a fresh draw would not replay the first draw's random sequence, so the
		// check below does not rest on the same numbers coming up again.
		UnityEngine.Random.seed = 99;

		// Builds the manager again from the MissionsTests/Missions file written before the
		// restart.
		manager = Object.Instantiate(Resources.Load<GameObject>("MissionsTests/Missions")).GetComponent<MissionManager>();
		manager.ValidateBonusMission(false);
		// Fetched again rather than read from m_player, which belongs to the player data from
		// before the restart.
		MissionArcProgress daily = Assert.Single(PersistManager.Instance().GetPlayerData().GetDailyMissionArcs());
		Assert.Equal((2, 1), (daily.MissionArc.ArcID, daily.MissionProgress[0].goalProgress[0].eventCount));
		// The time left is restored, not reset, allowing up to 5 s for the restart.
		Assert.InRange(manager.GetSecondsRemainingForDailyMissions(), remaining - 5, remaining);
		Assert.Same(bonus, Assert.Single(manager.BonusDailyCompletionLoot));
	}

	[Fact]
	public void TheCommunicationsButtonsOpenTheMailboxOrTheOfferWallAndBackClosesThemFirst()
	{
		Hud();
		CommunicationsUI screen = new GameObject("Communications").AddComponent<CommunicationsUI>();
		// Localization section and key shown when offers are unavailable.
		screen.m_TapjoyErrorText = new LocalizationText("Communications", "OffersUnavailable");

		Frames(1);
		screen.OnMail();
		Frames(1);
		// The mailbox opens as a child of the screen.
		Assert.True(MailboxUI.IsOpen() && MailboxUI.Instance.transform.parent == screen.transform);
		screen.OnOffer();
		Assert.Equal("offerwall", Platform.Ads.AdNetwork.Requests.Last());
		// The confirmation window shows the "OffersUnavailable" text.
		Assert.Equal("OffersUnavailable", Object.FindObjectOfType<UI.Confirmation.ConfirmationUI>().GetComponentInChildren<Text>().text);
		// The first back closes the mailbox, and the second leaves for the main deck.
		screen.OnBackButton();
		Frames(1);
		Assert.False(MailboxUI.IsOpen());
		screen.OnBackButton();
		Frames(5);
		Assert.Equal(new[] { GlobalRules.MAIN_DECK }, m_loadedScenes);
	}

	[Fact]
	public void TheInvasionSheetCountsDownItsTimerAndSkipEndsIt()
	{
		// Destroys itself after 5 s, and its text shows the time left in place of {TIME}.
		GameObject sheet = Object.Instantiate(Prefab("Sheet", "{\"components\": [{\"type\": \"TimedDestroy\", \"fields\": {\"m_DestroyTime\": 5}}, {\"type\": \"InvasionTutSheet\", \"fields\": {\"m_timedDestroy\": {\"ref\": \"\", \"type\": \"TimedDestroy\"},"
			+ " \"m_startInText\": {\"ref\": \"StartIn\", \"type\": \"LocalizedText\"}}}], \"children\": [{\"name\": \"StartIn\", \"components\": [{\"type\": \"Text\"}, {\"type\": \"LocalizedText\", \"fields\": {\"m_text\": {\"m_localizationKey\": \"Starts in {TIME}\"}}}]}]}"));
		Frames(80);
		// After 80 frames the text reads "Starts in 3".
		Assert.Equal("Starts in 3", sheet.GetComponentInChildren<Text>().text);
		sheet.GetComponent<InvasionTutSheet>().OnSkip();
		Frames(2);
		// Skip destroys the sheet within two frames.
		Assert.True(sheet == null);
	}

	[Fact]
	public void QuestItemsSortByGroupThenRarity()
	{
		// Group and rarity for each item: Item0 is (2, 0), Item1 (1, 3), Item2 (1, 1).
		List<QuestItemBehavior> items = new[] { "2, 0", "1, 3", "1, 1" }.Select((a_groupRarity, a_i) => Prefab("Item" + a_i, "{\"components\": [{\"type\": \"QuestItemBehavior\", \"fields\": {\"m_group\": "
			+ a_groupRarity.Replace(", ", ", \"m_rarity\": ") + "}}]}").GetComponent<QuestItemBehavior>()).ToList();
		items.Sort(new QuestItemBehaviorSorter());
		// Ascending by group, then by rarity: Item2 (1, 1) and Item1 (1, 3) come before Item0 (2,
		// 0).
		Assert.Equal(new[] { "Item2", "Item1", "Item0" }, items.Select(a_item => a_item.name));
	}

	[Fact]
	public void APlaylistEventFiresItsAudioEventOnStart()
	{
		new GameObject("Audio", typeof(AudioManager), typeof(DarkTonic.MasterAudio.MasterAudio));
		new GameObject("Music").AddComponent<DelayedPlaylistEvent>();
		Frames(1);
		// On its first frame the playlist event fires FadeOutAllMusic.
		Assert.Equal("FadeOutAllMusic", DarkTonic.MasterAudio.MasterAudio.Instance.FiredEvents.Last());
	}

	/// <summary>
	/// Passes every test and counts how many times it was asked, showing how often the tutorial
	/// checks its requirements.
	/// </summary>
	class CountedRequirement : Requirement
	{
		public int m_tests;

		public override bool TestRequirement(EventParticipant a_participant)
		{
			++m_tests;
			return true;
		}
	}
}
