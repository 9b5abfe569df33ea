/*
 * Builds a battle scene by hand and plays it through the same input and frame loop the game uses.
 * The constructor writes two extra ability files and registers them by ID, grants and seats the
 * companion, and assembles an inactive hierarchy: board, battleground spawns, hero with a one-rank
 * combo, and a turn manager wired to them by member name. It then activates the root, so every
 * component wakes with its references already set. Each test calls StartBattle, then drives the
 * board with synthetic pointer events (Pointer, ChainOfThree) or a bare tile tick (PassTileTurn),
 * and advances frames so coroutines and turns finish. Dispose deletes the written files before the
 * base teardown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

using Object = UnityEngine.Object;

/// <summary>
/// A battle scene as it is laid out: the turn manager with its board, battleground and the hero,
/// whose combo runs its shipped attack on a red chain and gives it an action point a tile, in a run
/// of the shipped map, with the shipped companion in the party; the shipped encounter's enemy.
/// </summary>
public class BattleTests : SceneTest, IDisposable
{
	/// <summary>
	/// IDs of shipped assets used below. MAP is written into the player's encounter map and is
	/// expected back from OnMapEnd when the player gives up.
	/// </summary>
	const int MAP = 1475126001, ENCOUNTER = 1475126009, HERO_ATTACK = 1475128001, COMPANION = 1475128007, BOOST = 1475128006, RUNESTONE = 1475128008, CHAIN_BONUS = 1475128009;
	/// <summary>
	/// IDs for the two generated abilities. The constructor maps them in the manifest so lookups by
	/// ID reach the files it writes.
	/// </summary>
	const int FREEZE_TID = 1700000002, GAIN_AP_TID = 1700000003;
	const int RED = 0, GREEN = 1, BLUE = 2;

	// Abilities the shipped content has no kind of: one that costs two action points and one that
	// counts its casts, written under resources/ for the test's run only.
	static readonly string[][] sm_resources =
	{
		new[] { "BattleTests/Freeze", "{\"components\": [{\"type\": \"Ability\", \"fields\": {\"m_fActionPoints\": {\"m_Data\": 2}, \"m_Actions\": {\"m_list\": [{\"$type\": \"BoardFreeze\", \"m_numToFreeze\": 2, \"m_duration\": 2}]}}}]}" },
		new[] { "BattleTests/GainAP", "{\"components\": [{\"type\": \"Ability\", \"fields\": {\"m_Actions\": {\"m_list\": [{\"$type\": \"ModifyActionPoints\", \"m_bAffectTarget\": false}]}}}]}" },
	};

	/// <summary>
	/// xUnit builds a new instance for each test, so these start fresh every time and are shared
	/// only by one test's helpers.
	/// </summary>
	TurnManager m_turnManager;
	BoardBehavior m_board;
	HeroCharacter m_hero;

	public BattleTests()
	{
		// Each entry pairs a path under the resources root with its JSON text. The directory is
		// created first because BattleTests/ may not exist yet.
		foreach (string[] resource in sm_resources)
		{
			string path = Path.Combine(Resources.RootPath, resource[0] + ".json");
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, resource[1]);
		}
		// Registers the generated abilities under their IDs, so an enemy option or bomb naming
		// FREEZE_TID or GAIN_AP_TID resolves like shipped content.
		Dictionary<int, AssetPath> manifest = Manifest();
		manifest[FREEZE_TID] = new AssetPath("BattleTests/Freeze.prefab");
		manifest[GAIN_AP_TID] = new AssetPath("BattleTests/GainAP.prefab");

		// The run needs a current encounter map. The give-up test expects it cleared and MAP
		// reported.
		PersistManager.Instance().GetPlayerData().m_pEncounterMap = new PersistManager.EncounterMap { m_nEncounterMapID = MAP, m_mapSeed = 5 };
		Wallet.Instance().Initialize();
		new GameObject("Audio").AddComponent<AudioManager>();
		EventParticipant granted = new EventParticipant();
		// The companion is granted through the same reward result that loot uses, and that result
		// needs a participant carrying analytics data.
		granted.AddData(new SpaceCatsAnalytics.AnalyticsParticipantData(0, "txn", Accounting.Ledger.Reason.Reward, CatsItemType.Unknown, EconomyEventReason.OpenContainer, EconomyEventTransactionType.Loot));
		new AddCompanionResult { m_CompanionTID = COMPANION }.RunResult(granted);
		// Seats the granted companion in slot 0. The companion test expects exactly one companion,
		// spawned under FriendSpawn1.
		PersistManager.Instance().GetPlayerData().Companions[0].SetActiveSlot(0);

		GameObject root = new GameObject("Battle");
		root.SetActive(false);
		m_board = Child(root, "Board").AddComponent<BoardBehavior>();
		// This order is what gives RED, GREEN and BLUE their meaning.
		Set(m_board, "m_TilePrefabs", new[] { "Red", "Green", "Blue", "Purple" }.Select(a_color => Resources.Load<GameObject>("Battle/Tile" + a_color)).ToArray());
		Set(m_board, "m_freezePrefab", Resources.Load<GameObject>("Battle/FrozenTile"));
		GameObject ground = Child(root, "BattleGround");
		Child(ground, "SmallSpawn1");
		GameObject heroObject = Child(Child(ground, "HeroSpawn"), "Hero");
		// The Animator goes on a child, not on the hero's root. The first test reads it with
		// GetComponentInChildren and expects the "Combo" trigger.
		Child(heroObject, "Skeleton").AddComponent<Animator>();
		m_hero = heroObject.AddComponent<HeroCharacter>();
		Set(m_hero, "m_LevelTable", Resources.Load<LevelTable>("Battle/HeroLevels"));
		m_hero.m_ActionOptions.Add(new ActionOption { m_nOptionID = 1, m_eAbilitySlot = AbilitySlot.BASIC, m_nAbilityTID = HERO_ATTACK });
		// A single rank: any chain meeting the red requirement grants action points and uses the
		// hero's ability slot, and plays "Combo" on the hero.
		ComboBehavior.ComboRank rank = new ComboBehavior.ComboRank();
		rank.m_Requirements.m_requirements.Add(new TileRequirement { m_TileAlignment = TileAlignment.RED });
		rank.m_Results.m_results.Add(new ActionPointResult());
		rank.m_Results.m_results.Add(new UseAbilitySlotResult());
		rank.m_sCharacterAnimation = "Combo";
		ComboBehavior combo = heroObject.AddComponent<ComboBehavior>();
		combo.m_Ranks.Add(rank);
		combo.m_bExecuteBoostAbilities = true;

		m_turnManager = root.AddComponent<TurnManager>();
		Set(m_turnManager, "m_Board", m_board.gameObject);
		Set(m_turnManager, "m_BattleGround", ground);
		Set(m_turnManager, "m_HeroSpawnPoint", heroObject.transform.parent.gameObject);
		// One friend spawn only, so the single seated companion has exactly one place to go.
		Set(m_turnManager, "m_FriendSpawnPoints", new List<GameObject> { Child(ground, "FriendSpawn1") });
		Set(m_turnManager, "m_ScreenTop", Child(root, "ScreenTop"));
		Set(m_turnManager, "m_screenTopAnchor", Child(root, "TopAnchor").transform);
		Set(m_turnManager, "m_screenBottomAnchor", Child(root, "BottomAnchor").transform);
		Set(m_turnManager, "m_BattleMapSpawn", Child(root, "MapSpawn"));
		Set(m_turnManager, "m_backpackObject", Child(root, "Backpack"));
		Set(m_turnManager, "m_FuryBotSpawnPoint", Child(ground, "FuryBotSpawn"));
		Set(m_turnManager, "m_FailureUITID", 1942762274);
		Set(m_turnManager, "m_ChainBonusTID", CHAIN_BONUS);
		Set(m_turnManager, "m_MapUI", Child(root, "MapUI").AddComponent<MapUI>());
		root.SetActive(true);
		// One frame lets Start run on the newly activated components before a test begins.
		Frames(1);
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
	/// worldPositionStays false keeps the child at its parent's origin with default local values.
	/// </summary>
	static GameObject Child(GameObject a_parent, string a_name)
	{
		GameObject child = new GameObject(a_name);
		child.transform.SetParent(a_parent.transform, false);
		return child;
	}

	/// <summary>
	/// Starts the shipped encounter with three tiles of a_colour in the bottom row's first three slots.
	/// </summary>
	void StartBattle(int a_colour = RED, bool a_primaryTarget = false)
	{
		// Queues before StartEncounter so the initial fill draws these three tiles first. Two
		// frames let the encounter spawn its enemies and the party.
		Queue(a_colour);
		m_turnManager.StartEncounter(AssetCacher.Instance().CacheAsset(ENCOUNTER).GetComponent<Encounter>(), a_primaryTarget, 0.0f, 0.0f);
		Frames(2);
	}

	/// <summary>The next three empty slots filled take tiles of a_colour.</summary>
	void Queue(int a_colour)
	{
		// QueueTile takes one prefab per call, so three calls cover a three-tile chain.
		for (int i = 0; i < 3; ++i)
		{
			m_board.QueueTile(m_board.TilePrefabs[a_colour]);
		}
	}

	/// <summary>
	/// The board itself is the event target, and the tile is identified only by pointerEnter. The
	/// event has no EventSystem behind it.
	/// </summary>
	void Pointer<T>(int a_col, int a_row, ExecuteEvents.EventFunction<T> a_handler) where T : IEventSystemHandler
	{
		PointerEventData pointer = new PointerEventData(null);
		pointer.pointerEnter = m_board.GetTileAt(a_col, a_row).gameObject;
		ExecuteEvents.Execute(m_board.gameObject, pointer, a_handler);
	}

	/// <summary>
	/// Drags over the first three tiles of a_row and lets go, the refill putting three tiles of a_next
	/// first in the top row, then lets the turns play out.
	/// </summary>
	void ChainOfThree(int a_row, int a_next = RED)
	{
		// The refill after the release draws these queued tiles, so the next turn has a known
		// chain. Sixty frames let the player's turn and the following turns play out.
		Queue(a_next);
		Pointer(0, a_row, ExecuteEvents.pointerDownHandler);
		Pointer(1, a_row, ExecuteEvents.dragHandler);
		Pointer(2, a_row, ExecuteEvents.dragHandler);
		Pointer(2, a_row, ExecuteEvents.pointerUpHandler);
		Frames(60);
	}

	int Count(Func<TileBehavior, bool> a_filter)
	{
		// Destroyed tiles compare equal to null through Unity's overloaded ==, so they are skipped
		// instead of passed to the filter.
		return m_board.BoardObjects.Count(a_tile => a_tile != null && a_filter(a_tile));
	}

	void PassTileTurn(int a_frames)
	{
		// The turn manager hosts the coroutine, which ticks the tiles once without a player move.
		// a_frames must cover its animations.
		m_turnManager.StartCoroutine(m_board.TickTilesCR());
		Frames(a_frames);
	}

	[Fact]
	public void AChainOfTheHerosColourIsDestroyedRefilledAndHurtsTheEnemyThroughTheHerosAttack()
	{
		StartBattle();
		EnemyCharacter enemy = m_turnManager.EnemiesList[0];
		StatusBarUI bar = enemy.GetComponentInChildren<StatusBarUI>();
		TileBehavior[] chain = { m_board.GetTileAt(0, 0), m_board.GetTileAt(1, 0), m_board.GetTileAt(2, 0) };
		// The drag over (3,3) is not next to the chain. The asserts still expect exactly the three
		// chain tiles gone and 30 tiles after the refill.
		Pointer(0, 0, ExecuteEvents.pointerDownHandler);
		Pointer(1, 0, ExecuteEvents.dragHandler);
		Pointer(3, 3, ExecuteEvents.dragHandler);
		Pointer(2, 0, ExecuteEvents.dragHandler);
		Assert.True(m_hero.GetComponentInChildren<Animator>().IsTriggerSet("Combo"));

		Pointer(2, 0, ExecuteEvents.pointerUpHandler);
		Frames(240);

		// Assert.Null would not see Unity's destroyed-object null, so the overloaded == is checked
		// instead.
		Assert.All(chain, a_tile => Assert.True(a_tile == null));
		Assert.Equal(30, Count(a_tile => true));
		// Three points, one for each tile in the three-tile red chain.
		Assert.Equal(3, m_hero.CurrActionPoints);
		Assert.True(m_turnManager.CanPlayerInteract);
		Assert.Equal((0f, 70f), (enemy.CurrentShield, enemy.CurrentHealth));
		// A fill of 0.7 goes with 70 health, which is 70/100 of the enemy's maximum.
		Assert.Equal(0.7f, bar.m_HealthFill.fillAmount, 3);
	}

	[Fact]
	public void TheCompanionJoinsTheBattleAndItsColourShowsItsChainBonusAndPoisonsTheEnemy()
	{
		StartBattle(GREEN);
		CompanionCharacter companion = Assert.Single(m_turnManager.CompanionsList);
		Assert.Equal("FriendSpawn1", companion.transform.parent.name);
		EnemyCharacter enemy = m_turnManager.EnemiesList[0];

		Pointer(0, 0, ExecuteEvents.pointerDownHandler);
		Pointer(1, 0, ExecuteEvents.dragHandler);
		Pointer(2, 0, ExecuteEvents.dragHandler);
		// The chain-bonus text appears while dragging, before the release.
		Assert.Equal("Green", m_turnManager.ScreenTop.GetComponentInChildren<Text>().text);
		// Queued after the drag but before the release, so the refill draws red.
		Queue(RED);
		Pointer(2, 0, ExecuteEvents.pointerUpHandler);
		Frames(60);

		Assert.Equal((0f, 95f), (enemy.CurrentShield, enemy.CurrentHealth));
		Assert.Equal("Poison", Assert.Single(enemy.m_Debuffs).m_pBuff.name);
	}

	[Fact]
	public void AnEnemyAttacksThePartyOnItsTurnAndWaitsForTheActionPointsOfACostlierAbility()
	{
		StartBattle(BLUE);
		EnemyCharacter enemy = m_turnManager.EnemiesList[0];
		Character[] party = { m_hero, m_turnManager.CompanionsList[0] };
		ChainOfThree(0, BLUE);
		Assert.True(enemy.m_pAnimator.IsTriggerSet("Attack"));
		// Exactly one party member ends the enemy turn at 80% of its maximum health.
		Assert.Single(party, a_member => a_member.CurrentHealth == 0.8f * a_member.MaxHealth);
		Assert.Equal(0, enemy.CurrActionPoints);

		// Freeze costs two action points (m_fActionPoints) and freezes two tiles (m_numToFreeze).
		enemy.m_ActionOptions = new List<ActionOption> { new ActionOption { m_nAbilityTID = FREEZE_TID } };
		// Row 4 is the top row, where the previous refill put the queued blue tiles.
		ChainOfThree(4, BLUE);
		Assert.Equal(0, enemy.CurrActionPoints);
		Assert.Equal(0, Count(a_tile => a_tile.IsFrozen));

		// The asserts expect the freeze cast only on the turn after this point is set, frozen
		// tiles on the board and the enemy back at zero.
		enemy.SetActionPoints(1);
		ChainOfThree(4, BLUE);

		Assert.Equal(2, Count(a_tile => a_tile.IsFrozen));
		Assert.Equal(0, enemy.CurrActionPoints);
	}

	[Fact]
	public void ChainsOfTheHerosColourWinTheEncounterAndPayItsXPWhenTheVictoryScreenCloses()
	{
		StartBattle();
		string won = null;
		m_turnManager.OnEncounterEndWon += (a_name, a_id, a_primary, a_wave) => won = a_name;
		ChainOfThree(0);
		ChainOfThree(4);
		ChainOfThree(4);

		// Instantiate names the copy "Encounter(Clone)", and that name is what OnEncounterEndWon
		// reports.
		Assert.Equal("Encounter(Clone)", won);
		Assert.Equal(10, m_hero.QueuedXP);
		Frames(120);
		Assert.False(m_turnManager.IsEncounterActive);
		Assert.False(m_turnManager.IsInBattle());

		m_turnManager.ReturnFromVictoryScreenAndAwardXP();
		Assert.Equal(0, m_hero.QueuedXP);
		Assert.Equal(10, PersistManager.Instance().GetPlayerData().m_nXP);
	}

	[Fact]
	public void KillingAChosenPrimaryTargetCountsForKillAndPrimaryTargetMissionsAndMeetsHitAndSelectTutorials()
	{
		// The arcs are started and the conditions are listening before the battle, so the kill
		// below is counted.
		List<Platform.MissionSystem.MissionArcProgress> arcs = MissionsTests.StartDailyArcs("missions/arcs/DefeatEnemies", "missions/arcs/DefeatPrimaryTargets");
		PopupCondition[] conditions = { new CharacterHitCondition { m_characterName = "Enemy1" }, new ColliderCharacterSelectCondition { m_colliderName = "Enemy1" } };
		Array.ForEach(conditions, a_condition => a_condition.Start(m_turnManager.gameObject));
		StartBattle(RED, true);
		EnemyCharacter enemy = m_turnManager.EnemiesList[0];

		m_turnManager.SetEnemyTarget(enemy, true, false);
		// 1000 damage exceeds the enemy's health, as the earlier tests show it at 100 or less.
		enemy.TakeDamage(1000.0f, AttackType.PHYSICAL, null, AttackResult.HIT);
		Frames(2);

		Assert.All(conditions, a_condition => Assert.True(a_condition.IsSatisfied()));
		Assert.Equal(new[] { 1, 1 }, MissionsTests.FirstGoalCounts(arcs));
	}

	[Fact]
	public void LosingThePartyByPlayingKnocksTheCompanionOutOffersARetryAndGivingUpEndsTheMap()
	{
		StartBattle(BLUE);
		CompanionCharacter companion = m_turnManager.CompanionsList[0];
		bool lost = false;
		int endedMap = -1;
		m_turnManager.OnEncounterMapLost += (a_invasion, a_enemiesAlive) => lost = a_enemiesAlive;
		m_turnManager.OnMapEnd += a_mapID => endedMap = a_mapID;

		// At most 12 turns, stopping once OnEncounterMapLost reports enemies still alive. Only the
		// first turn chains row 0, because StartBattle's tiles are there; later turns use the
		// refilled top row.
		for (int turn = 0; turn < 12 && !lost; ++turn)
		{
			ChainOfThree(turn == 0 ? 0 : 4, BLUE);
		}
		Assert.True(lost);
		Assert.NotNull(companion.KOIndicator);
		Assert.False(m_turnManager.CanPlayerInteract);
		// The failure screen's buttons are found by name and clicked through the same
		// pointer-click path as the UI.
		ExecuteEvents.Execute(GameObject.Find("Retry"), new PointerEventData(null), ExecuteEvents.pointerClickHandler);
		Frames(1);
		Assert.True(m_hero.IsAlive() && companion.IsAlive());
		Assert.True(companion.KOIndicator == null);
		Assert.True(m_turnManager.CanPlayerInteract);
		Assert.Null(Object.FindObjectOfType<FailureUI>());

		// Once both are dead again, GiveUp must clear the encounter map and report MAP through
		// OnMapEnd.
		m_hero.TakeDamage(1000.0f, AttackType.PHYSICAL, null, AttackResult.HIT);
		companion.TakeDamage(1000.0f, AttackType.PHYSICAL, null, AttackResult.HIT);
		Frames(2);
		ExecuteEvents.Execute(GameObject.Find("GiveUp"), new PointerEventData(null), ExecuteEvents.pointerClickHandler);
		Assert.Equal(MAP, endedMap);
		Assert.Null(PersistManager.Instance().GetPlayerData().m_pEncounterMap);
	}

	[Fact]
	public void ABoardBoostGoesOnATileOfItsColour()
	{
		// Boosts are stored as "TID:" strings. The button's count text reads "1" for this one
		// entry once the battle starts.
		PersistManager.Instance().GetPlayerData().m_pEncounterMap.m_boostsCollected.Add("TID:" + BOOST);
		BoostButtonUI button = new GameObject("BoostButton").AddComponent<BoostButtonUI>();
		// A persistent call binds the click to OnUseBoost the way a serialized button would.
		button.gameObject.AddComponent<Button>().onClick.AddPersistentCall(button, "OnUseBoost");
		Text count = button.gameObject.AddComponent<Text>();
		Set(button, "m_countText", count);
		button.BoostPrefab = Resources.Load<GameObject>("Battle/RedBoost").GetComponent<BoardBoost>();
		StartBattle();
		Assert.Equal("1", count.text);

		ExecuteEvents.Execute(button.gameObject, new PointerEventData(null), ExecuteEvents.pointerClickHandler);

		TileBehavior boosted = m_board.BoardObjects.Single(a_tile => a_tile.BoostAbility != null);
		Assert.Equal(TileAlignment.RED, boosted.TileColor);
		// Layer 1 at full weight marks the boosted tile's animation.
		Assert.Equal(1.0f, boosted.GetComponent<Animator>().GetLayerWeight(1));
		Assert.Equal("0", count.text);
		Assert.Empty(PersistManager.Instance().GetPlayerData().m_pEncounterMap.m_boostsCollected);
	}

	[Fact]
	public void AFrozenTileCannotBeChainedAndThawsWhenItsTurnsRunOut()
	{
		StartBattle();
		int selections = 0;
		m_board.TilesSelectedEvent += a_tiles => selections++;
		// The asserts expect exactly one frozen tile, carrying a FrozenTileUI child.
		m_board.FreezeTiles(1, 1);
		TileBehavior frozen = m_board.BoardObjects.Single(a_tile => a_tile.IsFrozen);
		Assert.NotNull(frozen.GetComponentInChildren<FrozenTileUI>());
		Pointer(frozen.Col, frozen.Row, ExecuteEvents.pointerDownHandler);
		// Pressing a frozen tile must not start a selection.
		Assert.Equal(0, selections);

		// One tile tick is enough to thaw it and remove its FrozenTileUI.
		PassTileTurn(90);

		Assert.False(frozen.IsFrozen);
		Assert.Null(frozen.GetComponentInChildren<FrozenTileUI>());
	}

	[Fact]
	public void ABombExplodesWithItsAbilityWhenItsCountdownEnds()
	{
		StartBattle();
		EnemyCharacter enemy = m_turnManager.EnemiesList[0];
		int actionPoints = enemy.CurrActionPoints;
		// A single bomb whose ability is GainAP. One tick ends its countdown here.
		m_board.CreateBombTiles(1, TileAlignment.NoTier, GAIN_AP_TID, 1);
		TileBehavior bomb = m_board.BoardObjects.Single(a_tile => a_tile.IsBomb);

		PassTileTurn(120);

		Assert.True(bomb == null);
		// GainAP (m_bAffectTarget false) adds one point to the enemy's own total.
		Assert.Equal(actionPoints + 1, enemy.CurrActionPoints);
		// The board is refilled to 30, none of them bombs.
		Assert.Equal(30, Count(a_tile => !a_tile.IsBomb));
	}

	[Fact]
	public void RunestonesCastTheirAbilityEachTurnUntilTheyReachTheBottomRow()
	{
		StartBattle();
		EnemyCharacter enemy = m_turnManager.EnemiesList[0];
		int actionPoints = enemy.CurrActionPoints;
		// Thirty runestones fill the board, whose rows 0 to 4 are six tiles wide.
		m_board.CreateRunestone(30, RUNESTONE, GAIN_AP_TID, 0);
		Assert.Equal(30, Count(a_tile => a_tile.IsRunestone));
		Frames(1);

		PassTileTurn(300);

		// After one tick the six bottom-row runestones are gone and replaced by plain tiles. Each
		// of the other 24 cast GainAP once: +24 points, 24 runestones, 30 tiles.
		Assert.Equal(actionPoints + 24, enemy.CurrActionPoints);
		Assert.Equal(24, Count(a_tile => a_tile.IsRunestone));
		Assert.Equal(30, Count(a_tile => true));
	}

	[Fact]
	public void TheHudsBackButtonUnwindsItsStackAndThePauseButtonPausesTheBattle()
	{
		LoginClient.Instance().Login(AuthenProvider.AP_ANON, false, false);
		GameObject hudObject = new GameObject("Hud");
		// The HUD stays inactive while its anchors and buttons are set, so its components wake
		// with them in place.
		hudObject.SetActive(false);
		HudController hud = hudObject.AddComponent<HudController>();
		foreach (string anchor in new[] { "Back", "Home", "Store", "LeaveMap" })
		{
			GameObject anchorObject = Child(hudObject, anchor + "Anchor");
			// Member names follow the m_<Name>ButtonAnchor and m_<Name>Button pattern for each of
			// the four anchors.
			Set(hud, "m_" + anchor + "ButtonAnchor", anchorObject);
			Set(hud, "m_" + anchor + "Button", Child(anchorObject, anchor).AddComponent<Button>());
		}
		GameObject pause = Child(hudObject, "Pause");
		Child(pause, "Button").AddComponent<Button>();
		Set(hud, "m_PauseButton", pause);
		Set(hud, "m_OptionsSpawnPoint", Child(hudObject, "Options"));
		Set(hud, "m_LevelDisplay", Child(hudObject, "Level"));
		Set(hud, "m_homeImage", hudObject.AddComponent<Image>());
		Set(hud, "m_loginWindow", Child(hudObject, "Login").AddComponent<LoginWindow>());
		hudObject.SetActive(true);
		Frames(1);

		List<string> calls = new List<string>();
		hud.PushNavigationFlow(m_board, () => calls.Add("board back"), a_from => calls.Add("board return"), () => true);
		hud.PushNavigationFlow(m_hero, () => calls.Add("hero back"), a_from => calls.Add("hero return"), () => true);
		Assert.True(hud.isBackVisible);
		// Holds Escape for exactly one frame, then releases it.
		Input.KeysDown.Add(KeyCode.Escape);
		Frames(1);
		Input.KeysDown.Clear();
		// Back runs the top flow's back callback, then the return callback of the flow below. One
		// entry is left.
		Assert.Equal(new[] { "hero back", "board return" }, calls);
		Assert.Single(hud.NavigationStack);

		hud.OnPauseButton();
		Assert.True(m_turnManager.Pause);
		Assert.True(OptionsUI.IsOpen());
		// Back closes the options opened by pause and unpauses, without popping a navigation
		// entry.
		hud.NavigateBack();
		Assert.False(OptionsUI.IsOpen());
		Assert.False(m_turnManager.Pause);
		Assert.Single(hud.NavigationStack);

		// A flow that refuses back stops the unwinding instead of freezing the game.
		hud.ChangeNavigationFlow(m_hero, () => calls.Add("hero back"), null, () => false);
		// Runs on a task with a five-second wait, so an unwind that never ends fails the assert
		// instead of hanging the run.
		Assert.True(System.Threading.Tasks.Task.Run(hud.NavigateBackUntilEmpty).Wait(5000));
		Assert.Equal(2, hud.NavigationStack.Count);
	}

	[Fact]
	public void TheWaveIndicatorsCatMovesAPipEachWaveAndBackToTheFirstWhenTheWavesStartAgain()
	{
		WaveIndicator waves = new GameObject("Waves").AddComponent<WaveIndicator>();
		// Pips sit at x = 0, 1, 2, 3, so the cat's x names the pip it is on.
		waves.Pips = Enumerable.Range(0, 4).Select(a_i => new GameObject("Pip" + a_i)).ToArray();
		for (int i = 0; i < 4; ++i)
		{
			waves.Pips[i].transform.position = new Vector3(i, 0f, 0f);
		}
		waves.XAnimation = new GameObject("X").AddComponent<Animator>();
		waves.SpaceCatImage = new GameObject("Cat").AddComponent<Image>();

		waves.AdvanceWave();
		Frames(70);
		Assert.Equal(1f, waves.SpaceCatImage.transform.position.x);
		waves.ResetWaveCount();
		Assert.Equal(0f, waves.SpaceCatImage.transform.position.x);
	}
}
