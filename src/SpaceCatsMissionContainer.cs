/*
 * Holds one player's saved mission progress: a story arc, a list of daily arcs, a completed-quest
 * counter and a seed for daily loot rolls. Callers route mission events to the arcs through
 * ProcessEvent, and build arcs through SetDailyMissionArcs and ResetStoryArc. They can read arcs
 * back through the getters. Only the constructor that takes saved data subscribes to the static
 * mission-system events, and the finalizer removes those subscriptions. The daily seed is stored
 * in the data and swapped into UnityEngine.Random by the TurnOn/TurnOff pair around loot
 * prerolling.
 */
using System.Collections.Generic;

[System.Serializable, Platform.PropertyFlags(Platform.PropertyFlags.PF_SAVE)]
public class SpaceCatsMissionContainer
{
    /// <summary>
    /// Selects which arcs ProcessEvent feeds; ALL feeds the daily arcs and then the story arc.
    /// </summary>
    public enum MissionEventType
    {
        DAILY,
        STORY,
        ALL
    }

    /// <summary>
    /// The serialized save payload; every persistent value of the container lives here, so
    /// ResetData discards all progress at once.
    /// </summary>
    [System.Serializable, Platform.PropertyFlags(Platform.PropertyFlags.PF_SAVE)]
    public class MissionContainerData
    {
        public Platform.MissionSystem.MissionArcProgress StoryMissionArc;
        public List<Platform.MissionSystem.MissionArcProgress> DailyMissionArcs;
        public int TotalCompletedQuests;
        public int DailyRewardHighestZoneID;
        /// <summary>
        /// Kept in the range 0..32767 by GenerateDailyMissionRandomSeed, so daily loot rolls repeat
        /// for the same stored seed.
        /// </summary>
        public int DailyMissionLootRollResultSeed = 0;
    }

    [UnityEngine.SerializeField]
    private MissionContainerData m_data;

    /// <summary>
    /// Guards UnregisterHandlers so an instance built with the default constructor never removes
    /// delegates it did not add.
    /// </summary>
    private bool m_registeredHandlers = false;

    /// <summary>
    /// Set only for the duration of ResetStoryArc, so the early return there blocks only a nested
    /// call made while a story arc already exists.
    /// </summary>
    private bool m_ResetStoryOnceOnly = false;

    /// <summary>
    /// The global Random seed saved by TurnOnDailyMissionRandomSeed; calling TurnOn twice before
    /// TurnOff overwrites it with the daily seed.
    /// </summary>
    private int m_oldSeed;

    public MissionContainerData Data { get { return m_data; } private set { m_data = value; } }

    public SpaceCatsMissionContainer()
    {
        Data = new MissionContainerData();
    }

    /// <summary>
    /// Wraps loaded save data and subscribes to the static arc events, so completed missions from
    /// then on update TotalCompletedQuests.
    /// </summary>
    public SpaceCatsMissionContainer(MissionContainerData a_data)
    {
        Data = a_data;
        RegisterHandlers();
    }

    ~SpaceCatsMissionContainer()
    {
        UnregisterHandlers();
    }

    public void ResetData()
    {
        Data = new MissionContainerData();
    }

    private void RegisterHandlers()
    {
        LogStatus("Registering Handlers");
        m_registeredHandlers = true;
        // The events are static, so this instance hears state changes from every
        // MissionArcProgress, not only its own arcs.
        Platform.MissionSystem.MissionArcProgress.sm_OnGoalState += OnGoalChange;
        Platform.MissionSystem.MissionArcProgress.sm_OnMissionState += OnMissionChange;
        Platform.MissionSystem.MissionArcProgress.sm_OnMissionArcState += OnMissionArcChange;
    }

    private void UnregisterHandlers()
    {
        if (m_registeredHandlers)
        {
            LogStatus("Unregistering Handlers");
            Platform.MissionSystem.MissionArcProgress.sm_OnGoalState -= OnGoalChange;
            Platform.MissionSystem.MissionArcProgress.sm_OnMissionState -= OnMissionChange;
            Platform.MissionSystem.MissionArcProgress.sm_OnMissionArcState -= OnMissionArcChange;
        }
    }

    private void OnGoalChange(Platform.MissionSystem.MissionArcProgress a_instance, Platform.MissionSystem.MissionProgress a_mission, Platform.MissionSystem.GoalProgress a_progress)
    {
        LogStatus(string.Format("OnGoalChange event"));
    }

    private void OnMissionChange(Platform.MissionSystem.MissionArcProgress a_instance, Platform.MissionSystem.MissionProgress a_mission)
    {
        LogStatus(string.Format("OnMissionChange event"));

        // Counts each notification whose mission is finished, whichever arc raised it.
        if (a_mission.IsFinished)
        {
            Data.TotalCompletedQuests++;
        }
    }

    private void OnMissionArcChange(Platform.MissionSystem.MissionArcProgress a_instance, Platform.MissionSystem.MissionArcProgress.States a_state)
    {
        LogStatus(string.Format("OnMissionArcChange event: "+a_state ));
    }

    /// <summary>
    /// Process an event.
    /// </summary>
    public bool ProcessEvent(Platform.MissionSystem.IMissionEvent a_pEvent, EventParticipant a_participant, MissionEventType a_type)
    {
        LogStatus("ProcessEvent " + a_pEvent.GetType().ToString());
        bool levelUpTrigger = false;

        if (a_type == MissionEventType.DAILY || a_type == MissionEventType.ALL)
        {
            if (Data != null && Data.DailyMissionArcs != null)
            {
                foreach(Platform.MissionSystem.MissionArcProgress arc in Data.DailyMissionArcs)
                {
                    arc.ProcessEvent(a_pEvent, a_participant);
                }
            }
        }

        if (a_type == MissionEventType.STORY || a_type == MissionEventType.ALL)
        {
            if (Data.StoryMissionArc != null)
            {
                Data.StoryMissionArc.ProcessEvent(a_pEvent, a_participant);
            }
        }

        return levelUpTrigger;
    }

    /// <summary>
    /// Clears the existing list in place rather than replacing it, so a list obtained earlier from
    /// GetDailyMissionArcs becomes empty too; a null list is replaced with a new empty one.
    /// </summary>
    public void ResetDailyArcs()
    {
        LogStatus("Resetting daily mission arcs");

        if (Data.DailyMissionArcs != null)
        {
            Data.DailyMissionArcs.Clear();
        }
        else
        {
            Data.DailyMissionArcs = new List<Platform.MissionSystem.MissionArcProgress>();
        }
    }

    public void ResetStoryArc()
    {
        // Returns early only when a reset is already in progress and a story arc exists.
        if (m_ResetStoryOnceOnly && Data.StoryMissionArc != null)
        {
            return;
        }

        Platform.Logging.Logger.LogStatus("PlayerData", "ResetStoryArc() invoked.");

        m_ResetStoryOnceOnly = true;
        Platform.MissionSystem.MissionArcAsset missionAsset = null;
        if (MissionManager.Instance.m_storyMissionArcList != null)
        {
            // Loads the asset into m_pAsset before it is read; only the first arc in the list
            // becomes the story arc.
            MissionManager.Instance.m_storyMissionArcList.GetAsset();
            if (MissionManager.Instance.m_storyMissionArcList.m_pAsset != null
                && MissionManager.Instance.m_storyMissionArcList.m_pAsset.missionArcs != null)
            {
                missionAsset = MissionManager.Instance.m_storyMissionArcList.m_pAsset.missionArcs[0];
            }
        }

        // When no asset is found the existing StoryMissionArc is left untouched.
        if (missionAsset != null)
        {
            Data.StoryMissionArc = new Platform.MissionSystem.MissionArcProgress(missionAsset);
            EventParticipant eventParticipant = MissionManager.Instance.GetEventParticipant();
            try
            {
                // A failure to start is logged, but the new unstarted arc stays in the data.
                Data.StoryMissionArc.StartArc(eventParticipant);
            }
            catch (System.Exception exc)
            {
                Platform.Logging.Logger.LogCritical("PersistManager", "unable to start story line mission arc " + exc.ToString());
            }
        }
        else
        {
            Platform.Logging.Logger.LogCritical("PersistManager", "story mission not found");
        }

        Platform.Logging.Logger.LogStatus("PlayerData", "ResetStoryArc() complete.");

        m_ResetStoryOnceOnly = false;
    }

    public void GenerateDailyMissionRandomSeed()
    {
        // The cast binds before the modulo, so for example 100000 epoch seconds gives 100000 %
        // 32768 = 1696.
        Data.DailyMissionLootRollResultSeed = (int)Platform.TimeUtility.TimeUtils.EpochSeconds() % 32768;
    }

    public void TurnOnDailyMissionRandomSeed()
    {
        // Changes the global Unity seed for all callers until TurnOffDailyMissionRandomSeed
        // restores the saved value.
        m_oldSeed = UnityEngine.Random.seed;

        UnityEngine.Random.seed = Data.DailyMissionLootRollResultSeed;
    }

    public void TurnOffDailyMissionRandomSeed()
    {
        UnityEngine.Random.seed = m_oldSeed;
    }

    /// <summary>
    /// Wraps each asset in a new, unstarted progress object. With a_clearDailyList false the arcs
    /// are appended: two existing arcs plus three assets gives five. A null list is created first
    /// in either case.
    /// </summary>
    public void SetDailyMissionArcs(Platform.MissionSystem.MissionArcAsset[] a_arcs, bool a_clearDailyList = true)
    {
        if (a_clearDailyList || Data.DailyMissionArcs == null)
        {
            ResetDailyArcs();
        }

        LogStatus(string.Format("Setting daily mission arcs, with {0} new arcs", a_arcs.Length));

        for (int i = 0; i < a_arcs.Length; i++)
        {
            Platform.MissionSystem.MissionArcProgress arc = new Platform.MissionSystem.MissionArcProgress(a_arcs[i]);
            Data.DailyMissionArcs.Add(arc);
        }
    }

    /// <summary>
    /// Does not set the seed itself; rolls use whatever UnityEngine.Random seed is current, which
    /// is the value logged here.
    /// </summary>
    public void PrerollLootResultsWithSeed(bool a_forceRerollOfLootResults)
    {
        LogStatus("Prerolling with random seed of " + UnityEngine.Random.seed);
        foreach (Platform.MissionSystem.MissionArcProgress arc in Data.DailyMissionArcs)
        {
            foreach (Platform.MissionSystem.MissionProgress missionProgress in arc.MissionProgress)
            {
                {
                    // Only LootTableResult and RandomResultListResult entries are prerolled; other
                    // result types are passed over. CompletionResults and FinishResults are
                    // handled the same way.
                    foreach (Result missionResult in missionProgress.mission.CompletionResults.m_results)
                    {
                        LootTableResult lootTable = missionResult as LootTableResult;
                        if (lootTable != null)
                        {
                            lootTable.PrerollLoot(a_forceRerollOfLootResults);
                        }

                        RandomResultListResult randomResultList = missionResult as RandomResultListResult;
                        if (randomResultList != null)
                        {
                            randomResultList.PrerollLoot(a_forceRerollOfLootResults);
                        }
                    }

                    foreach (Result missionResult in missionProgress.mission.FinishResults.m_results)
                    {
                        LootTableResult lootTable = missionResult as LootTableResult;
                        if (lootTable != null)
                        {
                            lootTable.PrerollLoot(a_forceRerollOfLootResults);
                        }

                        RandomResultListResult randomResultList = missionResult as RandomResultListResult;
                        if (randomResultList != null)
                        {
                            randomResultList.PrerollLoot(a_forceRerollOfLootResults);
                        }
                    }
                }
            }
        }
    }

    //Gets the first daily mission arc
    public Platform.MissionSystem.MissionArcProgress GetDailyMissionArc(int a_missionArcInd)
    {
        if (Data.DailyMissionArcs != null && Data.DailyMissionArcs.Count > 0)
        {
            return Data.DailyMissionArcs[0];
        }

        return null;
    }

    /// <summary>
    /// Builds a new list with the story arc first, then daily arcs in their stored order; with
    /// a_activeOnly only arcs whose Active is true are included.
    /// </summary>
    public List<Platform.MissionSystem.MissionArcProgress> GetAllArcs(bool a_activeOnly)
    {
        List<Platform.MissionSystem.MissionArcProgress> returnList = new List<Platform.MissionSystem.MissionArcProgress>();

        if (Data.StoryMissionArc != null && (!a_activeOnly || Data.StoryMissionArc.Active))
        {
            returnList.Add(Data.StoryMissionArc);
        }

        if (Data.DailyMissionArcs != null)
        foreach (Platform.MissionSystem.MissionArcProgress arc in Data.DailyMissionArcs)
        {
            if (!a_activeOnly || arc.Active)
            {
                returnList.Add(arc);
            }
        }

        return returnList;
    }

    //Gets all the daily mission arcs
    public List<Platform.MissionSystem.MissionArcProgress> GetDailyMissionArcs()
    {
        // Returns the live list, not a copy, so changes made by the caller alter the saved data;
        // it may be null.
        return Data.DailyMissionArcs;
    }

    //Checks to see if all daily arcs have been completed
    public bool FinishedAllDailyArcs()
    {
        // A null or empty daily list counts as not finished. Three arcs with two finished gives 2
        // != 3, so false.
        if (Data != null && Data.DailyMissionArcs != null && Data.DailyMissionArcs.Count > 0)
        {
            int completeCounter = 0;

            foreach (Platform.MissionSystem.MissionArcProgress arc in Data.DailyMissionArcs)
            {
                if (arc.Finished)
                {
                    completeCounter++;
                }
            }

            return (completeCounter == Data.DailyMissionArcs.Count);
        }

        return false;
    }

    //Gets the main story arc in the game.
    public Platform.MissionSystem.MissionArcProgress GetStoryMission()
    {
        // Builds the story arc lazily when it is missing or has no missions, so the result can
        // still be null if ResetStoryArc finds no asset.
        if (Data.StoryMissionArc == null || Data.StoryMissionArc.MissionProgress.Length == 0)
        {
            ResetStoryArc();
        }

        return Data.StoryMissionArc;
    }

    private void LogStatus(string a_str)
    {
        Platform.Logging.Logger.LogStatus("MissionContainer", a_str);
    }
}
