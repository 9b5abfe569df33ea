using System.Collections.Generic;
using Platform.MissionSystem;
using Platform.Utility;
using UnityEngine;

/// <summary>
/// Runs the player's missions. Mission events go to the story and daily arcs of the player's
/// mission container, and claiming a complete mission pays its results. ValidateBonusMission draws
/// the day's arcs, one from each grab bag, and the bonus loot for finishing them all is rolled with
/// the day's seed, so that a restart rolls the same.
/// </summary>
public class MissionManager : MonoSingleton<MissionManager>
{
	public MissionArcListAsset m_storyMissionArcList;

	[SerializeField]
	private MissionGrabBagListAsset m_dailyMissionGrabBags;

	private List<Result> m_bonusDailyCompletionLoot;

	/// <summary>The loot that finishing every daily arc pays, each entry whose conditions the player meets.</summary>
	public List<Result> BonusDailyCompletionLoot
	{
		get
		{
			if (m_bonusDailyCompletionLoot == null)
			{
				m_bonusDailyCompletionLoot = RollBonusDailyCompletionLoot();
			}
			return m_bonusDailyCompletionLoot;
		}
	}

	private SpaceCatsMissionContainer Missions
	{
		get { return PersistManager.Instance().GetPlayerData().MissionContainer; }
	}

	private void Awake()
	{
		VerifyCreate();
		MissionArcProgress.sm_OnGoalState += OnGoalState;
		MissionArcProgress.sm_OnMissionState += OnMissionState;
	}

	protected override void OnDestroy()
	{
		MissionArcProgress.sm_OnGoalState -= OnGoalState;
		MissionArcProgress.sm_OnMissionState -= OnMissionState;
		base.OnDestroy();
	}

	/// <summary>A new participant for mission events and results: with the hero, in battle.</summary>
	public EventParticipant GetEventParticipant()
	{
		EventParticipant participant = new EventParticipant();
		if (TurnManager.sm_Instance != null && TurnManager.sm_Instance.HeroObject != null)
		{
			participant.AddData(new UserData(TurnManager.sm_Instance.HeroObject));
		}
		return participant;
	}

	/// <summary>Counts a_event towards the goals of the story arc (started on first use) and the daily arcs.</summary>
	public void RaiseMissionArcEvent(IMissionEvent a_event, EventParticipant a_participant)
	{
		SpaceCatsMissionContainer missions = Missions;
		missions.GetStoryMission();
		missions.ProcessEvent(a_event, a_participant, SpaceCatsMissionContainer.MissionEventType.ALL);
		PersistManager.Instance().SavePlayerData(false);
	}

	/// <summary>
	/// Claims a complete mission: pays its results, queues a story mission's completion rewards for
	/// the reward dialog, and pays the bonus loot once every daily arc is finished.
	/// </summary>
	public void FinishMission(MissionArcProgress a_arc, MissionProgress a_mission)
	{
		EventParticipant participant = GetEventParticipant();
		if (a_arc == null || !a_arc.FinishMission(a_mission, participant))
		{
			return;
		}
		SpaceCatsMissionContainer missions = Missions;
		if (a_arc == missions.Data.StoryMissionArc)
		{
			RewardManager.Instance().QueueReward(a_mission.mission.CompletionResults.m_results);
		}
		else if (missions.FinishedAllDailyArcs())
		{
			foreach (Result bonus in BonusDailyCompletionLoot)
			{
				if (bonus.TestConditions(participant))
				{
					bonus.RunResult(participant);
				}
			}
		}
		PersistManager.Instance().SavePlayerData(false);
	}

	/// <summary>The seconds until the daily arcs end (the soonest of them); 0 when there are none.</summary>
	public int GetSecondsRemainingForDailyMissions()
	{
		List<MissionArcProgress> arcs = Missions.GetDailyMissionArcs();
		if (arcs == null || arcs.Count == 0)
		{
			return 0;
		}
		int remaining = int.MaxValue;
		foreach (MissionArcProgress arc in arcs)
		{
			remaining = Mathf.Min(remaining, arc.GetSecondsRemaining());
		}
		return remaining;
	}

	/// <summary>Whether a mission of the story arc is complete and not yet claimed.</summary>
	public bool DoesStoryMissionHaveCompleteMissions()
	{
		MissionArcProgress story = Missions.GetStoryMission();
		if (story != null)
		{
			foreach (MissionProgress mission in story.MissionProgress)
			{
				if (mission.IsComplete && !mission.IsFinished)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Draws and starts new daily arcs when there are none or they have ended (or a_force), then
	/// prerolls their loot with the day's seed.
	/// </summary>
	public void ValidateBonusMission(bool a_force)
	{
		SpaceCatsMissionContainer missions = Missions;
		List<MissionArcProgress> arcs = missions.GetDailyMissionArcs();
		if (a_force || arcs == null || arcs.Count == 0 || GetSecondsRemainingForDailyMissions() <= 0)
		{
			missions.SetDailyMissionArcs(DrawDailyMissionArcs());
			EventParticipant participant = GetEventParticipant();
			foreach (MissionArcProgress arc in missions.GetDailyMissionArcs())
			{
				arc.StartArc(participant);
			}
			missions.GenerateDailyMissionRandomSeed();
			m_bonusDailyCompletionLoot = null;
			MissionNotificationManager.Instance().m_hurryNotificationSent = false;
			MissionNotificationManager.Instance().Enqueue(MissionState.MISSION_NEW);
			PersistManager.Instance().SavePlayerData(false);
		}
		missions.TurnOnDailyMissionRandomSeed();
		missions.PrerollLootResultsWithSeed(false);
		missions.TurnOffDailyMissionRandomSeed();
	}

	/// <summary>Notifies of new daily bonus rewards once the player has completed a zone past the last one counted.</summary>
	public void CheckForNewZoneRewards()
	{
		PersistManager.PlayerData playerData = PersistManager.Instance().GetPlayerData();
		SpaceCatsMissionContainer.MissionContainerData data = playerData.MissionContainer.Data;
		if (playerData.m_AbsoluteLastZoneId > data.DailyRewardHighestZoneID)
		{
			data.DailyRewardHighestZoneID = playerData.m_AbsoluteLastZoneId;
			playerData.m_DailyMissionLastZoneId = playerData.m_AbsoluteLastZoneId;
			MissionNotificationManager.Instance().Enqueue(MissionState.MISSION_NEW_REWARDS);
		}
	}

	/// <summary>The template of the story or daily arc of ID a_arcID, or null.</summary>
	public MissionArcTemplate FindMissionArc(int a_arcID)
	{
		List<MissionArcAsset> arcs = new List<MissionArcAsset>();
		if (m_storyMissionArcList != null && m_storyMissionArcList.GetAsset() != null)
		{
			arcs.AddRange(m_storyMissionArcList.GetAsset().missionArcs);
		}
		foreach (MissionGrabBag bag in GetGrabBags())
		{
			arcs.AddRange(bag.Missions.ConvertAll(a_item => a_item.MissionArcAsset));
		}
		MissionArcAsset found = arcs.Find(a_arc => a_arc != null && a_arc.GetAsset() != null && a_arc.GetAsset().ArcID == a_arcID);
		return found != null ? found.GetAsset() : null;
	}

	private List<MissionGrabBag> GetGrabBags()
	{
		List<MissionGrabBag> bags = new List<MissionGrabBag>();
		if (m_dailyMissionGrabBags != null && m_dailyMissionGrabBags.GetAsset() != null)
		{
			foreach (MissionGrabBagAsset bag in m_dailyMissionGrabBags.GetAsset().missionGrabBags)
			{
				if (bag != null && bag.GetAsset() != null)
				{
					bags.Add(bag.GetAsset());
				}
			}
		}
		return bags;
	}

	/// <summary>One arc from each grab bag that its chance lets in, picked with the arcs' chances as weights.</summary>
	private MissionArcAsset[] DrawDailyMissionArcs()
	{
		List<MissionArcAsset> drawn = new List<MissionArcAsset>();
		foreach (MissionGrabBag bag in GetGrabBags())
		{
			if (Random.Range(0, 100) >= bag.Chance)
			{
				continue;
			}
			int total = 0;
			bag.Missions.ForEach(a_item => total += a_item.Chance);
			int roll = Random.Range(0, total);
			foreach (MissionGrabBagItem item in bag.Missions)
			{
				if (roll < item.Chance)
				{
					drawn.Add(item.MissionArcAsset);
					break;
				}
				roll -= item.Chance;
			}
		}
		return drawn.ToArray();
	}

	/// <summary>With the day's seed, one result from each bonus loot table that its chance lets in.</summary>
	private List<Result> RollBonusDailyCompletionLoot()
	{
		List<Result> loot = new List<Result>();
		if (m_dailyMissionGrabBags == null || m_dailyMissionGrabBags.GetAsset() == null)
		{
			return loot;
		}
		SpaceCatsMissionContainer missions = Missions;
		missions.TurnOnDailyMissionRandomSeed();
		foreach (MissionResultItem item in m_dailyMissionGrabBags.GetAsset().missionResults)
		{
			LootTable table = item.lootTable != null ? item.lootTable.GetComponent<LootTable>() : null;
			Result picked = table != null && Random.Range(0, 100) < item.chance ? table.Loot.PickResult() : null;
			if (picked != null)
			{
				loot.Add(picked);
			}
		}
		missions.TurnOffDailyMissionRandomSeed();
		return loot;
	}

	private void OnGoalState(MissionArcProgress a_arc, MissionProgress a_mission, GoalProgress a_goal)
	{
		MissionNotificationManager.Instance().Enqueue(MissionState.MISSION_UPDATED);
	}

	private void OnMissionState(MissionArcProgress a_arc, MissionProgress a_mission)
	{
		if (a_mission.IsComplete && !a_mission.IsFinished)
		{
			MissionNotificationManager.Instance().Enqueue(MissionState.MISSION_COMPLETED);
		}
	}
}
