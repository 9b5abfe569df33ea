using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle itself. The battle scene opens on the encounter map; a mob of the map starts an
/// encounter, whose waves of enemies come onto the battleground beside the hero and the party. In
/// the player's turn a chain of tiles is destroyed, which lets the party act through its combos;
/// once their abilities have run, each enemy gains an action point and takes its turn, then the
/// board's tiles tick and the player's turn comes again. Beating the last wave wins the encounter
/// (its XP is queued on the party until the map ends); losing the party offers a retry or giving up
/// the map.
/// </summary>
public partial class TurnManager
{
	public enum EncounterStateEnum
	{
		NONE,
		PLAYER_TURN,
		ENEMY_TURN,
		VICTORY,
		XP,
		DEFEAT,
	}

	public enum CameraShake
	{
		TOP,
		BOTTOM,
	}

	public delegate void OnFadeDone();

	public delegate void OnDragEnd(GameObject a_target);

	/// <summary>
	/// Tints of the enemy the party's single-target attacks go to, and of the others.
	/// </summary>
	[Serializable]
	public class SelectionColors
	{
		public Color m_targetColor = Color.white;
		public Color m_normalColor = Color.white;
	}

	private class CounterAttackInfo
	{
		public Character m_counterer;
		public Character m_attacker;
	}

	private class ForceAttackInfo
	{
		public Character m_attacker;
		public GameObject[] m_targets;
		public bool m_retargetOnKill;
	}

	private Encounter m_encounterPrefab;
	private bool m_bPrimaryTargetEncounter;
	private HashSet<EnemyCharacter> m_deadEnemies = new HashSet<EnemyCharacter>();
	private int m_nBombAbilitiesExecuting;
	private int m_nRunestoneAbilitiesExecuting;

	private int EncounterID
	{
		get { return m_EncounterObject != null ? (int)m_EncounterObject.GetComponent<TemplateID>() : 0; }
	}

	#region Set-up
	private void Awake()
	{
		sm_Instance = this;
		m_pPlayerData = PersistManager.Instance().GetPlayerData();
		m_BoardBehavior = m_Board.GetComponent<BoardBehavior>();
		m_BoardAnimator = m_Board.GetComponent<Animator>();
		m_BoardBehavior.TilesDestroyedEvent += OnBoardTilesDestroyed;
		m_pHeroCharacter = m_HeroSpawnPoint.GetComponentInChildren<HeroCharacter>(true);
		m_CameraShakes = new ObjectXYShake[] { m_screenTopAnchor.GetComponent<ObjectXYShake>(), m_screenBottomAnchor.GetComponent<ObjectXYShake>() };
		m_combatTextManager = new CombatTextManager();
		m_battleMapStateManager = new BattleMapStateManager(new GameObject[] { m_BattleMapSpawn }, new GameObject[] { m_BattleGround, m_Board });
	}

	/// <summary>
	/// Opens the encounter map of the player's map run under the map spawn.
	/// </summary>
	private void Start()
	{
		m_MapTID = m_pPlayerData.m_pEncounterMap != null ? m_pPlayerData.m_pEncounterMap.m_nEncounterMapID : 0;
		GameObject mapPrefab = m_MapTID != 0 ? AssetCacher.Instance().CacheAsset(m_MapTID) : null;
		if (mapPrefab != null)
		{
			m_EncounterMapObject = Instantiate(mapPrefab) as GameObject;
			m_EncounterMapObject.transform.SetParent(m_BattleMapSpawn.transform, false);
			m_EncounterMap = m_EncounterMapObject.GetComponent<EncounterMap.Map>();
			m_MapUI.Map = m_EncounterMap;
			m_MapUI.ZoneID = m_pPlayerData.m_pEncounterMap.m_nZoneID;
			if (OnMapStart != null)
			{
				OnMapStart(m_MapTID);
			}
		}
		m_battleMapStateManager.ShowBattle(false);
	}

	private void OnDestroy()
	{
		if (sm_Instance == this)
		{
			sm_Instance = null;
		}
	}

	private void Update()
	{
		if (m_encounterState == EncounterStateEnum.PLAYER_TURN && !m_Pause)
		{
			CheckEndEncounter();
		}
	}

	/// <summary>
	/// Starts the battle of a_encounter (the prefab a mob holds). A primary target encounter makes
	/// this a primary target map, whose end comes with winning it. The enemies of the first wave
	/// take the pending damage the mob had taken on the map.
	/// </summary>
	public void StartEncounter(Encounter a_encounter, bool a_isPrimaryTarget, float a_pendingShieldDamagePercent, float a_pendingHealthDamagePercent)
	{
		m_encounterPrefab = a_encounter;
		m_bPrimaryTargetEncounter = a_isPrimaryTarget;
		IsPrimaryTargetMap |= a_isPrimaryTarget;
		m_EncounterObject = Instantiate(a_encounter.gameObject) as GameObject;
		m_encounter = m_EncounterObject.GetComponent<Encounter>();
		m_nEncounterWave = 0;
		m_nEnemyDeathCount = 0;
		m_bEndEncounter = false;
		m_battleMapStateManager.ShowBattle(true);
		m_BoardBehavior.GenerateBoard();
		SpawnCompanions();
		SpawnFuryBot();
		UpdateBoostButtons();

		EnemyCharacter.PendingShieldDamagePercent = a_pendingShieldDamagePercent;
		EnemyCharacter.PendingHealthDamagePercent = a_pendingHealthDamagePercent;
		SpawnWave();
		if (m_waveIndicator != null && m_encounter.m_Waves.Length > 1)
		{
			m_waveIndicator.ResetWaveCount();
			m_waveIndicator.Show();
		}
		if (OnEncounterStart != null)
		{
			OnEncounterStart(m_EncounterObject.name, EncounterID);
		}
		if (OnBossFightStart != null && m_EnemyObjects.Exists(a_enemy => a_enemy.m_eType == CharacterType.BOSS))
		{
			OnBossFightStart();
		}
		StartCoroutine(BeginEncounterCR());
	}

	/// <summary>
	/// The enemies take their pending damage as they start, in the next frame; later ones do not.
	/// </summary>
	private IEnumerator BeginEncounterCR()
	{
		yield return null;
		EnemyCharacter.PendingShieldDamagePercent = 0.0f;
		EnemyCharacter.PendingHealthDamagePercent = 0.0f;
		HandleCheckForValidBoardMoves();
		StartNextPlayerTurn();
	}

	/// <summary>
	/// The party of the player data, each companion on the friend spawn point of its slot, once a map.
	/// </summary>
	private void SpawnCompanions()
	{
		if (m_FriendObjects.Count > 0)
		{
			return;
		}
		foreach (PersistManager.Companion companion in m_pPlayerData.Companions)
		{
			if (companion.ActiveSlot < 0 || companion.ActiveSlot >= m_FriendSpawnPoints.Count)
			{
				continue;
			}
			GameObject companionObject = CompanionCharacter.SpawnInstance(companion, true, true, true, false, true, false);
			if (companionObject != null)
			{
				companionObject.transform.SetParent(m_FriendSpawnPoints[companion.ActiveSlot].transform, false);
				CompanionSpawned(companionObject.GetComponent<CompanionCharacter>());
			}
		}
	}

	/// <summary>
	/// The fury bots of the hero, once a map, on their spawn point.
	/// </summary>
	private void SpawnFuryBot()
	{
		GameObject prefab = m_FuryBotObject == null ? AssetCacher.Instance().CacheAsset(FURYBOT_PREFAB_ID) : null;
		if (prefab != null)
		{
			GameObject furyBot = Instantiate(prefab) as GameObject;
			furyBot.transform.SetParent(m_FuryBotSpawnPoint.transform, false);
			m_FuryBotObject = furyBot.GetComponentInChildren<SmallFuryBotBehavior>();
			m_largeFuryBotBehavior = furyBot.GetComponentInChildren<FuryBotBehavior>();
		}
	}

	/// <summary>
	/// Each boost button shows how many of its boost the player has picked up on the map.
	/// </summary>
	private void UpdateBoostButtons()
	{
		foreach (BoostButtonUI button in FindObjectsOfType<BoostButtonUI>())
		{
			if (button.BoostPrefab != null && m_pPlayerData.m_pEncounterMap != null)
			{
				string boostID = button.BoostPrefab.GetComponent<TemplateID>().GetTIDWithPrefix();
				button.UpdateCount(m_pPlayerData.m_pEncounterMap.m_boostsCollected.FindAll(a_id => a_id == boostID).Count);
			}
		}
	}

	public void CompanionSpawned(CompanionCharacter a_companion)
	{
		if (!m_FriendObjects.Contains(a_companion))
		{
			m_FriendObjects.Add(a_companion);
		}
	}

	private void SpawnWave()
	{
		foreach (Encounter.Spawn spawn in m_encounter.m_Waves[m_nEncounterWave].m_Enemies)
		{
			SpawnEnemy(spawn.m_mobTID, spawn.m_sSpawnPointID);
		}
		m_bEnemiesSpawned = true;
	}

	/// <summary>
	/// Puts a new enemy of the prefab a_mobTID on the battleground spawn point a_spawnPointID.
	/// </summary>
	public EnemyCharacter SpawnEnemy(int a_mobTID, string a_spawnPointID)
	{
		Transform spawnPoint = GameObjectTools.FindChild(m_BattleGround, a_spawnPointID);
		GameObject prefab = AssetCacher.Instance().CacheAsset(a_mobTID);
		if (spawnPoint == null || prefab == null)
		{
			Platform.Logging.Logger.LogError("TurnManager", string.Format("Failed to spawn enemy {0} at {1}.", a_mobTID, a_spawnPointID));
			return null;
		}
		GameObject enemyObject = Instantiate(prefab) as GameObject;
		enemyObject.transform.SetParent(spawnPoint, false);
		EnemyCharacter enemy = enemyObject.GetComponent<EnemyCharacter>();
		enemy.LoadBattleUIItemsOnStart = true;
		m_EnemyObjects.Add(enemy);
		if (OnSpawnCharacter != null)
		{
			OnSpawnCharacter(enemyObject.name, enemy.m_pLevel != null ? enemy.m_pLevel.LevelVal : 0);
		}
		return enemy;
	}

	/// <summary>
	/// Takes the enemies off the battleground, so that their spawn points are free.
	/// </summary>
	private void ClearEnemies()
	{
		foreach (EnemyCharacter enemy in m_EnemyObjects)
		{
			if (enemy != null)
			{
				enemy.transform.SetParent(null);
				Destroy(enemy.gameObject);
			}
		}
		m_EnemyObjects.Clear();
		m_deadEnemies.Clear();
		EnemyTarget = null;
	}
	#endregion

	#region Turns
	private void ChangeEncounterState(EncounterStateEnum a_state)
	{
		m_encounterState = a_state;
	}

	public void SetXPBattleState()
	{
		ChangeEncounterState(EncounterStateEnum.XP);
		EventManager.NotifyEventAll(Events.EVENT_ON_XP_SCREEN_OPENED);
	}

	public bool IsInBattle()
	{
		return m_battleMapStateManager.InBattle;
	}

	public Encounter GetEncounter()
	{
		return m_encounter;
	}

	public PersistManager.PlayerData GetPlayerData()
	{
		return m_pPlayerData;
	}

	public BackpackUI GetBackpackUI()
	{
		if (m_backpackUI == null)
		{
			m_backpackUI = m_backpackObject.GetComponentInChildren<BackpackUI>(true);
		}
		return m_backpackUI;
	}

	public bool FriendlyPartyAlive()
	{
		return (m_pHeroCharacter != null && m_pHeroCharacter.IsAlive()) || m_FriendObjects.Exists(a_friend => a_friend != null && a_friend.IsAlive());
	}

	public bool IsEnemyPartyAlive()
	{
		return m_EnemyObjects.Exists(a_enemy => a_enemy != null && a_enemy.IsAlive());
	}

	public void EnableInteraction()
	{
		m_bPlayerCanInteract = true;
		EnableBoard(true);
	}

	/// <summary>
	/// Stops the player's input; the board takes no touches either unless a_keepBoardEnabled.
	/// </summary>
	public void DisableInteraction(bool a_keepBoardEnabled)
	{
		m_bPlayerCanInteract = false;
		if (!a_keepBoardEnabled)
		{
			EnableBoard(false);
		}
	}

	public void EnableBoard(bool a_enable)
	{
		m_BoardBehavior.InputEnabled = a_enable;
	}

	private void StartNextPlayerTurn()
	{
		ChangeEncounterState(EncounterStateEnum.PLAYER_TURN);
		TurnManagerHelpers.GetFriendsAndHeroAsCharacterList(ref m_tempCharList);
		foreach (Character friend in m_tempCharList)
		{
			if (friend != null && friend.IsAlive())
			{
				friend.OnTurnBegin();
			}
		}
		if (EnemyTarget == null || !EnemyTarget.IsAlive() || EnemyTarget.IsHidden())
		{
			SetEnemyTarget(DefaultEnemyTarget(), false, true);
		}
		EnableInteraction();
	}

	/// <summary>
	/// A board without a chain of MinComboSize tiles is dealt again.
	/// </summary>
	private void HandleCheckForValidBoardMoves()
	{
		if (!m_BoardBehavior.HasValidMove())
		{
			m_BoardBehavior.DestroyAllTiles();
			Array.Clear(m_BoardBehavior.BoardObjects, 0, m_BoardBehavior.BoardObjects.Length);
			m_BoardBehavior.GenerateBoard();
		}
	}

	private void OnBoardTilesDestroyed(GameObject[] a_tiles)
	{
		if (m_encounterState == EncounterStateEnum.PLAYER_TURN)
		{
			m_playerTurnStartCR = StartCoroutine(EndPlayerTurnCR());
		}
	}

	/// <summary>
	/// After the player's chain: the party's abilities run, then each enemy in turn gains an action
	/// point and acts, then the board's tiles tick.
	/// </summary>
	private IEnumerator EndPlayerTurnCR()
	{
		ChangeEncounterState(EncounterStateEnum.ENEMY_TURN);
		DisableInteraction(false);
		if (OnPlayerTurnOverCB != null)
		{
			OnPlayerTurnOverCB(EncounterID);
		}
		yield return WaitForActionsCR();
		if (CheckEndEncounter())
		{
			yield break;
		}

		foreach (EnemyCharacter enemy in m_EnemyObjects)
		{
			m_ToTakeTurnQueue.Enqueue(enemy);
		}
		while (m_ToTakeTurnQueue.Count > 0)
		{
			m_TakingTurn = m_ToTakeTurnQueue.Dequeue();
			if (m_TakingTurn != null && m_TakingTurn.IsAlive())
			{
				m_TakingTurn.AddActionPoints(1);
				m_TakingTurn.OnTurnBegin();
				yield return WaitForActionsCR();
				m_TakingTurn.OnTurnEnd();
			}
			m_DidTakeTurnQueue.Enqueue(m_TakingTurn);
			if (CheckEndEncounter())
			{
				m_ToTakeTurnQueue.Clear();
				break;
			}
		}
		m_DidTakeTurnQueue.Clear();
		m_TakingTurn = null;
		if (m_encounterState != EncounterStateEnum.ENEMY_TURN)
		{
			yield break;
		}

		TurnManagerHelpers.GetFriendsAndHeroAsCharacterList(ref m_tempCharList);
		foreach (Character friend in m_tempCharList)
		{
			if (friend != null)
			{
				friend.OnTurnEnd();
			}
		}
		yield return m_BoardBehavior.TickTilesCR();
		yield return WaitForActionsCR();
		if (!CheckEndEncounter())
		{
			HandleCheckForValidBoardMoves();
			StartNextPlayerTurn();
		}
	}

	/// <summary>
	/// Waits, at least a frame, until no character has an ability running or waiting and no counter
	/// or forced attack is left, running those attacks and counting the dead as they come.
	/// </summary>
	private IEnumerator WaitForActionsCR()
	{
		do
		{
			yield return null;
			RunQueuedAttacks();
			CheckForDeaths();
			TurnManagerHelpers.GetAllCharactersAsList(ref m_tempCharList);
		}
		while (m_Pause || m_tempCharList.Exists(a_character => a_character != null && a_character.IsExecutingAbility));
	}

	public void AddCounterAttack(Character a_counterer, Character a_attacker)
	{
		CounterAttackInfo info = new CounterAttackInfo();
		info.m_counterer = a_counterer;
		info.m_attacker = a_attacker;
		m_counterAttackInfo.Enqueue(info);
	}

	public void AddForceAttack(Character a_attacker, GameObject[] a_targets, bool a_retargetOnKill)
	{
		ForceAttackInfo info = new ForceAttackInfo();
		info.m_attacker = a_attacker;
		info.m_targets = a_targets;
		info.m_retargetOnKill = a_retargetOnKill;
		m_forceAttackInfo.Enqueue(info);
	}

	/// <summary>
	/// A living counterer strikes back at a living attacker with its basic ability; a living forced
	/// attacker attacks its targets.
	/// </summary>
	private void RunQueuedAttacks()
	{
		while (m_counterAttackInfo.Count > 0)
		{
			m_currCounteringInfo = m_counterAttackInfo.Dequeue();
			Character counterer = m_currCounteringInfo.m_counterer;
			if (counterer.IsAlive() && m_currCounteringInfo.m_attacker.IsAlive())
			{
				counterer.ExecuteAction(counterer.GetActionOption(AbilitySlot.BASIC), false, 1.0f,
				                        new GameObject[] { m_currCounteringInfo.m_attacker.gameObject }, null, true, false, false);
			}
		}
		while (m_forceAttackInfo.Count > 0)
		{
			m_currForceAttackInfo = m_forceAttackInfo.Dequeue();
			if (m_currForceAttackInfo.m_attacker.IsAlive())
			{
				m_currForceAttackInfo.m_attacker.ForceDefaultAttack(m_currForceAttackInfo.m_targets, false, m_currForceAttackInfo.m_retargetOnKill);
			}
		}
	}

	/// <summary>
	/// Each enemy that has died gives its XP, as its death text shows it, to the living party, queued
	/// until the map ends, and frees the targets it claimed.
	/// </summary>
	private void CheckForDeaths()
	{
		foreach (EnemyCharacter enemy in m_EnemyObjects)
		{
			if (enemy == null || enemy.IsAlive() || !m_deadEnemies.Add(enemy))
			{
				continue;
			}
			m_nEnemyDeathCount++;
			m_encounter.TargetManager.RemoveUser(enemy);
			RaiseMissionEvent(new KillEvent(), new TargetData(enemy.gameObject));
			if (!enemy.ExperienceWillBeRewarded || enemy.m_pLevel == null)
			{
				continue;
			}
			int xp = ForceXPGained > 0 ? ForceXPGained : enemy.m_pLevel.RewardXP;
			if (MapIsInvasion)
			{
				xp = (int)(xp * (GlobalRules.Instance().InvasionGlobalData.InvasionXPModifier - 1.0f));
			}
			TurnManagerHelpers.GetFriendsAndHeroAsCharacterList(ref m_tempCharList);
			foreach (Character friend in m_tempCharList)
			{
				if (friend != null && friend.IsAlive())
				{
					friend.QueueXP(xp);
				}
			}
		}
	}

	/// <summary>
	/// True when the turns stop: the party is down (defeat), or the enemies are, and the next wave
	/// comes in or the encounter is won.
	/// </summary>
	private bool CheckEndEncounter()
	{
		if (m_bEndEncounter || m_encounterState == EncounterStateEnum.DEFEAT)
		{
			return true;
		}
		CheckForDeaths();
		if (!FriendlyPartyAlive())
		{
			OnPartyDefeated();
			return true;
		}
		if (IsEnemyPartyAlive())
		{
			return false;
		}
		if (m_nEncounterWave + 1 < m_encounter.m_Waves.Length)
		{
			ClearEnemies();
			m_nEncounterWave++;
			if (m_waveIndicator != null)
			{
				m_waveIndicator.AdvanceWave();
			}
			SpawnWave();
			StartNextPlayerTurn();
		}
		else
		{
			EndEncounter(BattleLeaveReason.WIN, false);
		}
		return true;
	}
	#endregion

	#region Targets
	/// <summary>
	/// The characters a_criterion picks for a_user. The party's single-target attacks on enemies go
	/// to the enemy target while it qualifies. With a_skipClaimedTargets, targets that another
	/// enemy claimed for a_ability are left out.
	/// </summary>
	public GameObject[] GetAbilityTargets(Character a_user, TargetCriterion a_criterion, RequirementList a_targetReq, Ability a_ability, bool a_skipClaimedTargets)
	{
		List<Character> characters = null;
		TurnManagerHelpers.GetAllCharactersAsList(ref characters);
		if (a_skipClaimedTargets && m_encounter != null)
		{
			characters.RemoveAll(a_character => m_encounter.TargetManager.IsClaimedByOther(a_user, a_character, a_ability));
		}
		if (EnemyTarget != null && a_user != null && !a_user.IsEnemy() && characters.Contains(EnemyTarget) &&
		    a_criterion.m_eSide == TargetCriterion.Side.ENEMY && a_criterion.m_nMaxTargets == 1 &&
		    a_criterion.Evaluate(new List<Character> { EnemyTarget }, a_user, a_targetReq, false).Count == 1)
		{
			return new GameObject[] { EnemyTarget.gameObject };
		}
		return a_criterion.Evaluate(characters, a_user, a_targetReq, false).ConvertAll(a_character => a_character.gameObject).ToArray();
	}

	/// <summary>
	/// Makes a_target the enemy the party attacks, tinting it, with the selection sound and the
	/// selection event when the player chose it.
	/// </summary>
	public void SetEnemyTarget(EnemyCharacter a_target, bool a_bPlayerChoice, bool a_bTint)
	{
		if (a_bPlayerChoice && a_target != null)
		{
			EventParticipant participant = new EventParticipant();
			participant.AddData(new UserData(a_target.gameObject));
			EventManager.NotifyEventAll(Events.EVENT_OBJECT_SELECTED, participant);
		}
		if (a_bTint && EnemyTarget != null)
		{
			TurnManagerHelpers.SetSpriteColor(EnemyTarget.gameObject, m_pSelectionColors.m_normalColor);
		}
		EnemyTarget = a_target;
		if (a_bTint && a_target != null)
		{
			TurnManagerHelpers.SetSpriteColor(a_target.gameObject, m_pSelectionColors.m_targetColor);
		}
		if (a_bPlayerChoice && m_enemySelectSound != null)
		{
			m_enemySelectSound.Play();
		}
	}

	/// <summary>
	/// The first visible living enemy in the order of TARGETING_ORDER's spawn points.
	/// </summary>
	private EnemyCharacter DefaultEnemyTarget()
	{
		foreach (string spawnPointID in TARGETING_ORDER)
		{
			EnemyCharacter enemy = m_EnemyObjects.Find(a_enemy => a_enemy != null && a_enemy.IsAlive() && !a_enemy.IsHidden() &&
			                                           a_enemy.transform.parent != null && a_enemy.transform.parent.name == spawnPointID);
			if (enemy != null)
			{
				return enemy;
			}
		}
		return m_EnemyObjects.Find(a_enemy => a_enemy != null && a_enemy.IsAlive() && !a_enemy.IsHidden());
	}

	public bool IsCurrentEncounterPrimaryTarget(Encounter a_encounter)
	{
		return m_encounter != null && m_bPrimaryTargetEncounter && (a_encounter == null || a_encounter == m_encounterPrefab);
	}
	#endregion

	#region Board
	/// <summary>
	/// Puts a_boost on a tile of its colour in the player's turn; false if it cannot be used now.
	/// </summary>
	public bool OnUseBoost(BoardBoost a_boost)
	{
		return m_bPlayerCanInteract && m_encounterState == EncounterStateEnum.PLAYER_TURN && m_BoardBehavior.BoostTile(a_boost);
	}

	/// <summary>
	/// A bomb's ability goes off, used by the enemies' side.
	/// </summary>
	public void SpawnBombAbility(int a_abilityTID)
	{
		if (ExecuteBoardAbility(a_abilityTID, delegate { m_nBombAbilitiesExecuting--; }))
		{
			m_nBombAbilitiesExecuting++;
		}
	}

	/// <summary>
	/// A runestone's ability goes off, used by the enemies' side.
	/// </summary>
	public void SpawnRunestoneAbility(int a_abilityTID)
	{
		if (ExecuteBoardAbility(a_abilityTID, delegate { m_nRunestoneAbilitiesExecuting--; }))
		{
			m_nRunestoneAbilitiesExecuting++;
		}
	}

	public bool IsBombAbilityExecuting()
	{
		return m_nBombAbilitiesExecuting > 0;
	}

	public bool IsRunstoneAbilityExecuting()
	{
		return m_nRunestoneAbilitiesExecuting > 0;
	}

	/// <summary>
	/// The first living enemy uses the ability a_abilityTID; false when there is none or no ability.
	/// </summary>
	private bool ExecuteBoardAbility(int a_abilityTID, Action a_onDone)
	{
		GameObject prefab = a_abilityTID != 0 ? AssetCacher.Instance().CacheAsset(a_abilityTID) : null;
		EnemyCharacter user = m_EnemyObjects.Find(a_enemy => a_enemy != null && a_enemy.IsAlive());
		if (prefab == null || user == null)
		{
			return false;
		}
		user.ExecuteAbility(Ability.GetAbility(prefab), false, 1.0f, null, a_onDone);
		return true;
	}
	#endregion

	#region Effects
	/// <summary>
	/// Shows a_text over the battle until it ends, with a_sText in its Text and a_sTrigger set on its
	/// Animator when given.
	/// </summary>
	public void RegisterText(GameObject a_text, string a_sText, string a_sTrigger)
	{
		m_combatTextManager.Register(a_text);
		UnityEngine.UI.Text text = a_text.GetComponentInChildren<UnityEngine.UI.Text>();
		if (!string.IsNullOrEmpty(a_sText) && text != null)
		{
			text.text = a_sText;
		}
		Animator animator = a_text.GetComponentInChildren<Animator>();
		if (!string.IsNullOrEmpty(a_sTrigger) && animator != null)
		{
			animator.SetTrigger(a_sTrigger);
		}
	}

	public void ShakeCameraStart(float a_xMagnitude, float a_yMagnitude, float a_duration, CameraShake a_eShake)
	{
		ObjectXYShake shake = m_CameraShakes[(int)a_eShake];
		if (shake != null)
		{
			shake.AddShake(a_xMagnitude, a_yMagnitude, a_duration);
		}
	}

	public void ShakeCameraCancel()
	{
		foreach (ObjectXYShake shake in m_CameraShakes)
		{
			if (shake != null)
			{
				shake.CancelAllShake();
			}
		}
	}
	#endregion

	#region Encounter and map end
	/// <summary>
	/// Ends the encounter. A win lets the party celebrate, then returns to the map, and winning the
	/// primary target ends the map; other ends return at once.
	/// </summary>
	private void EndEncounter(BattleLeaveReason a_reason, bool a_restart)
	{
		if (m_bEndEncounter || m_encounter == null)
		{
			return;
		}
		m_bEndEncounter = true;
		m_LeaveReason = a_reason;
		DisableInteraction(false);
		if (OnEncounterEnd != null)
		{
			OnEncounterEnd(a_reason, EncounterID, a_restart, m_bMapEnd);
		}
		if (a_reason != BattleLeaveReason.WIN)
		{
			FinishEncounter();
			return;
		}
		ChangeEncounterState(EncounterStateEnum.VICTORY);
		if (OnEncounterEndWon != null)
		{
			OnEncounterEndWon(m_EncounterObject.name, EncounterID, m_bPrimaryTargetEncounter, m_nEncounterWave);
		}
		if (m_bPrimaryTargetEncounter)
		{
			RaiseMissionEvent(new DefeatPrimaryTargetEvent(), new TargetData(m_EncounterObject));
		}
		TurnManagerHelpers.GetFriendsAndHeroAsCharacterList(ref m_tempCharList);
		foreach (Character friend in m_tempCharList)
		{
			if (friend != null && friend.IsAlive())
			{
				friend.PlayAnimation(CELEBRATION_ANIMATION_TRIGGER);
			}
		}
		StartCoroutine(ReturnToMapCR());
	}

	private IEnumerator ReturnToMapCR()
	{
		yield return new WaitForSeconds(m_fadeToDungeonCelebrationDelay);
		bool mapWon = m_bPrimaryTargetEncounter;
		FinishEncounter();
		if (mapWon)
		{
			EndMap(BattleLeaveReason.WIN, false, true, BattleLeaveReason.WIN);
		}
	}

	/// <summary>
	/// Saves the party, clears the battleground and shows the map again.
	/// </summary>
	private void FinishEncounter()
	{
		UpdateAndSavePlayerData(false);
		ClearEnemies();
		Destroy(m_EncounterObject);
		m_EncounterObject = null;
		m_encounter = null;
		m_bPrimaryTargetEncounter = false;
		m_combatTextManager.Clear();
		if (m_waveIndicator != null)
		{
			m_waveIndicator.Hide();
		}
		ChangeEncounterState(EncounterStateEnum.NONE);
		m_battleMapStateManager.ShowBattle(false);
	}

	/// <summary>
	/// The party is down: the map's loss is announced and the failure screen offers a retry or giving
	/// up.
	/// </summary>
	private void OnPartyDefeated()
	{
		ChangeEncounterState(EncounterStateEnum.DEFEAT);
		DisableInteraction(false);
		if (OnEncounterMapLost != null)
		{
			OnEncounterMapLost(MapIsInvasion, IsEnemyPartyAlive());
		}
		GameObject failurePrefab = AssetCacher.Instance().CacheAsset(m_FailureUITID);
		if (failurePrefab != null)
		{
			m_DefeatedUI = Instantiate(failurePrefab) as GameObject;
			m_DefeatedUI.transform.SetParent(m_ScreenTop.transform, false);
		}
	}

	/// <summary>
	/// Ends the map run for a_leaveReason, ending a running encounter for a_encounterLeaveReason. A
	/// won map is recorded and, with a_showVictoryRewards, shows its rewards first; the XP comes when
	/// they are closed. Then the player goes back to the star map.
	/// </summary>
	public void EndMap(BattleLeaveReason a_leaveReason, bool a_restart, bool a_showVictoryRewards, BattleLeaveReason a_encounterLeaveReason)
	{
		if (m_bMapEnd)
		{
			return;
		}
		m_bMapEnd = true;
		m_LeaveReason = a_leaveReason;
		if (m_DefeatedUI != null)
		{
			Destroy(m_DefeatedUI);
		}
		EndEncounter(a_encounterLeaveReason, a_restart);
		if (a_leaveReason == BattleLeaveReason.WIN)
		{
			bool firstWin = !m_pPlayerData.HasCompletedEncounter(m_MapTID);
			if (firstWin)
			{
				m_pPlayerData.m_completedEncounterMaps.Add(m_MapTID);
			}
			m_pPlayerData.m_lastCompletedEncounterZone = m_MapUI.ZoneID;
			m_pPlayerData.m_lastCompletedEncounterId = m_MapTID;
			m_pPlayerData.m_AbsoluteLastZoneId = Mathf.Max(m_pPlayerData.m_AbsoluteLastZoneId, m_MapUI.ZoneID);
			if (OnEncounterMapWon != null)
			{
				OnEncounterMapWon();
			}
			EventManager.NotifyEventAll(Events.EVENT_ON_MAP_WON);
			RaiseMissionEvent(new CompleteEncounterMapEvent(), new MapGameObjectData(m_MapTID));
			EncounterMap.Objectives.Objective objective = m_EncounterMap != null ? m_EncounterMap.Objective : null;
			if (objective is EncounterMap.Objectives.RescueObjective)
			{
				RaiseMissionEvent(new RescueCatEvent(), new MapGameObjectData(m_MapTID));
			}
			else if (objective is EncounterMap.Objectives.ExploreObjective)
			{
				RaiseMissionEvent(new CompleteExploreEvent(), new MapGameObjectData(m_MapTID));
			}
			GameObject rewardsPrefab = a_showVictoryRewards ? AssetCacher.Instance().CacheAsset(VICTORY_REWARDS_TID) : null;
			if (rewardsPrefab != null)
			{
				if (firstWin)
				{
					// The screen pays the map's bonus while the map is not yet completed; LeaveMap records it.
					m_pPlayerData.m_completedEncounterMaps.Remove(m_MapTID);
				}
				GameObject rewards = Instantiate(rewardsPrefab) as GameObject;
				rewards.transform.SetParent(m_ScreenTop.transform, false);
				return;
			}
		}
		LeaveMap();
	}

	/// <summary>
	/// Adds the XP the party has queued in the map's battles, saves it and, once the map has ended,
	/// leaves it.
	/// </summary>
	public void ReturnFromVictoryScreenAndAwardXP()
	{
		TurnManagerHelpers.GetFriendsAndHeroAsCharacterList(ref m_tempCharList);
		foreach (Character friend in m_tempCharList)
		{
			if (friend != null && friend.QueuedXP > 0)
			{
				int xp = friend.QueuedXP;
				friend.QueueXP(-xp);
				friend.AddXP(xp, false, FloatText.FloatTextAnchor.UpperCenter, true);
			}
		}
		UpdateAndSavePlayerData(false);
		if (m_bMapEnd)
		{
			LeaveMap();
		}
	}

	private void LeaveMap()
	{
		if (m_LeaveReason == BattleLeaveReason.WIN && !m_pPlayerData.HasCompletedEncounter(m_MapTID))
		{
			m_pPlayerData.m_completedEncounterMaps.Add(m_MapTID);
		}
		if (OnMapEnd != null)
		{
			OnMapEnd(m_MapTID);
		}
		m_pPlayerData.m_pEncounterMap = null;
		PersistManager.Instance().SavePlayerData();
		LevelLoader.Instance.LoadLevel(GlobalRules.STAR_MAP, true, true);
	}

	/// <summary>Counts a_event towards the player's missions, with the hero and a_data.</summary>
	private static void RaiseMissionEvent(Platform.MissionSystem.IMissionEvent a_event, EventData a_data)
	{
		EventParticipant participant = MissionManager.Instance.GetEventParticipant();
		participant.AddData(a_data);
		MissionManager.Instance.RaiseMissionArcEvent(a_event, participant);
	}

	/// <summary>
	/// Keeps each companion's health, shield, action points and queued XP in its slot of the map run
	/// and saves, at the end of the frame when a_background.
	/// </summary>
	public void UpdateAndSavePlayerData(bool a_background)
	{
		PersistManager.EncounterMap mapData = m_pPlayerData.m_pEncounterMap;
		if (mapData != null)
		{
			foreach (CompanionCharacter companion in m_FriendObjects)
			{
				int slot = companion != null && companion.CompanionPersistData != null ? companion.CompanionPersistData.ActiveSlot : -1;
				if (slot < 0 || slot >= mapData.m_CompanionHealthInfo.Length)
				{
					continue;
				}
				PersistManager.CompanionHealthInfo info = mapData.m_CompanionHealthInfo[slot];
				info.m_initialized = true;
				info.m_health = companion.CurrentHealth;
				info.m_shield = companion.CurrentShield;
				info.m_actionPoints = companion.CurrActionPoints;
				info.m_nQueuedXP = companion.QueuedXP;
			}
		}
		PersistManager.Instance().SavePlayerData(!a_background);
	}
	#endregion
}
