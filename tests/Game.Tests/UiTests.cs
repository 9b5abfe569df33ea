/*
 * Drives UI components through a per-test scene and asserts their effects on sounds, playlists,
 * transforms, saved player data, wallet balances and loaded levels. Helpers build each component
 * on an inactive GameObject, fill its fields, then activate it, so the component wakes with its
 * wiring already in place. Tests then send pointer events straight to targets with ExecuteEvents,
 * call public handlers, and let Frames advance time before checking results. Shared singletons
 * (GlobalRules, Wallet, PersistManager, HudController, TurnManager) carry state between setup and
 * assertions inside a test, and each test instance gets its own persistent data folder.
 */
using System;
using System.IO;
using System.Reflection;
using DarkTonic.MasterAudio;
using UI.Battleground;
using UI.Crew;
using UI.Selection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

using Object = UnityEngine.Object;

public class UiTests : SceneTest, IDisposable
{
	/// <summary>
	/// Template IDs used both as "TID:" string keys in saved records and as keys for AssetCacher
	/// lookups.
	/// </summary>
	const int CHEST = 1475127011;
	const int HERO_ATTACK = 1475128001, COMPANION_ATTACK = 1475128003, BOOST = 1475128006, COMPANION = 1475128007;

	/// <summary>
	/// Captured at construction, before the constructor redirects the path, so Dispose can put it
	/// back.
	/// </summary>
	private readonly string m_previousPath = Application.persistentDataPath;

	public UiTests()
	{
		// xUnit builds a new instance for each test, so every test saves into its own fresh temp
		// folder and never sees another test's player data.
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "UiTests-" + Guid.NewGuid());
		GlobalRules.Instance();
		// Initialize runs only once per process; later instances reuse the ready wallet, which is
		// why tests zero balances themselves.
		if (!Wallet.Instance().IsReady)
		{
			Wallet.Instance().Initialize();
		}
	}

	public override void Dispose()
	{
		// Base teardown runs before the folder is deleted.
		base.Dispose();
		if (Directory.Exists(Application.persistentDataPath))
		{
			Directory.Delete(Application.persistentDataPath, true);
		}
		Application.persistentDataPath = m_previousPath;
	}

	static SpecificSoundGroup Group(string a_name)
	{
		SpecificSoundGroup group = new SpecificSoundGroup();
		group.m_soundGroup = a_name;
		// An empty name selects the kNone bank, which the tests rely on for silence: those groups
		// never appear in PlayedSounds.
		group.m_soundBank = a_name == "" ? PlatformAudioManager.SoundBank.kNone : PlatformAudioManager.SoundBank.kUI;
		return group;
	}

	/// <summary>A button's sound behaviour as its prefab holds it; groups named "" are silent.</summary>
	static T Sounds<T>(GameObject a_button, string a_down, string a_click, string a_disabledClick) where T : ButtonSoundsBehavior
	{
		// AddComponent on an inactive object defers Awake until activation, so the groups set
		// below are in place when the behaviour first runs.
		a_button.SetActive(false);
		T sounds = a_button.AddComponent<T>();
		sounds.m_onPointerDown = Group(a_down);
		// Pointer up, enter and exit stay silent in every button built here, so only down, click
		// and disabled-click can be recorded.
		sounds.m_onPointerUp = Group("");
		sounds.m_onClick = Group(a_click);
		sounds.m_onClickWhileDisabled = Group(a_disabledClick);
		sounds.m_onPointerEnter = Group("");
		sounds.m_onPointerExit = Group("");
		a_button.SetActive(true);
		return sounds;
	}

	/// <summary>The audio plugin's objects that the _GlobalScripts hold.</summary>
	static MasterAudio AudioScene(out PlaylistController a_playlist)
	{
		a_playlist = GlobalRules.Instance().GetComponentInChildren<PlaylistController>();
		return GlobalRules.Instance().GetComponentInChildren<MasterAudio>();
	}

	static void Press<T>(GameObject a_target, ExecuteEvents.EventFunction<T> a_event) where T : IEventSystemHandler
	{
		// Delivers a fresh PointerEventData directly to the target, with no raycast, so no canvas
		// or camera is needed.
		ExecuteEvents.Execute(a_target, new PointerEventData(EventSystem.current), a_event);
	}

	[Fact]
	public void ButtonGridAndStealthSoundsAndScenePlaylistsReachTheAudioPlugin()
	{
		PlaylistController playlist;
		MasterAudio audio = AudioScene(out playlist);
		GameObject button = new GameObject("Button", typeof(Button));
		Sounds<ButtonSoundsBehavior>(button, "UI_Down", "UI_Click", "UI_Denied");
		GameObject card = new GameObject("Card");
		// The card plays only on click; down and disabled click are silent.
		Sounds<GridEntrySounds>(card, "", "Grid_Click", "");
		GameObject stealth = new GameObject("Stealth");
		StealthButtonSounds stealthSounds = Sounds<StealthButtonSounds>(stealth, "Stealth_Down", "", "");
		Set(stealthSounds, "m_noConsumables", Group("Stealth_None"));
		CrossfadeToPlaylist music = new GameObject("Music").AddComponent<CrossfadeToPlaylist>();
		Set(music, "m_playlists", new[] { "MainDeck" });
		Set(music, "m_delaySeconds", 0.5f);
		Frames(10);
		Assert.NotNull(audio.transform.Find("UI_Denied"));
		// After ten frames the 0.5 second delay on the crossfade must not have elapsed yet, so no
		// playlist is current.
		Assert.Equal("", playlist.CurrentPlaylistName);

		Press(button, ExecuteEvents.pointerDownHandler);
		Press(button, ExecuteEvents.pointerClickHandler);
		button.GetComponent<Button>().interactable = false;
		// Clicking a non-interactable button is expected to play the disabled-click group instead
		// of the click group.
		Press(button, ExecuteEvents.pointerClickHandler);
		Press(card, ExecuteEvents.pointerClickHandler);
		// With no stealth consumables the down press plays m_noConsumables; after the count
		// becomes 2 the same press plays the ordinary down sound.
		Press(stealth, ExecuteEvents.pointerDownHandler);
		PersistManager.Instance().GetPlayerData().m_nStealthFields = 2;
		Press(stealth, ExecuteEvents.pointerDownHandler);
		// The expected order matches the press order above, one entry per press; silent groups add
		// nothing.
		Assert.Equal(new[] { "UI_Down", "UI_Click", "UI_Denied", "Grid_Click", "Stealth_None", "Stealth_Down" }, audio.PlayedSounds);

		Frames(30);
		Assert.Equal("MainDeck", playlist.CurrentPlaylistName);
		Assert.True(playlist.PlaylistIsPlaying);
	}

	[Fact]
	public void FadeSlideShakeTweenSpinAndScaleHelpersAnimateOverFrames()
	{
		GameObject faded = new GameObject("Faded", typeof(Image));
		// Kept inactive until both FadeIn and SlideIn are configured, so their start values (alpha
		// 0, x offset 100) are taken from the durations and offset set here.
		faded.SetActive(false);
		FadeIn fade = faded.AddComponent<FadeIn>();
		fade.Duration = 0.5f;
		fade.Delay = 0.2f;
		SlideIn slide = faded.AddComponent<SlideIn>();
		slide.Offset = new Vector3(100, 0, 0);
		slide.Duration = 0.5f;
		faded.SetActive(true);
		ObjectXYShake shake = new GameObject("Camera").AddComponent<ObjectXYShake>();
		RectTransformTween tween = new GameObject("Popup").AddComponent<RectTransformTween>();
		tween.m_TweenTime = 0.5f;
		RotationVelocity spin = new GameObject("Wheel").AddComponent<RotationVelocity>();
		spin.m_fZ = 90;
		ScaleHelper scale = new GameObject("Loot").AddComponent<ScaleHelper>();
		Frames(1);
		int shakesEnded = 0;
		shake.ShakeEnd += a_object => shakesEnded++;
		// Amplitudes 5 and 3 on the x and y axes, checked below as a point on the ellipse x²/25 +
		// y²/9 = 1.
		shake.AddShake(5, 3, 0.2f);
		scale.Scale(Vector3.one, new Vector3(3, 3, 3), 0.5f);
		// Right after one frame the 0.2 second delay keeps the image fully transparent and still
		// offset by 100.
		Assert.Equal(0f, faded.GetComponent<Image>().color.a);
		Assert.Equal(100f, faded.transform.localPosition.x);

		Frames(6);
		Vector3 shaken = shake.transform.localPosition;
		// A shaken point lies on the ellipse with radii 5 and 3; for example x = 3, y = 2.4 gives
		// 9/25 + 5.76/9 = 0.36 + 0.64 = 1.
		Assert.Equal(1f, shaken.x * shaken.x / 25 + shaken.y * shaken.y / 9, 3);
		// Mid-animation values must lie strictly between start and end: scale between 1 and 3,
		// tween y between 0 and 100.
		Assert.InRange(scale.transform.localScale.x, 1.01f, 2.99f);
		Assert.InRange(tween.transform.localPosition.y, 1f, 99f);

		Frames(60);
		Assert.Equal(1f, faded.GetComponent<Image>().color.a);
		Assert.Equal(0f, faded.transform.localPosition.x);
		// Once the shake ends the transform is back at zero and ShakeEnd has fired exactly once.
		Assert.Equal(Vector3.zero, shake.transform.localPosition);
		Assert.Equal(1, shakesEnded);
		Assert.Equal(new Vector3(3, 3, 3), scale.transform.localScale);
		// ScaleHelper is expected to disable itself after reaching its target.
		Assert.False(scale.enabled);
		// Unity's overloaded == reports a destroyed object as null, so this checks the tween
		// destroyed its own GameObject when finished.
		Assert.True(tween == null);
		Assert.InRange(spin.transform.localEulerAngles.z, 90f, 120f);
	}

	/// <summary>The star map's button dock as the scene holds it, with one button inside.</summary>
	static RolloutButtonUI Dock(out RolloutButton a_button, out GameObject a_buttonAlert)
	{
		GameObject dock = new GameObject("ButtonDock");
		// Inactive while fields are set so RolloutButtonUI wakes fully wired.
		dock.SetActive(false);
		RolloutButtonUI ui = dock.AddComponent<RolloutButtonUI>();
		GameObject arrow = new GameObject("Arrow", typeof(Image));
		arrow.transform.SetParent(dock.transform, false);
		GameObject alert = new GameObject("Alert");
		alert.transform.SetParent(dock.transform, false);
		a_button = new GameObject("QuestButton").AddComponent<RolloutButton>();
		a_buttonAlert = new GameObject("QuestAlert");
		// Starts hidden; the Enable step in the dock test turns it on to check that the dock alert
		// mirrors it.
		a_buttonAlert.SetActive(false);
		Set(a_button, "m_alert", a_buttonAlert);
		Set(ui, "m_rolloutButtons", new System.Collections.Generic.List<RolloutButton> { a_button });
		// Rolled in sits at y = -100 and rolled out at y = 50; the dock test checks both
		// positions.
		Set(ui, "m_rolledInPosition", new Vector2(0, -100));
		Set(ui, "m_rolledOutPosition", new Vector2(0, 50));
		Set(ui, "m_rollTime", 0.25f);
		Set(ui, "m_rollInTime", 1f);
		Set(ui, "m_moveHelper", dock.AddComponent<MoveHelper>());
		Set(ui, "m_alert", alert);
		Set(ui, "m_button", new GameObject("DockButton", typeof(Button)).GetComponent<Button>());
		Set(ui, "m_autoRollinSound", Group("Dock_RollIn"));
		Set(ui, "m_arrowImage", arrow.GetComponent<Image>());
		dock.SetActive(true);
		return ui;
	}

	[Fact]
	public void StarMapDockRollsOutAndBackInAndComesBackAfterDisable()
	{
		RolloutButton button;
		GameObject buttonAlert;
		RolloutButtonUI dock = Dock(out button, out buttonAlert);
		Frames(1);

		dock.Show();
		// After rolling out the arrow's y scale is -1; after the auto roll-in it is back to 1.
		Frames(20);
		Assert.Equal(50f, dock.transform.position.y, 3);
		Assert.Equal(-1f, dock.transform.Find("Arrow").localScale.y);
		Frames(60);
		Assert.Equal(-100f, dock.transform.position.y, 3);
		Assert.Equal(1f, dock.transform.Find("Arrow").localScale.y);

		// While disabled, a click must not move the dock and the dock's own alert stays hidden.
		dock.Disable();
		dock.OnRolloutButtonClicked();
		Frames(20);
		Assert.Equal(-100f, dock.transform.position.y, 3);
		Assert.False(dock.GetComponent<RolloutButtonUI>().transform.Find("Alert").gameObject.activeSelf);

		buttonAlert.SetActive(true);
		// Enable picks up the button's active alert at once, before any frame passes.
		dock.Enable();
		Assert.True(dock.transform.Find("Alert").gameObject.activeSelf);
		dock.OnRolloutButtonClicked();
		Frames(20);
		Assert.Equal(50f, dock.transform.position.y, 3);

		dock.Show();
		// Clicking a rollout button while shown keeps the dock out: it is still at y = 50 after 80
		// frames, well past the auto roll-in seen earlier.
		ExecuteEvents.Execute(button.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
		Frames(80);
		Assert.Equal(50f, dock.transform.position.y, 3);
	}

	[Fact]
	public void HighQualityOutlineSpreadsSixteenCopiesEvenlyAroundTheEllipse()
	{
		GameObject label = new GameObject("Label", typeof(Text));
		StrongOutline outline = label.AddComponent<StrongOutline>();
		outline.quality = StrongOutline.OutlineQualityChoices.High;
		outline.effectDistance = new Vector2(2, 2);
		// One source vertex; High quality is expected to add sixteen copies around it, giving 17
		// vertices.
		System.Collections.Generic.List<UIVertex> verts = new System.Collections.Generic.List<UIVertex> { UIVertex.simpleVert };

		outline.ModifyVertices(verts);

		Assert.Equal(17, verts.Count);
		// Copies are spaced 360/16 = 22.5 degrees apart at radius 2 (effectDistance 2 on both
		// axes), so the copy at index 15 sits at 15 × 22.5 = 337.5 degrees.
		Vector3 last = verts[15].position;
		Assert.Equal(2 * Mathf.Cos(337.5f * Mathf.Deg2Rad), last.x, 3);
		Assert.Equal(2 * Mathf.Sin(337.5f * Mathf.Deg2Rad), last.y, 3);
	}

	[Fact]
	public void ScrollListIgnoresTheWholeDragWhileAnInfoPopupIsUp()
	{
		GameObject popup = new GameObject("Popup");
		GameObject manager = new GameObject("InfoPopupManager");
		manager.SetActive(false);
		// The manager is inactive until m_popup is set, and the popup object starts active, so the
		// first drag begins while a popup is up.
		Set(manager.AddComponent<UI.InfoPopups.InfoPopupManager>(), "m_popup", popup);
		manager.SetActive(true);
		GameObject list = new GameObject("List");
		list.SetActive(false);
		// Loaded by name from Assembly-CSharp; the cast shows the type derives from ScrollRect.
		ScrollRect scroll = (ScrollRect)list.AddComponent(Type.GetType("BlockingScrollRect, Assembly-CSharp"));
		scroll.content = new GameObject("Content", typeof(RectTransform)).GetComponent<RectTransform>();
		list.SetActive(true);
		PointerEventData drag = new PointerEventData(EventSystem.current);
		drag.delta = new Vector2(0, 30);

		ExecuteEvents.Execute(list, drag, ExecuteEvents.beginDragHandler);
		// Hiding the popup mid-drag must not unblock a drag that started while it was visible, so
		// the content stays at y = 0.
		popup.SetActive(false);
		ExecuteEvents.Execute(list, drag, ExecuteEvents.dragHandler);
		Assert.Equal(0f, scroll.content.anchoredPosition.y);

		// A drag begun with the popup hidden moves the content by the full 30 unit delta.
		ExecuteEvents.Execute(list, drag, ExecuteEvents.beginDragHandler);
		ExecuteEvents.Execute(list, drag, ExecuteEvents.dragHandler);
		Assert.Equal(30f, scroll.content.anchoredPosition.y);
	}
	/// <summary>The HUD as a scene holds it, its buttons' anchors wired; it stays across scene loads.</summary>
	static HudController Hud()
	{
		GameObject root = new GameObject("Hud");
		root.SetActive(false);
		HudController hud = root.AddComponent<HudController>();
		// Each name fills a field named m_<name>ButtonAnchor, e.g. m_BackButtonAnchor, with a
		// child of the HUD root.
		foreach (string anchor in new[] { "Back", "Home", "Store", "LeaveMap" })
		{
			GameObject child = new GameObject(anchor);
			child.transform.SetParent(root.transform, false);
			Set(hud, "m_" + anchor + "ButtonAnchor", child);
		}
		// Kept across scene loads so the HUD survives the level switch that OnBackButton triggers;
		// the static instance is set by hand because nothing else assigns it here.
		Object.DontDestroyOnLoad(root);
		HudController.instance = hud;
		return hud;
	}

	[Fact]
	public void ReadyRoomBackButtonLoadsTheMainDeck()
	{
		HudController hud = Hud();
		new GameObject("ReadyRoom").AddComponent<ReadyRoomUI>();
		Frames(1);
		// ReadyRoomUI is expected to show the HUD's Back anchor after its first frame.
		Assert.True(hud.transform.Find("Back").gameObject.activeSelf);

		hud.OnBackButton();
		Frames(5);
		Assert.Equal(GlobalRules.MAIN_DECK, Application.loadedLevelName);
	}

	/// <summary>A body window of the character-select scene, its body spawned by TID as it wakes.</summary>
	static CharacterSelectWindow BodyWindow(CharacterSelect a_select, Button a_continue, int a_bodyTID)
	{
		GameObject root = new GameObject("Window" + a_bodyTID, typeof(Animator));
		// Inactive until m_bodyTID and the links are set, because the window spawns its body from
		// that TID as it wakes.
		root.SetActive(false);
		CharacterSelectWindow window = root.AddComponent<CharacterSelectWindow>();
		window.m_characterTransform = new GameObject("Body").transform;
		window.m_characterTransform.SetParent(root.transform, false);
		window.m_characterSelect = a_select;
		window.m_continueButton = a_continue;
		window.m_bodyTID = a_bodyTID;
		root.SetActive(true);
		return window;
	}

	[Fact]
	public void CharacterSelectPicksABodyAndContinuesToTheMainDeck()
	{
		GameObject continueObject = new GameObject("Continue", typeof(Image), typeof(Button));
		continueObject.SetActive(false);
		ColorStateComponent colors = continueObject.AddComponent<ColorStateComponent>();
		// The only colour state is "Locked" (gray), so the button starts gray and locked.
		colors.m_colorStates = new[] { new ColorStateComponent.ColorState { m_stateName = "Locked", m_stateColor = Color.gray } };
		colors.m_initialState = "Locked";
		continueObject.SetActive(true);
		Button continueButton = continueObject.GetComponent<Button>();
		continueButton.interactable = false;
		CharacterSelect select = new GameObject("CharacterSelect").AddComponent<CharacterSelect>();
		CharacterSelectWindow male = BodyWindow(select, continueButton, 1705162370);
		CharacterSelectWindow female = BodyWindow(select, continueButton, 831483195);
		Set(select, "m_windows", new System.Collections.Generic.List<CharacterSelectWindow> { male, female });
		Frames(1);
		Assert.Equal(Color.gray, continueObject.GetComponent<Image>().color);
		// The second window's body is spawned under its character transform after one frame.
		Assert.NotNull(female.m_characterTransform.GetComponentInChildren<Animator>());

		male.SendMessage("OnClick");
		// Selecting the second window deselects the first, unlocks Continue and turns its image
		// white.
		female.SendMessage("OnClick");
		Assert.True(continueButton.interactable);
		Assert.Equal(Color.white, continueObject.GetComponent<Image>().color);
		Assert.False(male.Selected);
		Assert.True(female.GetComponent<Animator>().GetBool("Selected"));
		Assert.True(female.m_characterTransform.GetComponentInChildren<Animator>().IsTriggerSet("LevelUp"));

		select.OnContinue();
		Frames(5);
		// OnContinue stores a body TID and the chosen flag in player data before loading the main
		// deck; the stored TID checked here differs from both window TIDs.
		Assert.Equal(935466823, PersistManager.Instance().GetPlayerData().m_bodyTID);
		Assert.True(PersistManager.Instance().GetPlayerData().m_chosenCharacter);
		Assert.Equal(GlobalRules.MAIN_DECK, Application.loadedLevelName);
	}

	static T Content<T>(int a_tid) where T : Component
	{
		// Returns the component on the cached prefab itself, not on a new instance.
		return AssetCacher.Instance().CacheAsset(a_tid).GetComponent<T>();
	}

	/// <summary>A hero of a_level with one ability option, as its prefab holds it.</summary>
	static HeroCharacter Hero(int a_level)
	{
		GameObject root = new GameObject("Hero");
		root.SetActive(false);
		new GameObject("Skeleton", typeof(Animator)).transform.SetParent(root.transform, false);
		HeroCharacter hero = root.AddComponent<HeroCharacter>();
		Set(hero, "m_LevelTable", Resources.Load<LevelTable>("Battle/HeroLevels"));
		// XP is (level - 1) × 100, so Hero(7) gets 600; it is written to the hero and to player
		// data so both agree.
		Set(hero, "m_nXP", (a_level - 1) * 100);
		PersistManager.Instance().GetPlayerData().m_nXP = (a_level - 1) * 100;
		// One basic ability option with ID 1 that starts at ability level 0.
		hero.m_ActionOptions.Add(new ActionOption { m_nOptionID = 1, m_eAbilitySlot = AbilitySlot.BASIC, m_nAbilityTID = HERO_ATTACK });
		root.SetActive(true);
		return hero;
	}

	[Fact]
	public void UpgradeWindowBuysAnAbilityUpgradeWithGemsAndRefusesWithoutThem()
	{
		Hud();
		HeroCharacter hero = Hero(7);
		ActionOption option = hero.m_ActionOptions[0];
		CrewUIController crew = new GameObject("Crew").AddComponent<CrewUIController>();
		Set(crew, "m_upgradeSkillUIPrefab", Resources.Load<UpgradeSkillUI>("ui/UpgradeSkillUI"));
		CatsCurrency gems = Wallet.Instance().SpaceGems;
		// Zeroes the gem balance so the first press below has nothing to spend.
		gems.Subtract((int)gems.Balance, new Accounting.PurchaseInfo());
		int upgrades = 0;
		UpgradeSkillUI window = crew.ShowUpgradeSkill(hero, Content<Ability>(HERO_ATTACK), option, () => upgrades++);
		GameObject button = window.transform.Find("UpgradeButton").gameObject;
		Frames(1);

		Press(button, ExecuteEvents.pointerClickHandler);
		Frames(1);
		// With no gems the upgrade is refused: an insufficient-funds panel opens and the level
		// stays 0.
		Assert.NotNull(window.GetComponentInChildren<UI.Confirmation.InsufficientFundsUI>());
		Assert.Equal(0, option.m_nAbilityLevel);

		gems.Add(60, new Accounting.PurchaseInfo());
		Press(button, ExecuteEvents.pointerClickHandler);
		Frames(120);
		Assert.Equal(1, option.m_nAbilityLevel);
		Assert.Equal(1, upgrades);
		// Starting from 60 gems, one upgrade leaves 10, so this upgrade cost 50; the level label
		// reads "2", one more than the stored ability level 1.
		Assert.Equal(10m, gems.Balance);
		Assert.Equal("2", window.transform.Find("Abilities/Current/Level").GetComponent<Text>().text);

		// At the maximum level, 10 + 40 = 50 gems would be enough, yet the press must change
		// neither the level nor the balance.
		option.m_nAbilityLevel = GlobalRules.Instance().m_nMaxAbilityUpgrade;
		gems.Add(40, new Accounting.PurchaseInfo());
		Press(button, ExecuteEvents.pointerClickHandler);
		Frames(120);
		Assert.Equal(GlobalRules.Instance().m_nMaxAbilityUpgrade, option.m_nAbilityLevel);
		Assert.Equal(50m, gems.Balance);
	}

	[Fact]
	public void ResearchRowBuysItsNextUpgradeWithPawCoins()
	{
		CatsCurrency coins = Wallet.Instance().PawCoins;
		// Balance set to exactly 30 paw coins: enough for one upgrade at 20, then short of the
		// next at 40.
		coins.Subtract((int)coins.Balance, new Accounting.PurchaseInfo());
		coins.Add(30, new Accounting.PurchaseInfo());
		GameObject screen = new GameObject("Research");
		screen.SetActive(false);
		ResearchUI research = screen.AddComponent<ResearchUI>();
		Set(research, "m_entryPrefab", Resources.Load<ResearchEntry>("ui/ResearchEntry"));
		Set(research, "m_entryParent", screen.transform);
		// Activation spawns one ResearchEntry under the screen for each salvage entry; the test
		// expects IDs 1 to 5 in that order.
		screen.SetActive(true);
		Frames(1);
		ResearchEntry[] rows = screen.GetComponentsInChildren<ResearchEntry>();
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, System.Array.ConvertAll(rows, a_row => a_row.SalvageInfo.Id));
		ResearchEntry furyBot = rows[0];
		Assert.Equal("x20", furyBot.transform.Find("Buy/Cost").GetComponent<Text>().text);

		Press(furyBot.transform.Find("Buy").gameObject, ExecuteEvents.pointerClickHandler);
		Assert.Equal(1, GlobalRules.Instance().m_salvageSettings.GetUpgradePlayerIndex(1));
		// 30 - 20 = 10 coins left; the row now shows the next cost x40, progress 1/3 and a spawned
		// fanfare text.
		Assert.Equal(10m, coins.Balance);
		Assert.Equal("x40", furyBot.transform.Find("Buy/Cost").GetComponent<Text>().text);
		Assert.Equal("1/3", furyBot.transform.Find("Amount").GetComponent<Text>().text);
		Assert.NotNull(furyBot.transform.Find("Spawn/FloatFanfareText"));

		// With 10 coins against a cost of 40 the second press changes neither the upgrade index
		// nor the balance.
		Press(furyBot.transform.Find("Buy").gameObject, ExecuteEvents.pointerClickHandler);
		Assert.Equal(1, GlobalRules.Instance().m_salvageSettings.GetUpgradePlayerIndex(1));
		Assert.Equal(10m, coins.Balance);
	}

	static PersistManager.Companion Companion(RarityTier a_rarity, int a_xp, int a_level)
	{
		PersistManager.Companion companion = new PersistManager.Companion("TID:" + COMPANION);
		companion.m_eRarity = a_rarity;
		companion.m_eCharacterType = CharacterType.ATTACKER;
		// XP and level are set together; the catalog test reads the level label and XP fill from
		// these values.
		companion.SetXP(a_xp, a_level);
		// Registers the record in player data so the catalog finds it.
		PersistManager.Instance().GetPlayerData().AddCompanion(EconomyEventTransactionType.Loot, EconomyEventReason.Unknown, companion);
		return companion;
	}

	[Fact]
	public void CrewCatalogFillsCompanionCardsFromTheirRecordsAndSortsThem()
	{
		PersistManager.Companion common = Companion(RarityTier.COMMON, 0, 1);
		PersistManager.Companion rare = Companion(RarityTier.RARE, 150, 2);
		rare.m_isFavorited = true;
		// Favorited and in active slot 0, so the rare record should sort before the common one.
		rare.SetActiveSlot(0);
		// Instantiated from the cached prefab so the catalog comes with its Scroll/Grid hierarchy
		// and child prefabs.
		CrewCatalogUI catalog = ((GameObject)Object.Instantiate(AssetCacher.Instance().CacheAsset(1761915271))).GetComponent<CrewCatalogUI>();

		catalog.ShowUI(false);
		Frames(2);
		Transform grid = catalog.transform.Find("Scroll/Grid");
		CompanionGridItem first = grid.GetChild(0).GetComponent<CompanionGridItem>();
		CompanionGridItem second = grid.GetChild(1).GetComponent<CompanionGridItem>();
		Assert.Same(rare, first.GetCompanionPersistData());
		Assert.Same(common, second.GetCompanionPersistData());
		Assert.Equal("2", first.transform.Find("Level").GetComponent<Text>().text);
		Assert.True(first.transform.Find("Favorite").gameObject.activeSelf);
		Assert.Equal("LastUsedBanner(Clone)", first.transform.GetChild(0).name);
		// CompareTo returns 1 when the receiver sorts after the argument: the common card after
		// the rare one, and a companion card after a hero card.
		Assert.Equal(1, second.CompareTo(first));
		Assert.Equal(1, first.CompareTo(new GameObject("Hero").AddComponent<HeroGridItem>()));

		first.LoadCharacterData();
		first.SetViewState(CharacterGridItem.ViewState.Stats);
		Assert.True(first.transform.Find("Stats").gameObject.activeSelf);
		// With 150 XP at level 2 the XP bar is expected half full.
		Assert.Equal(0.5f, first.transform.Find("Stats/XP").GetComponent<Image>().fillAmount, 3);
		Assert.Equal(COMPANION_ATTACK, first.transform.Find("Stats/Ability0/Popup").GetComponent<UI.InfoPopups.InfoPopupContent.AbilityInfoPopupSetter>().AbilityPrefab.GetComponent<TemplateID>().TID);
		// Loading character data is expected to assign a liked snack category to the record.
		Assert.NotEqual(Snack.Category.NONE, rare.m_likedSnackCategory);
	}

	[Fact]
	public void BackpackListsTheLootInTheBagAndPlaysItsSounds()
	{
		PlaylistController playlist;
		MasterAudio audio = AudioScene(out playlist);
		GameObject board = new GameObject("Board");
		board.SetActive(false);
		TurnManager turns = board.AddComponent<TurnManager>();
		Set(turns, "m_BoardBehavior", board.AddComponent<BoardBehavior>());
		// Set by hand so BackpackUI finds this board through the static instance.
		TurnManager.sm_Instance = turns;
		PersistManager.EncounterMap map = new PersistManager.EncounterMap();
		// Two entries with the same chest key, plus one boost, give two rows below: the chest
		// shown as x2 and the boost as x1.
		map.m_lootCollected.AddRange(new[] { "TID:" + CHEST, "TID:" + CHEST });
		map.m_boostsCollected.Add("TID:" + BOOST);
		PersistManager.Instance().GetPlayerData().m_pEncounterMap = map;
		GameObject window = new GameObject("Backpack", typeof(Animator));
		window.SetActive(false);
		BackpackUI backpack = window.AddComponent<BackpackUI>();
		GameObject grid = new GameObject("Grid");
		grid.transform.SetParent(window.transform, false);
		Set(backpack, "m_containerGrid", grid);
		Set(backpack, "m_lootContainerSlotPrefab", Resources.Load<GameObject>("ui/LootContainerSlot"));
		Set(backpack, "m_noItemsText", new GameObject("NoItems").AddComponent<Text>());
		Set(backpack, "m_onLootCollect", Group("Loot_Collect"));
		Set(backpack, "m_onLootInBag", Group("Loot_InBag"));
		Frames(1);

		// OnClick toggles the window: the first call opens and fills the grid, the second closes
		// it over the following frames.
		backpack.OnClick();
		Assert.True(window.activeSelf);
		Assert.Equal(2, grid.transform.childCount);
		Text[] first = grid.transform.GetChild(0).GetComponentsInChildren<Text>();
		Assert.Equal(new LocalizationText("Rewards", "Chest").Text, first[0].text);
		Assert.Equal(" x2", first[1].text);
		Assert.Equal(" x1", grid.transform.GetChild(1).GetComponentsInChildren<Text>()[1].text);
		backpack.LootCollected();
		backpack.LootInBag();
		// Each call plays its own group once, in call order.
		Assert.Equal(new[] { "Loot_Collect", "Loot_InBag" }, audio.PlayedSounds);

		backpack.OnClick();
		Frames(30);
		Assert.False(window.activeSelf);
	}

	[Fact]
	public void BattleMusicSwitchesFromBackgroundToBossAndToTheMapsEnd()
	{
		PlaylistController playlist;
		AudioScene(out playlist);
		GameObject board = new GameObject("Board");
		board.SetActive(false);
		TurnManager turns = board.AddComponent<TurnManager>();
		TurnManager.sm_Instance = turns;
		GameObject musicObject = new GameObject("Music");
		musicObject.SetActive(false);
		BattleScenePlaylist music = musicObject.AddComponent<BattleScenePlaylist>();
		Set(music, "m_playlists", new[] { "Battle" });
		Set(music, "m_bossBattlePlaylistName", "Boss");
		Set(music, "m_mapWonPlaylistName", "Won");
		Set(music, "m_mapLostPlaylistName", "Lost");
		musicObject.SetActive(true);
		Frames(2);
		Assert.Equal("Battle", playlist.CurrentPlaylistName);

		// Each turn event switches the playlist at once, with no frames in between.
		turns.OnBossFightStart();
		Assert.Equal("Boss", playlist.CurrentPlaylistName);
		turns.OnRetry(false);
		Assert.Equal("Battle", playlist.CurrentPlaylistName);
		// The flag pair decides the music: (true, true) keeps Battle, (true, false) plays Won, and
		// (false, true) plays Lost.
		turns.OnEncounterMapLost(true, true);
		Assert.Equal("Battle", playlist.CurrentPlaylistName);
		turns.OnEncounterMapLost(true, false);
		Assert.Equal("Won", playlist.CurrentPlaylistName);
		turns.OnEncounterMapLost(false, true);
		Assert.Equal("Lost", playlist.CurrentPlaylistName);
	}

	[Fact]
	public void MaxLevelInfoButtonOpensTheEnhanceTutorialOverTheCrewScreen()
	{
		Transform parent = new GameObject("CrewScreen").transform;
		// Builds a chain of five nested children under CrewScreen; the indicator sits on the
		// deepest one.
		for (int depth = 0; depth < 5; ++depth)
		{
			Transform child = new GameObject("Level" + depth).transform;
			child.SetParent(parent, false);
			parent = child;
		}
		CappedLevelIndicator indicator = parent.gameObject.AddComponent<CappedLevelIndicator>();

		indicator.OnMaxLevelInfoButtonClicked();
		EnhanceTutorialPopup popup = Object.FindObjectOfType<EnhanceTutorialPopup>();
		// The popup is attached to the topmost ancestor, not to the indicator's own parent.
		Assert.Equal("CrewScreen", popup.transform.parent.name);
		Assert.True(popup.Visible);

		Press(popup.transform.Find("CloseButton").gameObject, ExecuteEvents.pointerClickHandler);
		Frames(30);
		// Closing destroys the popup; == null is true for destroyed Unity objects.
		Assert.True(popup == null);
	}
}
